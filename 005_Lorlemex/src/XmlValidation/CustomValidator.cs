/*
 * Groups the structural rules on the parsed document into one IXmlValidator, turning each rule's
 * plain bool into a result with its own failure message.
 */
using System.Xml;

namespace XmlValidation;

public class CustomValidator : IXmlValidator
{
    private readonly XmlDocument _xmlDoc;

    public CustomValidator(XmlDocument xmlDoc)
    {
        _xmlDoc = xmlDoc;
    }

    public ValidationResult Validate()
    {
        var uniqueAssays = new UniqueAssaysValidation(_xmlDoc);
        var countSampleControls = new CountSampleControlsValidation(_xmlDoc);
        var sampleControlsValidation = new SampleControlValidation(_xmlDoc);
        var normalizerValidation = new NormalizerValidation(_xmlDoc);
        var fourPlParamsValidation = new FourPlParamsValidation(_xmlDoc);

        // Checks run in this order and stop at the first false; UniqueAssaysValidation and
        // NormalizerValidation can also throw ValidationException, which leaves this method
        // instead of becoming a result.
        if (!uniqueAssays.Validate())
            return new ValidationResult(false, "Unique assays 'custom' validation failed.");

        if (!countSampleControls.Validate())
            return new ValidationResult(false, "Count Sample controls 'custom' validation failed.");

        if (!sampleControlsValidation.Validate())
            return new ValidationResult(false, "Sample control 'custom' validation failed.");

        if (!normalizerValidation.Validate())
            return new ValidationResult(false, "Normalizer 'custom' validation failed.");

        if (!fourPlParamsValidation.Validate())
            return new ValidationResult(false, "Four pl params 'custom' validation failed.");

        return new ValidationResult(true);
    }
}
