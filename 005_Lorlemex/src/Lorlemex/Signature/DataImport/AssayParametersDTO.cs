/*
 * XmlSerializer mapping for one assay_parameters element, keyed by its sn attribute, with
 * category, unit and the nested normalization, normalizer, four-parameter and sample-control
 * groups. An element missing from the XML leaves its property null.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class AssayParametersDTO
{
    [XmlAttribute(AttributeName = "sn")]
    public string SN { get; set; }

    [XmlAttribute(AttributeName = "category")]
    public int Category { get; set; }

    [XmlElement(ElementName = "unit")]
    public string? Unit { get; set; }

    [XmlElement(ElementName = "normalization_params")]
    public NormalizationParamsDTO NormalizationParams { get; set; }

    [XmlElement(ElementName = "normalizers")]
    public NormalizersDTO? Normalizers { get; set; }

    [XmlElement(ElementName = "four_pl_params")]
    public FourPlParamsDTO FourPlParams { get; set; }

    [XmlElement(ElementName = "sample_controls")]
    public SampleControlsDTO? SampleControls { get; set; }
}
