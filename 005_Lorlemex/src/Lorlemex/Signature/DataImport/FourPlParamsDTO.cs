/*
 * Exposes the four_pl_params param list as numbers: each accessor takes the first param whose type
 * matches exactly, including case, and parses its text with invariant culture.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class FourPlParamsDTO
{
    [XmlElement(ElementName = "param")]
    public List<ParamDTO> Params { get; set; }

    public double A => GetValueByType("A");
    
    public double B => GetValueByType("B");
    
    public double C => GetValueByType("C");
    
    public double D => GetValueByType("D");
    
    public double LLOQ => GetValueByType("lloq");
    
    public double ULOQ => GetValueByType("uloq");
    
    public double LLOD => GetValueByType("llod");

    private double GetValueByType(string type)
    {
        var culture = CultureInfo.InvariantCulture;
        var param = Params.FirstOrDefault(p => p.Type == type);

        // A missing param and text rejected by NumberStyles.Float both give NaN; for example
        // "1.5E3" gives 1500, but "1,000" gives NaN because thousands separators are not allowed.
        if (param is null || !double.TryParse(param.Value, NumberStyles.Float, culture, out var value))
            return double.NaN;

        return value;
    }
}
