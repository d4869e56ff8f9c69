/*
 * One param element: the type attribute names it and its text is Value.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class ParamDTO
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }

    [XmlText()]
    public string Value { get; set; }
}
