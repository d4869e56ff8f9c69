/*
 * Builds the data of a project's PDF analysis report and writes it out. GenerateAnalysisReportData
 * first recomputes the project metrics for the used panels and the included plates. It then
 * gathers those metrics, the plates' samples, QC flags and manual QC reasons, and the project's
 * report fields into one AnalysisReport, which ArPdfGenerator saves. The private helpers each
 * build one part of the report: the optional lab certificate, the comments, the external control
 * rows, the CV rows and the assay failure texts.
 */
using System.Text.Json;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Export;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Core.Export;

/// <summary>
/// Collects the analysis report data of a project (from its included plates and the metrics the
/// normalization computed) and writes the PDF report with ArPdfGenerator.
/// </summary>
public class ExportAnalysisReport(Project project, string filePath)
{
    /// <summary>
    /// A lab's own name and logo for the report, read from this file in the settings folder when
    /// it is there.
    /// </summary>
    public const string CustomCertificateFileName = "UserCustomCertificate.json";

    public void GenerateAnalysisReportData(string version, string settingsFolder)
    {
        // The certificate is optional; without the file the lab name and logo stay null in the
        // report.
        var certificate = ReadCustomCertificate(settingsFolder);
        // Sorting by name fixes the order of every per-panel list below, and NormalizationType
        // comes from the first panel in that order, or the enum's default when no panel is
        // selected.
        var panels = project.GetAllUsedPanelsInProject().OrderBy(p => p.Name).ToList();
        // Plates the user excluded are left out of every count and list of the report.
        var plates = project.GetPlates(PlateFilter.IncludedPlates).ToList();
        // This has to run before the report is built, because the PanelMetrics and PlateMetrics
        // indexers below look up each panel id and plate id passed here and throw
        // KeyNotFoundException for a missing entry. The metrics are recomputed from the included
        // plates only.
        Metrics.UpdateProjectMetrics(project, panels, plates);

        // In WarnedSampleList a sample id found on several plates becomes one row with its
        // distinct panel ids. ObservedDeviationDatapointList takes data points only from samples
        // that did not fail, so a failed sample appears once, in ObservedDeviationSampleList, and
        // not again for each of its data points.
        var report = new AnalysisReport
        {
            ProductType = project.ProductType,
            NormalizationType = panels.Select(p => p.NormalizationType).FirstOrDefault(),
            ProjectName = project.Name.Value,
            ApplicationVersion = version,
            CompanyName = certificate?.LabName,
            CompanyLogoFilePath = certificate?.LogoFilePath,
            CustomerName = project.CustomerName?.Value,
            CustomerEmail = project.CustomerEmail?.Value,
            BdmName = project.BusinessDevelopmentManagerName?.Value,
            BdmEmail = project.BusinessDevelopmentManagerEmail?.Value,
            AnalysisLabName = project.AnalysisLabName?.Value,
            AnalysisLabEmail = project.AnalysisLabEmail?.Value,
            SampleMatrix = project.SampleMatrix?.Value ?? ArText.Na,
            Comments = Comments(panels),
            Panels = panels.Select(p => (p.PanelId, p.Name)).ToList(),
            ProjectInfoList = panels.Select(p => new ProjectInfo
            {
                PanelName = p.Name,
                NumberOfSamples = PanelPlates(plates, p).Sum(plate => plate.Samples.Count(s => s.Type == SampleType.Sample)),
                NormalizationMethod = project.NormalizationMethod.ToPanelSpecificName(project.ProductType)
            }).ToList(),
            ExternalControlList = ExternalControls(plates),
            SampleQcList = panels.Select(p => new SampleQc
            {
                PanelName = p.Name,
                ValidSampleCount = project.PanelMetrics[p.PanelId].NumberOfValidCustomerSamples,
                TotalSampleCount = project.PanelMetrics[p.PanelId].NumberOfCustomerSamples
            }).ToList(),
            AssayQcList = plates.Select(plate => new AssayQc
            {
                PanelName = plate.PanelName,
                PlateId = plate.PlateId.Value,
                ValidAssayCount = project.PlateMetrics[plate.Id].NumberOfValidAssays,
                TotalAssayCount = project.PlateMetrics[plate.Id].NumberOfAssays
            }).ToList(),
            CvList = panels.SelectMany(p => CvTypes(p).Select(type => new CvListItem
            {
                PanelName = p.Name,
                SampleControlName = SampleControlName(type),
                IntraCv = project.PanelMetrics[p.PanelId].AverageIntraCv.GetValueOrDefault(type, double.NaN),
                InterCv = project.PanelMetrics[p.PanelId].AverageInterCv.GetValueOrDefault(type, double.NaN)
            })).ToList(),
            ProteinsAboveLodList = panels.Select(p => new ProteinsAboveLod
            {
                PanelName = p.Name,
                ValidProteinCount = project.PanelMetrics[p.PanelId].ProteinsAboveLod.Value,
                TotalProteinCount = project.PanelMetrics[p.PanelId].ProteinsAboveLod.NumberOfAssays
            }).ToList(),
            ProteinsWithinLoqList = panels.Select(p => new ProteinsWithinLoq
            {
                PanelName = p.Name,
                ValidProteinCount = project.PanelMetrics[p.PanelId].ProteinsWithinLoq.Value,
                TotalProteinCount = project.PanelMetrics[p.PanelId].ProteinsWithinLoq.NumberOfAssays
            }).ToList(),
            WarnedSampleList = plates.SelectMany(plate => plate.Samples
                    .Where(s => s.Type == SampleType.Sample && (s.Failed || s.Warned))
                    .Select(s => (s.SampleId, plate.PanelId)))
                .GroupBy(x => x.SampleId)
                .Select(g => new WarnedSample { SampleId = g.Key.Value, PanelIds = g.Select(x => x.PanelId).Distinct().ToList() })
                .ToList(),
            ObservedDeviationSampleList = plates.SelectMany(plate => plate.Samples.Where(s => s.Failed)
                .Select(s => new ObservedDeviationSample
                {
                    SampleId = s.SampleId.Value,
                    PlateId = plate.PlateId.Value,
                    PanelShortName = plate.PanelShortName,
                    FailedReason = string.Join(", ", s.SampleQcFail.ToDisplayTexts(plate.GetManualQcState()?.GetSampleFailedReason(s.WellIndex)))
                })).ToList(),
            ObservedDeviationAssayList = plates.SelectMany(plate => project.GetSelectedPanel(plate.PanelId).Assays
                .Where(a => plate.QcResult.AssayQcFail.GetValueOrDefault(a.LorlemexId) > AssayQcFail.Pass)
                .Select(a => new ObservedDeviationAssay
                {
                    AssayShortName = a.ShortName,
                    PlateId = plate.PlateId.Value,
                    PanelShortName = plate.PanelShortName,
                    Reason = AssayFailReason(plate.QcResult.AssayQcFail[a.LorlemexId], plate.GetManualQcState()?.GetAssayFailedReason(a.LorlemexId))
                })).ToList(),
            ObservedDeviationDatapointList = plates.SelectMany(plate => plate.Samples.Where(s => !s.Failed)
                .SelectMany(s => s.GetAllDataPoints(false)
                    .Where(dp => dp.DataPointQcFail > DataPointQcFail.Pass)
                    .Select(dp => new ObservedDeviationDatapoint
                    {
                        SampleId = s.SampleId.Value,
                        AssayShortName = ((Assay)dp.Assay).ShortName,
                        PlateId = plate.PlateId.Value,
                        FailedReason = string.Join(", ", dp.DataPointQcFail.ToDisplayTexts(
                            plate.GetManualQcState()?.GetDataPointFailedReason(s.WellIndex, dp.Assay.LorlemexId)))
                    }))).ToList(),
        };

        // The PDF goes to the filePath given to the constructor.
        new ArPdfGenerator(report).SavePdfFile(filePath);
    }

