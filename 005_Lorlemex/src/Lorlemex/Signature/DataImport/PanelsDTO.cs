/*
 * Root mapping for a panels document; Validated is XmlIgnore and starts false after
 * deserialization.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class PanelsDTO
{
    [XmlAttribute("datafile_version")]
    public string? DataFileVersion { get; set; }

    [XmlElement("panel")]
    public List<PanelDTO>? PanelList { get; set; }

    [XmlIgnore]
    public bool Validated { get; set; }
}
