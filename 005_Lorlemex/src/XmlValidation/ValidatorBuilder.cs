/*
 * Assembles a CombinedValidator for one panel data file. LoadXmlDocument must come first, since
 * each Add method captures the loaded text or document at the moment it is called, and the
 * validators later run in the order they were added.
 */
using System.Xml;
using System.Xml.Schema;
using Lorlemex.Signature.DataImport;

namespace XmlValidation;

/// <summary>
/// Builder pattern for creating validator rules for xml
/// </summary>
public class ValidatorBuilder
{
    private XmlDocument? _xmlDocument;
    private string? _xmlContext;
    private readonly List<IXmlValidator> _validators = new();

    public ValidatorBuilder LoadXmlDocument(IPanelDataFileProcessor fileProcessor)
    {
        if (string.IsNullOrEmpty(fileProcessor.Content))
            throw new ArgumentException("File has no content.");

        _xmlDocument = new XmlDocument();
        _xmlContext = fileProcessor.Content;

        // LoadXml throws XmlException on malformed text, so parse errors surface here before any
        // validator runs.
        _xmlDocument.LoadXml(_xmlContext);

        return this;
    }

    public ValidatorBuilder AddVersionValidator()
    {
        _validators.Add(new VersionValidator(_xmlContext!));
        return this;
    }

    public ValidatorBuilder AddChecksumValidator(string salt)
    {
        // When the salt equals the DISABLE_CHECKSUM_CHECK literal, no checksum validator is added
        // at all.
        if (!string.IsNullOrEmpty(salt) && salt.Equals("DISABLE_CHECKSUM_CHECK"))
            return this;

        _validators.Add(new ChecksumValidator(_xmlContext!, salt));
        return this;
    }

    public ValidatorBuilder AddXsdValidator(XmlSchemaSet schemaSet)
    {
        _validators.Add(new XsdValidator(_xmlDocument!, schemaSet));
        return this;
    }

    public ValidatorBuilder AddCustomValidator()
    {
        _validators.Add(new CustomValidator(_xmlDocument!));
        return this;
    }

    public IXmlValidator Build()
    {
        // Only the document is checked; an empty validator list still builds and then always
        // reports success.
        if (_xmlDocument == null)
        {
            throw new InvalidOperationException("XML document must be loaded before building the validator.");
        }

        return new CombinedValidator(_validators, _xmlContext!);
    }
}