    /// <summary>
    /// Returns null when the file is absent, and a file that is not valid JSON makes the
    /// deserializer throw. With a null settings folder Path.Combine yields just the file name, so
    /// the file is then looked up relative to the current directory.
    /// </summary>
    private static UserCustomCertificate? ReadCustomCertificate(string settingsFolder)
    {
        var path = Path.Combine(settingsFolder ?? string.Empty, CustomCertificateFileName);
        return File.Exists(path) ? JsonSerializer.Deserialize<UserCustomCertificate>(File.ReadAllText(path)) : null;
    }

    /// <summary>
    /// Keeps the plates of one panel; the caller passes only included plates.
    /// </summary>
    private static IEnumerable<Plate> PanelPlates(IEnumerable<Plate> plates, Panel panel) => plates.Where(p => p.PanelId == panel.PanelId);

    /// <summary>
    /// The report comment, and a note for the panels whose bimodal assays are IPC normalized.
    /// </summary>
    private List<string> Comments(IEnumerable<Panel> panels)
    {
        var comments = new List<string>();
        if (project.ReportComment is { } reportComment) comments.Add(reportComment.Value);
        // Bimodal short names are gathered across all panels and de-duplicated, so a name shared
        // by two panels is listed once.
        var bimodal = panels.SelectMany(p => p.Assays).Where(a => a.Bimodal).Select(a => a.ShortName).Distinct().ToList();
        // The verb phrase follows the count: one bimodal assay gives "it has", and two or more
        // give "they have".
        if (bimodal.Count > 0)
            comments.Add(string.Format(ArText.CommentsParagraph, string.Join(", ", bimodal), bimodal.Count == 1 ? "it has" : "they have"));
        return comments;
    }

