using System.Xml;

namespace XmlValidation;

/// <summary>
/// Verify that the amount of sample_controls tags are the same over all the data files
/// </summary>
public class CountSampleControlsValidation : IConditionalValidation
{
    public CountSampleControlsValidation(XmlDocument xmlDocument)
    {
        XmlDocument = xmlDocument;
    }

    public XmlDocument XmlDocument { get; }

    public bool Validate()
    {
        var sampleControls = XmlDocument.SelectNodes("//sample_controls");

        // A document with no sample_controls element passes.
        if (sampleControls == null || sampleControls.Count == 0)
            return true;

        // ChildNodes counts every child node, so comments count alongside sample_control elements.
        var firstCount = sampleControls[0]?.ChildNodes.Count ?? 0;

        foreach (XmlNode node in sampleControls)
        {
            if (node.ChildNodes.Count != firstCount)
                return false;
        }

        return true;
    }
}
