using System.Xml;

namespace XmlValidation;

/// <summary>
/// If "use" is set to "true" then the value of the attribute must be non empty.
/// </summary>
public class SampleControlValidation : IConditionalValidation
{
    public SampleControlValidation(XmlDocument xmlDocument)
    {
        XmlDocument = xmlDocument;
    }

    public XmlDocument XmlDocument { get; }

    public bool Validate()
    {
        var sampleControls = XmlDocument.SelectNodes("//sample_control[@use='true']");

        foreach (XmlNode node in sampleControls!)
        {
            // InnerText joins all descendant text, so a single non-empty param is enough to pass.
            if (string.IsNullOrWhiteSpace(node.InnerText))
                return false;
        }

        return true;
    }
}
