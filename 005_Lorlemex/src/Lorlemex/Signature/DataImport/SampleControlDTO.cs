/*
 * Maps one sample_control element and exposes its accuracy and precision params as numbers, but
 * only while its use attribute is true.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class SampleControlDTO
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }

    [XmlAttribute(AttributeName = "use")]
    public bool Use { get; set; }

    [XmlElement(ElementName = "param")]
    public List<ParamDTO> Params { get; set; }

    public double AccuracyMedian => GetValueIfUsed("accuracy_median");

    public double AccuracyDiff => GetValueIfUsed("accuracy_diff");

    public double PrecisionCv => GetValueIfUsed("precision_cv");

    private double GetValueIfUsed(string type)
    {
        // With Use false every accessor returns NaN without reading Params; otherwise a missing
        // param or unparseable text also gives NaN, and NumberStyles.Any lets "1,000" parse to
        // 1000.
        if (Use)
        {
            var param = Params.FirstOrDefault(p => p.Type == type);
            if (param is not null && double.TryParse(param.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
            {
                return value;
            }
        }

        return double.NaN;
    }
}
