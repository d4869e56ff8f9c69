using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class SampleControlsDTO
{
    /// <summary>
    /// CountSampleControlsValidation requires every sample_controls element in the document to have
    /// the same number of children.
    /// </summary>
    [XmlElement(ElementName = "sample_control")]
    public List<SampleControlDTO> SampleControlList { get; set; }
}
