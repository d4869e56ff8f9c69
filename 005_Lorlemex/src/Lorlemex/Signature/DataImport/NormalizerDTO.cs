/*
 * Maps one normalizer element: its type and use attributes and repeated param children, read by
 * NormalizersDTO.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class NormalizerDTO
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }

    [XmlAttribute(AttributeName = "use")]
    public bool Use { get; set; }

    [XmlElement(ElementName = "param")]
    public List<ParamDTO> Params { get; set; }
}
