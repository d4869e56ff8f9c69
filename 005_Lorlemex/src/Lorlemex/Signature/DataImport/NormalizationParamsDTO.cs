/*
 * Exposes the normalization_params param list as fix_sd, correction_factor and bg_cap numbers,
 * taking the first param with an exactly matching type.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class NormalizationParamsDTO
{
    [XmlElement(ElementName = "param")]
    public List<ParamDTO> Params { get; set; }

    public double FixSd => GetValueByType("fix_sd");

    public double CorrectionFactor => GetValueByType("correction_factor");

    public double BgCap => GetValueByType("bg_cap");

    private double GetValueByType(string type)
    {
        var param = Params.FirstOrDefault(p => p.Type == type);
        // Parsing uses invariant culture with NumberStyles.Float, so a missing param or text such
        // as "1,000" becomes NaN rather than throwing.
        if (param is null || !double.TryParse(param.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            return double.NaN;

        return value;
    }
}
