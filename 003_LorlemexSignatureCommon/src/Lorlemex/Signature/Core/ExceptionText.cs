/*
 * Exception message templates. UnsupportedPanelOperation takes the selected and then the active
 * panel version, and CompanyLogoNotFound takes the missing file path.
 */
namespace Lorlemex.Signature.Core;

public static class ExceptionText
{
    public const string UnsupportedPanelOperation = "The selected panel version {0} is not compatible with the active panel version {1}, because they have different number of assays.";
    public const string CompanyLogoNotFound = "The company logo file '{0}' was not found. Please check the path and try again.";
}
