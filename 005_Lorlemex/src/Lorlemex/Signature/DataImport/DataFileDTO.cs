/*
 * Maps one datafile element: its version attribute and repeated assay_parameters children. Guid,
 * PanelId and PanelVersion are marked XmlIgnore, so deserialization leaves them at defaults.
 */
using System.Xml.Serialization;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.DataImport;

public class DataFileDTO
{
    [XmlAttribute(AttributeName = "version")]
    public int Version { get; set; }

    [XmlElement(ElementName = "assay_parameters")]
    public List<AssayParametersDTO> AssayParameters { get; set; }

    [XmlIgnore]
    public Guid Guid { get; set; }

    [XmlIgnore]
    public PanelId PanelId { get; set; }

    [XmlIgnore]
    public PanelVersion PanelVersion { get; set; }
}
