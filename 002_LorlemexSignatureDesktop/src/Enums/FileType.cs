/*
 * The report kinds that ExportDataReport passes to the export service.
 */
namespace Lorlemex.Signature.Desktop.Enums;

public enum FileType
{
    StandardReport,
    ExtendedReport,
    InternalReport,
    AnalysisReport,
}
