/*
 * Carries the errors and warnings of a sample manifest import as read-only views. AddErrors and
 * AddWarnings replace the held list with the caller's list rather than appending to it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lorlemex.Signature.Desktop.Models;

public class ImportSampleManifestsResult
{
    private List<string> _errors = new();
    public ReadOnlyCollection<string> Errors => _errors.AsReadOnly();

    private List<string> _warnings = new();
    public ReadOnlyCollection<string> Warnings => _warnings.AsReadOnly();

    public void AddErrors(List<string> errors)
    {
        _errors = errors;
    }
    public void AddWarnings(List<string> warnings)
    {
        _warnings = warnings;
    }
}
