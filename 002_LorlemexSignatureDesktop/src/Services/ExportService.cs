/*
 * Runs project exports on the thread pool through Task.Run, so each method returns at once and any
 * exception, including the SignatureException from an emptiness check, surfaces when the returned
 * task is awaited. The data and analysis reports first require at least one used panel, export
 * through ExportUtils with the software version, then save the project. The history log requires
 * audit items and does not save, and the manifest template is written with no precondition.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Export;
using Lorlemex.Signature.Core.Export;
using Lorlemex.Signature.Import;
using System.Linq;
using System.IO;

namespace Lorlemex.Signature.Desktop.Services;

public class ExportService : ObservableRecipient, IExportService
{
    private const string REPORT_NOT_EXPORTABLE = "No report exported since project does not contain any used panels.";
    private const string HISTORY_NOT_EXPORTABLE = "No history exported since empty";

    public ExportService(ApplicationConfig applicationConfig)
    {
        // Root of the analysis report's settings folder, read once at construction.
        UserDataFolder = applicationConfig.UserLocalAppData;
    }
    private string UserDataFolder { get; }
    private static string SoftwareVersion => AppInfo.SoftwareVersion;
    public bool IsReportExportable(IProject project)
    {
        return project.GetAllUsedPanelsInProject().Any();
    }
    public bool IsHistoryExportable(IProject project)
    {
        return project.GetAuditItems().Any();
    }
    public Task ExportDataReportAsync(IProject project, string filePath, FileType type)
    {
      
        return Task.Run(
            () =>
                {

                    // Repeated inside the task so the check also holds for callers that never call
                    // IsReportExportable.
                    if (!IsReportExportable(project))
                    {
                        throw new SignatureException(REPORT_NOT_EXPORTABLE);
                    }

                    // First cannot throw here because the check above guarantees a used panel.
                    // Only that first panel's NormalizationType decides the format, with AbsQ
                    // meaning bridging.
                    var isBridging = project.GetAllUsedPanelsInProject().First().NormalizationType == NormalizationType.AbsQ;
                    CsvFormat exportFormat = type.ToCsvFormat(isBridging);
                    ExportUtils.ExportFromDesktop(project, filePath, exportFormat, SoftwareVersion);
                    project.Save();
                });
    }
    public Task ExportAnalysisReportAsync(IProject project, string filePath)
    {
        return Task.Run(
                () =>
            {
                if (!IsReportExportable(project))
                {
                    throw new SignatureException(REPORT_NOT_EXPORTABLE);
                }

                // Settings are read from the Settings subfolder of the user's local app data.
                ExportUtils.ExportAnalysisReportFromDesktop(project, filePath, SoftwareVersion, Path.Combine(UserDataFolder, "Settings"));
                project.Save();
            });
    }
    public Task ExportHistoryLogAsync(IProject project, string filePath)
    {
        return Task.Run(
                () =>
            {
                if (!IsHistoryExportable(project))
                {
                    throw new SignatureException(HISTORY_NOT_EXPORTABLE);
                }

                // Unlike the report exports, no project.Save follows.
                ExportUtils.ExportHistory(project, filePath);
            });
    }
    public Task ExportManifestTemplateAsync(SampleManifestTemplate template, string file)
    {
        return Task.Run(() => { SampleManifestExport.ExportSampleManifestTemplate(template, file); });
    }
}
