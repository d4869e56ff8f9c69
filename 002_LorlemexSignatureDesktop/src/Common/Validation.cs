/*
 * Adapts the domain name checks to the DataAnnotations custom-validator signature, turning a
 * failure's reason into a ValidationResult.
 */
using System.ComponentModel.DataAnnotations;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Common;

public class Validation {
    public static ValidationResult ValidateProjectName(string name, ValidationContext context) {
        if (ProjectName.IsInvalid(name, out var reason)) return new ValidationResult(reason);
        return ValidationResult.Success;
    }

    public static ValidationResult ValidateSampleMatrix(string name, ValidationContext context) {
        // Sample matrix is optional: null or empty passes, while a project name is always checked.
        if (!string.IsNullOrEmpty(name) && SampleMatrix.IsInvalid(name, out var reason))
            return new ValidationResult(reason);
        return ValidationResult.Success;
    }
}
