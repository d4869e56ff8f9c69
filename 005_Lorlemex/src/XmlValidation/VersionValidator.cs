/*
 * Accepts content only if it contains both the opening text of a panels element whose
 * datafile_version starts with 2 and a <checksum> tag, otherwise reporting the old-format message.
 */
namespace XmlValidation;

/// <summary>
/// Validates if the XML content is in a supported format for the current software version.
/// </summary>
public class VersionValidator : IXmlValidator
{
    private readonly string _xmlContent;
    private const string NewFormatMarkerTag = "<panels datafile_version=\"2";
    private const string NewChecksumMarkerTag = "<checksum>";

    private const string OldFormatMessage =
        "The panel data file is in an old format which is not supported by this version of the software. \nAll panel data files have been made available in the new format, and you need to import the newer panel data file instead. \nPlease contact support for any additional questions.";

    public VersionValidator(string xmlContent)
    {
        _xmlContent = xmlContent;
    }

    public ValidationResult Validate()
    {
        if (string.IsNullOrEmpty(_xmlContent))
            return new ValidationResult(false, "No panel data content found!");

        if (!IsNewFormat(_xmlContent))
            return new ValidationResult(false, OldFormatMessage);

        return new ValidationResult(true);
    }

    private bool IsNewFormat(string xmlContent)
    {
        // Both are plain substring tests, so the attribute must follow "<panels " with one space
        // and double quotes; a version of "2.1" or "20" also passes, while "3" fails.
        return xmlContent.Contains(NewFormatMarkerTag) && xmlContent.Contains(NewChecksumMarkerTag);
    }
}
