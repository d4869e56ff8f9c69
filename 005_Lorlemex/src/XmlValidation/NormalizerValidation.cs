/*
 * Rejects any enabled normalizer without a param child, unless its assay_parameters has the short
 * name of one of the control assay types, which may omit params.
 */
using System.Xml;
using Lorlemex.Signature.Common;
using ValidationException = System.ComponentModel.DataAnnotations.ValidationException;

namespace XmlValidation;

/// <summary>
/// Normalizer
/// Assays:
/// HT, HTA, HTC, HTP, HTH
///
/// Custom validation:
/// No params tag in <normalizer> for many assays?
/// </summary>
public class NormalizerValidation : IConditionalValidation
{
    public NormalizerValidation(XmlDocument xmlDocument)
    {
        XmlDocument = xmlDocument;
    }

    public XmlDocument XmlDocument { get; }

    public bool Validate()
    {
        // The XPath compares text exactly, so only use="true" is selected; values such as "True"
        // are not checked.
        var normalizers = XmlDocument.SelectNodes("//normalizer[@use='true']");
        if (normalizers == null)
            return true;

        foreach (XmlNode node in normalizers)
        {
            if (node.SelectSingleNode("param") == null &&
                !IsInternalControl(node))
                return false;
        }

        return true;
    }


    private static bool IsInternalControl(XmlNode normalizerNode)
    {
        // A normalizer must sit inside normalizers inside assay_parameters; any other nesting
        // throws ValidationException instead of returning false.
        var assayParametersNode = normalizerNode.ParentNode?.ParentNode;
        if (assayParametersNode is null || assayParametersNode.Name != "assay_parameters")
            throw new ValidationException("AssayParameters not found for normalizer");

        List<AssayType> typeWithoutNormalizerParams =
        [
            AssayType.IncCtrl, AssayType.IncCtrl1, AssayType.IncCtrl2, AssayType.ExtCtrl, AssayType.DetCtrl
        ];

        var assayShortName = assayParametersNode.Attributes?["sn"]?.Value;

        // The sn attribute is compared case-insensitively with the display names of the five
        // listed AssayType values; a missing sn counts as not a control.
        return assayShortName != null &&
               typeWithoutNormalizerParams.Any(type => assayShortName.Equals(type.GetDisplayName(), StringComparison.OrdinalIgnoreCase));
    }
}
