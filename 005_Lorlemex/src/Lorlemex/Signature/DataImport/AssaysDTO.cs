/*
 * Maps an assays element: its declared count attribute and repeated assay children.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class AssaysDTO
{
    [XmlAttribute("count")]
    public int Count { get; set; }

    [XmlElement("assay")]
    public List<AssayDTO>? AssayLists { get; set; }
}
