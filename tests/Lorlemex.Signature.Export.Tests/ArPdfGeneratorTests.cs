/*
 * Renders one fixed AnalysisReport to a temporary PDF with ArPdfGenerator, reads the words back
 * with PdfPig, and checks that report values and wording that depends on product and normalization
 * type appear in the text. Report builds the report, and Render does the round trip of writing,
 * checking the file header, extracting text and deleting the file. The two facts differ only in
 * the product and normalization types they pass to Report.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export;
using Lorlemex.Signature.Export.Dto;
using UglyToad.PdfPig;

namespace Lorlemex.Signature.Export.Tests;

/// <summary>The PDF analysis report as ArPdfGenerator renders it from an AnalysisReport.</summary>
public class ArPdfGeneratorTests
{
    /// <summary>
    /// Each list holds one Inflammation entry, so every expected string traces back to a single
    /// value. For example, 87 of 88 valid samples appears as "87 / 88". InterCv is NaN so that the
    /// first test can expect "N/A".
    /// </summary>
    private static AnalysisReport Report(ProductType productType, NormalizationType normalizationType) => new()
    {
        ProductType = productType,
        NormalizationType = normalizationType,
        ProjectName = "Study 42",
        ApplicationVersion = "1.2.3",
        CustomerName = "Ada Lovelace",
        CustomerEmail = "ada@example.org",
        AnalysisLabName = "Lab North",
        SampleMatrix = "EDTA plasma",
        Comments = ["First comment."],
        Panels = [(new PanelId("P1"), "Inflammation")],
        ProjectInfoList = [new ProjectInfo { PanelName = "Inflammation", NumberOfSamples = 88, NormalizationMethod = "Plate Control" }],
        ExternalControlList = [new ExternalControl("Negative Control", "Sets the LOD", "3")],
        SampleQcList = [new SampleQc { PanelName = "Inflammation", ValidSampleCount = 87, TotalSampleCount = 88 }],
        AssayQcList = [new AssayQc { PanelName = "Inflammation", PlateId = "Plate1", ValidAssayCount = 90, TotalAssayCount = 92 }],
        CvList = [new CvListItem { PanelName = "Inflammation", SampleControlName = "Sample Control 1", IntraCv = 7.4, InterCv = double.NaN }],
        ProteinsAboveLodList = [new ProteinsAboveLod { PanelName = "Inflammation", ValidProteinCount = 30, TotalProteinCount = 40 }],
        ProteinsWithinLoqList = [new ProteinsWithinLoq { PanelName = "Inflammation", ValidProteinCount = 20, TotalProteinCount = 40 }],
        WarnedSampleList = [new WarnedSample { SampleId = "Sample-0007", PanelIds = [new PanelId("P1")] }],
        ObservedDeviationSampleList = [new ObservedDeviationSample { SampleId = "Sample-0009", PlateId = "Plate1", PanelShortName = "INF", FailedReason = "Manually failed" }],
        ObservedDeviationAssayList = [],
        ObservedDeviationDatapointList = [],
    };

    private static string Render(AnalysisReport report)
    {
        // The name holds a Guid in "N" format, which is 32 hex digits without hyphens, so tests
        // running in parallel never share a file.
        var path = Path.Combine(Path.GetTempPath(), $"ar-{Guid.NewGuid():N}.pdf");
        try
        {
            new ArPdfGenerator(report).SavePdfFile(path);
            // The first four characters must be the PDF signature before PdfPig parses the file.
            // This catches an empty or non-PDF output with a clearer failure.
            Assert.Equal("%PDF", File.ReadAllText(path)[..4]);
            using var pdf = PdfDocument.Open(path);
            // Words on a page are joined with single spaces and pages with newlines. A phrase of
            // several words therefore matches only if its words are consecutive in PdfPig's word
            // order on one page.
            return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
        }
        finally
        {
            // Runs even when an assertion above fails, so no temporary PDF is left behind.
            File.Delete(path);
        }
    }

    [Fact]
    public void AnalysisReport_IsAPdfWithTheReportText()
    {
        var text = Render(Report(ProductType.Focus, NormalizationType.AbsQ));

        // Besides the plain field values, the list holds derived percentages. "98" and "75" match
        // 90/92 ≈ 97.8 rounded and 30/40 = 75. "QuantifiedValue" and the three-calibrator wording
        // come with absolute quantification on a Focus report.
        foreach (var expected in new[]
                 {
                     "Analysis Report", "Lorlemex® Focus", "Study 42", "Ada Lovelace", "Lab North", "EDTA plasma", "First comment.",
                     "Inflammation", "87 / 88", "90 / 92", "98", "Sample Control 1", "N/A", "30 / 40", "75", "20 / 40", "QuantifiedValue",
                     "Sample-0007", "Sample-0009", "Manually failed", "any of the three Calibrators", "version 1.2.3",
                 })
        {
            Assert.Contains(expected, text);
        }
    }

    [Fact]
    public void RelativeTarget96Report_UsesTheInterplateControlTextAndLeavesOutTheQuantificationTables()
    {
        // With relative quantification the report must name the interplate control instead of
        // calibrators. The quantification tables, including the CV table holding "Sample Control
        // 1", must be absent.
        var text = Render(Report(ProductType.Target96, NormalizationType.RelQ));

        Assert.Contains("Lorlemex® Target 96", text);
        Assert.Contains("the Interplate Control", text);
        Assert.Contains("Not applicable for panels with relative quantification.", text);
        Assert.DoesNotContain("QuantifiedValue", text);
        Assert.DoesNotContain("Sample Control 1", text);
    }
}
