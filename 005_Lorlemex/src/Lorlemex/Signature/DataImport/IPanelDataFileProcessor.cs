/*
 * Exposes a loaded panel data file's path and its readable text content.
 */
namespace Lorlemex.Signature.DataImport
{
    public interface IPanelDataFileProcessor
    {
        string FileName { get; }

        string Content { get; }
    }
}
