using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.Services;

/// <summary>
/// Writes the exports of a project: data reports, the analysis report, the history and manifest templates.
/// </summary>
public interface IExportService
{
    bool IsReportExportable(IProject project);
    bool IsHistoryExportable(IProject project);
    Task ExportDataReportAsync(IProject project, string filePath, FileType type);
    Task ExportAnalysisReportAsync(IProject project, string filePath);
    Task ExportHistoryLogAsync(IProject project, string filePath);
    Task ExportManifestTemplateAsync(SampleManifestTemplate template, string file);
}
