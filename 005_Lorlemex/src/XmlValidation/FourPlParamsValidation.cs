/*
 * Requires every TARGET48 panel to have a datafile/assay_parameters element containing
 * four_pl_params; a document with no such panels passes.
 */
using System.Xml;

namespace XmlValidation;

/// <summary>
/// product_type attribute of type TARGET48 must have a child element four_pl_params
/// </summary>
public class FourPlParamsValidation : IConditionalValidation
{
    public FourPlParamsValidation(XmlDocument xmlDocument)
    {
        XmlDocument = xmlDocument;
    }

    public XmlDocument XmlDocument { get; }

    public bool Validate()
    {
        var panels = XmlDocument.SelectNodes("//panel[@product_type='TARGET48']");

        foreach (XmlNode? panel in panels!)
        {
            // SelectSingleNode returns only the first match, so only the first assay_parameters of
            // the first datafile is inspected.
            var assayParametersNode = panel?.SelectSingleNode("datafile/assay_parameters");

            if (assayParametersNode != null)
            {
                var hasFourPlParams = assayParametersNode.SelectSingleNode("four_pl_params") != null;
                if (!hasFourPlParams)
                    return false;
            }
            else
            {
                // A TARGET48 panel with no datafile or assay_parameters at all fails.
                return false;
            }
        }

        return true;
    }
}
