/*
 * Runs validators in the order they were added and stops at the first invalid result; exceptions
 * they throw are not caught here.
 */
namespace XmlValidation;

/// <summary>
/// Runs a list of validators and returns the first failing result.
/// </summary>
public class CombinedValidator : IXmlValidator
{
    private readonly List<IXmlValidator> _validators;
    private readonly string _validationContent;

    public CombinedValidator(List<IXmlValidator> validators, string validationContent)
    {
        _validators = validators;
        _validationContent = validationContent;
    }

    public ValidationResult Validate()
    {
        foreach (var validator in _validators)
        {
            var result = validator.Validate();
            if (!result.IsValid)
                return result;
        }

        // On success the validated content is passed back in ValidatedContext for the caller.
        return new ValidationResult(true, string.Empty, _validationContent);
    }
}
