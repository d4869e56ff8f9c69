/*
 * XmlSerializer mapping for one assay entry: sn, sequence, bimodal and assay_type come from
 * attributes, while name, UniprotID and LorlemexID come from child elements. Absent values stay
 * null, zero or false.
 */
using System.Xml.Serialization;

namespace Lorlemex.Signature.DataImport;

public class AssayDTO
{
    [XmlAttribute("sn")]
    public string? SN { get; set; }

    [XmlAttribute("sequence")]
    public int Sequence { get; set; }

    [XmlAttribute("bimodal")]
    public bool Bimodal { get; set; }

    [XmlElement("name")]
    public string? Name { get; set; }

    [XmlElement("UniprotID")]
    public string? UniprotID { get; set; }

    [XmlElement("LorlemexID")]
    public string? LorlemexID { get; set; }

    [XmlAttribute("assay_type")]
    public string? AssayType { get; set; }
}
