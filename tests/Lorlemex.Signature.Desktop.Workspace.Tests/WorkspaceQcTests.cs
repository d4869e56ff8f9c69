using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models.Workspace;
using Lorlemex.Signature.Desktop.QCViewConverters.Workspace;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Tests.Helpers;
using Microsoft.Extensions.Logging.Abstractions;
using PanelService = Lorlemex.Signature.Core.Services.PanelService;

namespace Lorlemex.Signature.Desktop.Workspace.Tests;

/// <summary>
/// The Workspace job (J19): select in the table, fail or reset with a reason, and the plate's QC,
/// history and table follow, as ProjectService.UpdateManualQc and WorkspaceViewModel join them.
/// </summary>
public class WorkspaceQcTests
{
    private static readonly LorlemexId A1 = new("OID05001"), A2 = new("OID05002"), A7 = new("OID05007"), ExtCtrl = new("OID00002");

    private readonly Project _project;
    private readonly Plate _plate;
    private readonly Panel _panel;
    private readonly TableSelectionStateWorkSpace _selection = new();

    /// <summary>
    /// One normalized Target 48 plate: S02's Extension Control failed in the instrument, and assay A7
    /// failed on two of the three calibrators.
    /// </summary>
    public WorkspaceQcTests()
    {
        var folder = Path.GetDirectoryName(PanelFiles.WriteTemp("panel.xml", Target48Files.PanelXml()))!;
        IPanelDtoRepository repository = new PanelDtoRepository(false);
        repository.ImportPanelData(AcceptedFileTypes.GetAcceptedFiles(folder), NullLogger.Instance);
        _project = (Project)ProjectFactory.CreateProject("", new PanelService(repository), ProductType.Target48, new ProjectName("Study"));
        var panelId = new PanelId(Target48Files.PanelId);
        _project.UpdateSelectedPanel(panelId, new PanelVersion(1));
        var plateIds = _project.ImportSampleManifest(Target48Files.WriteTemp("manifest.csv", Target48Files.ManifestCsv())).ToList();
        var run = new RunImport().Import(Target48Files.WriteTemp("run.csv", Target48Files.RunCsv(
            (s, a) => a == 47 ? 15 : 20 + a / 100.0, (s, a) => (s == 2 && a == 47) || (a == 7 && s is 24 or 30) ? "Fail" : "Pass")),
            ProductType.Target48, CustomMappingAction.None);
        var transaction = Guid.NewGuid();
        _project.CreatePlates(run, [_project.GetSelectedPanel(panelId)], plateIds, transaction);
        _project.CommitPlates(transaction);
        Normalizations.NormalizeProject(_project);
        _plate = _project.Plates.Single();
        _panel = _project.GetSelectedPanel(panelId);
        var table = Table();
        _selection.Init(table.ColumnHeaders.ToLorlemexIds(), table.RowHeaders.ToRowIds());
    }

    private Spreadsheet Table() => new List<Plate> { _plate }.ToSpreadsheet(_panel.Assays, DisplayType.NpxValue, SelectionType.RunUnit);

    private WellIndex Well(string sampleId) => _plate.Samples.Single(s => s.SampleId.Value == sampleId).WellIndex;

    /// <summary>What ProjectService.UpdateManualQc and the renormalization after it do for one plate.</summary>
    private List<string> Apply(WorkSpaceAction action, string reason)
    {
        var result = new WorkspaceReasonResult(reason, action);
        var oldState = _plate.GetManualQcState(true)!;
        var newState = _selection.UpdateManualQcState(result, _plate, _plate.QcResult);
        foreach (var auditItem in _plate.GetAuditItems(newState.GetDelta(oldState).ToList(), _panel))
            _project.Audit(auditItem);
        _plate.UpdateManualQcState(newState);
        Normalizations.NormalizePlate(_project, _plate);
        return _selection.GetToasterMessages(oldState, result, _plate, _panel).ToList();
    }

    [Fact]
    public void FailAndResetChangeQcHistoryAndTable()
    {
        var historyBefore = _project.GetAuditItems().Count();
        _selection.ToggleSample(_plate.PlateId, Well("S03"), false);
        _selection.ToggleAssay(A1, true);
        _selection.ToggleDataPoint(_plate.PlateId, Well("S04"), A2, true);

        var toasts = Apply(WorkSpaceAction.Fail, "pipetting error");

        Assert.Equal(3, toasts.Count);
        Assert.Contains(toasts, t => t.StartsWith("Failed sample 'S03'") && t.EndsWith("Reason: pipetting error"));
        Assert.Equal(historyBefore + 3, _project.GetAuditItems().Count());
        Assert.True(_plate.Samples.Single(s => s.SampleId.Value == "S03").SampleQcFail.HasFlag(SampleQcFail.QcSampleManualFail));
        var table = Table();
        Assert.True(table.RowHeaders.Single(r => r.SampleName == "S03").IsManualFailed);
        var a1 = table.ColumnHeaders.Single(c => c.Assay.LorlemexId == A1);
        Assert.True(a1.IsManualFailed && !a1.IsAutoFailed);
        Assert.True(table.Rows.SelectMany(r => r.DataCells).Single(c => c.Id.RowId.WellIndex == Well("S04") && c.Id.LorlemexId == A2).IsManualFailed);
        Assert.Equal(["LOD (NPX)"], new List<Plate> { _plate }.ToLodTable(_panel.Assays, DisplayType.NpxValue).RowHeaders.Select(h => h.LodType));
        Assert.Empty(new List<Plate> { _plate }.ToLodTable(_panel.Assays, DisplayType.CtValue).Rows);

        toasts = Apply(WorkSpaceAction.Reset, "");

        Assert.All(toasts, t => Assert.StartsWith("Cleared", t));
        Assert.Equal(historyBefore + 6, _project.GetAuditItems().Count());
        var state = _plate.GetManualQcState()!;
        Assert.Equal((0, 0, 0), (state.Samples.Count, state.Assays.Count, state.DataPoints.Count));
        table = Table();
        Assert.DoesNotContain(table.RowHeaders, r => r.IsManualFailed);
        Assert.DoesNotContain(table.ColumnHeaders, c => c.IsManualFailed);
    }

    [Fact]
    public void AutoFailedItemsCannotBeFailedAndRepeatsAreReported()
    {
        _selection.ToggleAssay(A7, false);
        Assert.Throws<SignatureException>(() => Apply(WorkSpaceAction.Fail, "r"));
        _selection.ToggleSample(_plate.PlateId, Well("S02"), false);
        Assert.Throws<SignatureException>(() => Apply(WorkSpaceAction.Fail, "r"));
        _selection.ToggleDataPoint(_plate.PlateId, Well("S02"), ExtCtrl, false);
        Assert.Throws<SignatureException>(() => Apply(WorkSpaceAction.Fail, "r"));

        _selection.ToggleSample(_plate.PlateId, Well("S03"), false);
        Apply(WorkSpaceAction.Fail, "first");
        Assert.StartsWith("Sample 'S03' in plate", Assert.Single(Apply(WorkSpaceAction.Fail, "second")));
        Assert.Equal("second", _plate.GetManualQcState()!.GetSampleFailedReason(Well("S03")));

        _selection.ToggleSample(_plate.PlateId, Well("S05"), false);
        Assert.Contains("already cleared", Assert.Single(Apply(WorkSpaceAction.Reset, "")));
    }
}
