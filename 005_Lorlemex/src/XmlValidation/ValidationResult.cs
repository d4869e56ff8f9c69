/*
 * Immutable outcome of one validation: validity, an optional message, and optionally the validated
 * content, stored as ValidatedContext.
 */
namespace XmlValidation;

public class ValidationResult
{
    public bool IsValid { get; }

    public string? ErrorMessage { get; }

    public string? ValidatedContext { get; }

    public ValidationResult(bool isValid, string? errorMessage = null, string? validationContext = null)
    {
        IsValid = isValid;
        ErrorMessage = errorMessage;
        ValidatedContext = validationContext;
    }
}
