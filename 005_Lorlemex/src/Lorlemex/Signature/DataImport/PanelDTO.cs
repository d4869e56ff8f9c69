/*
 * Maps one panel element: identifying attributes such as panel_id, sn, product_type and
 * normalization_type, the name and detection texts, the assays block and repeated datafile
 * children. SourceFileFullPath is XmlIgnore, so it is not read from XML and stays null after
 * deserialization.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class PanelDTO
{
    [XmlAttribute("system_panel")]
    public bool IsSystemPanel { get; set; }

    [XmlAttribute("panel_id")]
    public string? PanelId { get; set; }

    [XmlAttribute("sn")]
    public string? SN { get; set; }

    [XmlAttribute("product_type")]
    public string? ProductType { get; set; }

    [XmlAttribute("normalization_type")]
    public string? NormalizationType { get; set; }

    [XmlElement("name")]
    public string? Name { get; set; }

    [XmlElement("detection")]
    public string? Detection { get; set; }

    [XmlElement("assays")]
    public AssaysDTO? AssaysDTO { get; set; }

    [XmlElement("datafile")]
    public List<DataFileDTO>? Datafiles { get; set; }

    [XmlIgnore]
    public string? SourceFileFullPath { get; set; }
}
