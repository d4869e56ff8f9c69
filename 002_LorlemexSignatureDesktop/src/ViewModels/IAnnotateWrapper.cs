namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// What the annotation of run units tells the view that holds it.
/// </summary>
public interface IAnnotateWrapper
{
    bool FormIsValid { set; }
}
