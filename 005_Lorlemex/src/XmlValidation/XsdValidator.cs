/*
 * Validates the loaded document against an XSD schema set and turns a schema error into a failed
 * result carrying its position and an element path.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace XmlValidation;

/// <summary>
/// Validates an XML document against a defined schema.
/// </summary>
public class XsdValidator : IXmlValidator
{
    private readonly XmlDocument _xmlDocument;
    private readonly XmlSchemaSet _xsdSchemaSet;

    public XsdValidator(XmlDocument xmlDocument, XmlSchemaSet xsdSchemaSet)
    {
        _xmlDocument = xmlDocument;
        _xsdSchemaSet = xsdSchemaSet;
    }

    public ValidationResult Validate()
    {
        ValidationResult? validationResult = null;
        try
        {
            // The schema set is added to the document itself, so it stays attached after this
            // call.
            _xmlDocument.Schemas.Add(_xsdSchemaSet);
            _xmlDocument.Validate((_, e) =>
            {
                // Each XmlSchemaValidationException reported, whatever its severity, overwrites
                // validationResult, so only the last one is returned; other exception types passed
                // to the handler are ignored.
                if (e.Exception is XmlSchemaValidationException exception)
                {
                    var errorMessage = $"{exception.Message}. Pos: {exception.LinePosition}, Line: {exception.LineNumber}";
                    var elementXPath = GetElementXPath(exception);
                    errorMessage += Environment.NewLine + "XPath: " + elementXPath;

                    validationResult = new ValidationResult(isValid: false, errorMessage: errorMessage);
                }
            });

            return validationResult ?? new ValidationResult(true);
        }
        catch (Exception e)
        {
            // Any other exception thrown during the call also becomes an invalid result carrying
            // its message.
            return new ValidationResult(false, e.Message);
        }
    }

    private string GetElementXPath(XmlSchemaValidationException ex)
    {
        if (ex.SourceObject is XmlElement element)
        {
            var xpath = new StringBuilder();
            while (element != null)
            {
                // Walking up from the failing element, names are prepended; for <b x='1'> inside
                // <a> this builds "/b[@x='1']", then "/a/b[@x='1']".
                xpath.Insert(0, "/" + element.Name);
                if (element.HasAttributes)
                {
                    foreach (XmlAttribute attr in element.Attributes)
                    {
                        xpath.Append($"[@{attr.Name}='{attr.Value}']");
                    }
                }
                element = element.ParentNode as XmlElement;
            }
            return $"XPath: {xpath}";
        }
        // Schema errors whose source is not an element, such as an attribute, get no path.
        return "XPath: Not available";
    }
}