    /// <summary>
    /// One row for each kind of external control on the plates, with the numbers of replicates a
    /// plate holds.
    /// </summary>
    private static List<ExternalControl> ExternalControls(List<Plate> plates)
    {
        var controls = new List<ExternalControl>();
        void Add(string name, string purpose, Func<SampleType, bool> isType)
        {
            // Plates holding 2, 0 and 2 IPC samples give the counts [2, 2] after zeros are
            // dropped, then [2] after Distinct, so the row reads "2". Plates holding 3 and 2 give
            // "2, 3". A kind found on no plate gets no row.
            var counts = plates.Select(p => p.Samples.Count(s => isType(s.Type))).Where(c => c > 0).Distinct().Order().ToList();
            if (counts.Count > 0) controls.Add(new ExternalControl(name, purpose, string.Join(", ", counts)));
        }

        // The rows come in this fixed order, and the calibrator row counts the plain and the A, B
        // and C calibrators together.
        Add(ArText.NegCtrl, ArText.Lod, t => t == SampleType.NegCtrl);
        Add(ArText.Ipc, ArText.Normalization, t => t == SampleType.Ipc);
        Add(ArText.Calibrator, ArText.Normalization, t => t is SampleType.Calibrator or SampleType.CalibratorA or SampleType.CalibratorB or SampleType.CalibratorC);
        Add(ArText.SampleCtrl, ArText.QcAssays, t => SampleTypes.AllSampleControls.Contains(t));
        return controls;
    }

    /// <summary>
    /// Focus projects get one CV row for each sample control type the panel uses. Any other product
    /// gets exactly one row: SampleControl1 when the panel has sample controls, and Sample
    /// otherwise.
    /// </summary>
    private IEnumerable<SampleControlType> CvTypes(Panel panel) =>
        project.ProductType == ProductType.Focus
            ? SampleControlTypes.All.Where(panel.IsSampleControlInUse)
            : [panel.SampleControlsExist() ? SampleControlType.SampleControl1 : SampleControlType.Sample];

    /// <summary>
    /// Types other than the two named ones are labelled by their numeric enum value; a value of 3,
    /// for example, gives "Sample Control 3".
    /// </summary>
    private static string SampleControlName(SampleControlType type) => type switch
    {
        SampleControlType.SampleControl1 => QcText.SampleControl1,
        SampleControlType.Sample => QcText.SampleControl,
        _ => $"Sample Control {(int)type}"
    };

    /// <summary>
    /// Each of the four flags adds its text in a fixed order, and the texts are joined with commas.
    /// Other flags add nothing, so a fail that has none of these four yields an empty string.
    /// </summary>
    private static string AssayFailReason(AssayQcFail fail, string? manualReason)
    {
        var texts = new List<string>();
        if (fail.HasFlag(AssayQcFail.QcAssayValidRepPcA)) texts.Add(string.Format(QcText.QcAssayValidRepPcA, QcText.CalibratorA));
        if (fail.HasFlag(AssayQcFail.QcAssayValidRepPcB)) texts.Add(QcText.QcAssayValidRepPcB);
        if (fail.HasFlag(AssayQcFail.QcAssayValidRepPcC)) texts.Add(QcText.QcAssayValidRepPcC);
        // A manual fail with a recorded reason such as low signal reads as the manual fail text
        // followed by ": 'low signal'". Without a reason only the text appears.
        if (fail.HasFlag(AssayQcFail.QcAssayManualFail))
            texts.Add(manualReason == null ? QcText.QcAssayManualFail : $"{QcText.QcAssayManualFail}: '{manualReason}'");
        return string.Join(", ", texts);
    }
}
