/*
 * Turns the normalizer list into precision_cv values per normalizer type, giving NaN unless an
 * enabled normalizer of that type has a parseable precision_cv param.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

/// <summary>
/// Normalization parameters
/// </summary>
public class NormalizersDTO
{
    [XmlElement(ElementName = "normalizer")]
    public List<NormalizerDTO>? NormalizerList { get; set; }

    public double A => GetValueIfUsed("A");

    public double B => GetValueIfUsed("B");

    public double C => GetValueIfUsed("C");

    public double IPC => GetValueIfUsed("IPC");

    public double GetValueIfUsed(string type)
    {
        // NormalizerList must be non-null; only the first normalizer with use set and a
        // case-sensitive type match is examined.
        var normalizer = NormalizerList!.FirstOrDefault(n => n.Type == type && n.Use);
        if (normalizer is { Params: not null })
        {
            var param = normalizer.Params.FirstOrDefault(p => p.Type == "precision_cv");
            // NumberStyles.Any accepts thousands separators, so "1,000" parses to 1000 here,
            // unlike the Float-based DTOs.
            if (param is not null && double.TryParse(param.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
            {
                return value;
            }
        }

        return double.NaN;
    }
}
