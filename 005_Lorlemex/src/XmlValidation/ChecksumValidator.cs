/*
 * Verifies file integrity by comparing the value stored between the first <checksum> and
 * </checksum> tags with a salted SHA-512 of the text left once that element is cut out. Both the
 * stored value and the stripped text come from the same raw string, and the salt is prepended
 * before hashing, so any edit outside the element, even whitespace, changes the result.
 */
using System.Security.Cryptography;
using System.Text;

namespace XmlValidation;

/// <summary>
/// Validates the checksum of an XML content to ensure its integrity.
/// </summary>
public class ChecksumValidator : IXmlValidator
{
    private readonly string _xmlContent;
    private const string InvalidChecksumMessage
        = "Checksum validation failed: Mismatch checksum.\nThis file might be modified manually or an outdated version.";

    private const string ContentWithNoChecksumMessage
        = "The panel data file has no checksum or is corrupted.";

    private const string DefaultSalt =
        "CHECKSUM_SALT_PLACEHOLDER";

    private readonly string _salt;

    public ChecksumValidator(string xmlContent, string salt)
    {
        _xmlContent = xmlContent;
        // A null or empty salt falls back to DefaultSalt, so writer and reader must use the same
        // salt to agree.
        _salt = !string.IsNullOrEmpty(salt) ? salt : DefaultSalt;
    }

    public ValidationResult Validate()
    {
        if (string.IsNullOrEmpty(_xmlContent))
            return new ValidationResult(false, "No content found");

        var originalChecksum = GetChecksum(_xmlContent);
        var sanitizedContent = RemoveChecksumElement(_xmlContent);

        // Null here means the start or end tag is missing.
        if (string.IsNullOrEmpty(sanitizedContent))
            return new ValidationResult(false, ContentWithNoChecksumMessage);

        var calculatedChecksum = ComputeChecksum(sanitizedContent, _salt);
        // Plain string equality, so the stored value must be lower-case hex with no surrounding
        // whitespace.
        if (originalChecksum == calculatedChecksum)
            return new ValidationResult(true);
        return new ValidationResult(false, InvalidChecksumMessage);
    }

    private static string ComputeChecksum(string content, string salt)
    {
        using var sha512 = SHA512.Create();
        var saltedContent = salt + content;
        var hashBytes = sha512.ComputeHash(Encoding.UTF8.GetBytes(saltedContent));
        // SHA-512 yields 64 bytes, rendered as 128 lower-case hex characters without dashes.
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();
    }

    private static string? RemoveChecksumElement(string xmlContent)
    {
        const string startTag = "<checksum>";
        const string endTag = "</checksum>";

        var startIndex = xmlContent.IndexOf(startTag, StringComparison.Ordinal);
        var endIndex = xmlContent.IndexOf(endTag, StringComparison.Ordinal);

        if (startIndex == -1 || endIndex == -1)
            return null;

        // Example: in "<a><checksum>ab</checksum></a>" the tags sit at 3 and 15, so 23 characters
        // are removed, leaving "<a></a>".
        var contentWithoutChecksum = xmlContent.Remove(startIndex, endIndex - startIndex + endTag.Length);
        return contentWithoutChecksum;
    }

    private static string? GetChecksum(string xmlContent)
    {
        const string startTag = "<checksum>";
        const string endTag = "</checksum>";

        var startIndex = xmlContent.IndexOf(startTag, StringComparison.Ordinal);
        var endIndex = xmlContent.IndexOf(endTag, StringComparison.Ordinal);

        if (startIndex == -1 || endIndex == -1 || startIndex >= endIndex)
            return null;

        // For the same example the value starts at 13 and is 2 characters long, giving "ab".
        var checksum = xmlContent.Substring(startIndex + startTag.Length, endIndex - startIndex - startTag.Length);

        return checksum;
    }
}
