/*
 * Extension methods that map an export FileType to save-dialog options and to the CSV format
 * written for it. ToSaveOptions builds the title, suggested file name and a single file-type
 * filter, and ToCsvFormat picks the AbsQ or RelQ variant from the isAbsQ flag. Types without a
 * case throw ArgumentException in both methods.
 */
using Avalonia.Platform.Storage;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export;

namespace Lorlemex.Signature.Desktop.Enums
{
    public static class FileTypesExtensions
    {
        public static FilePickerSaveOptions ToSaveOptions(this FileType fileType, string projectName)
        {
            // Only the CSV file names embed this UTC timestamp; the PDF report name uses the
            // project name alone.
            var now = DateTime.UtcNow.ToFileDate();

            // The tuple holds the dialog title, suggested name, filter label and glob pattern for
            // one file type; an unknown type throws before any options are built.
            var (title, filename, type, pattern) = fileType switch
            {
                FileType.StandardReport => ("Standard Export", $"{projectName}_Standard_{now}", "CSV (*.csv)", "*.csv"),
                FileType.ExtendedReport => ("Extended Export", $"{projectName}_Extended_{now}", "CSV (*.csv)", "*.csv"),
                FileType.InternalReport => ("Internal Export", $"{projectName}_Internal_{now}", "CSV (*.csv)", "*.csv"),
                FileType.AnalysisReport => ("Analysis Report", $"{projectName}_Analysis_Report", "PDF (*.pdf)", "*.pdf"),
                _ => throw new ArgumentException($"Invalid file type: {fileType}")
            };

            return new FilePickerSaveOptions
            {
                Title = title,
                SuggestedFileName = filename,
                DefaultExtension = pattern[2..],
                FileTypeChoices =
                [
                    new FilePickerFileType(type)
                    {
                        Patterns = [pattern],
                    },
                ],
            };
        }

        /// <summary>
        /// For InternalReport both branches return CsvFormat.Internal, so isAbsQ has no effect, and
        /// AnalysisReport has no CSV format and throws.
        /// </summary>
        public static CsvFormat ToCsvFormat(this FileType fileType, bool isAbsQ)
            => fileType switch
            {
                FileType.StandardReport => isAbsQ ? CsvFormat.StandardAbsQ : CsvFormat.StandardRelQ,
                FileType.ExtendedReport => isAbsQ ? CsvFormat.ExtendedAbsQ : CsvFormat.ExtendedRelQ,
                FileType.InternalReport => isAbsQ ? CsvFormat.Internal : CsvFormat.Internal,
                _ => throw new ArgumentException($"Invalid file type: {fileType}")
            };
    }
}
