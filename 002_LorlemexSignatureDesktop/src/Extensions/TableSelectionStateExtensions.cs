/*
 * Applies a manual QC action from the workspace to every selected assay, sample and data point of
 * one plate, and builds the messages that describe it. UpdateManualQcState starts from the plate's
 * manual QC state, refuses to fail anything that automatic QC already failed, and returns the
 * updated state. GetToasterMessages walks the same selection against the state from before the
 * update, so callers must keep that older state and pass it in. Both methods handle assays first,
 * then samples, then data points.
 */
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.QCViewConverters;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class TableSelectionStateExtensions
{
    /// <summary>
    /// Every selection uses the same action and reason from result. Only Fail and Reset change the
    /// state. For Cancel, no switch arm matches, so the state is returned as fetched.
    /// </summary>
    public static ManualQcState UpdateManualQcState(this TableSelectionStateWorkSpace selectionState, WorkspaceReasonResult result, Plate plate, QcResult qcResult)
    {
        // The state is requested with copy: true. All changes go to this object, which is what the
        // caller receives.
        var manualQcState = plate.GetManualQcState(copy: true);
        foreach (var selectedLorlemexId in selectionState.GetSelectedAssays())
        {
            switch (result.WorkSpaceAction)
            {
                case WorkSpaceAction.Fail:
                    // The check runs before each fail, so one auto-failed assay throws
                    // SignatureException partway through the loop. The method then returns
                    // nothing, and later selections are never processed.
                    AssertNotAutoFailed(qcResult, manualQcState, selectedLorlemexId);
                    manualQcState.FailAssay(selectedLorlemexId, result.Reason);
                    break;
                case WorkSpaceAction.Reset:
                    manualQcState.ClearAssay(selectedLorlemexId);
                    break;
            }
        }

        // Samples and data points are filtered by this plate's PlateId, but the assay selection
        // takes no plate id.
        foreach (var selectedSampleIndex in selectionState.GetSelectedSamples(plate.PlateId))
        {
            switch (result.WorkSpaceAction)
            {
                case WorkSpaceAction.Fail:
                    AssertNotAutoFailed(plate, qcResult, manualQcState, selectedSampleIndex);
                    manualQcState.FailSample(selectedSampleIndex, result.Reason);
                    break;
                case WorkSpaceAction.Reset:
                    manualQcState.ClearSample(selectedSampleIndex);
                    break;
            }
        }

        foreach (var (selectedSampleIndex, selectedLorlemexId) in selectionState.GetSelectedDataPoints(plate.PlateId))
        {
            switch (result.WorkSpaceAction)
            {
                case WorkSpaceAction.Fail:
                    // Unlike the assay and sample checks, this one does not consult the manual
                    // state. It relies only on Helper.IsAutoFailed.
                    AssertNotAutoFailed(plate, selectedLorlemexId, selectedSampleIndex);
                    manualQcState.FailDataPoint(selectedSampleIndex, selectedLorlemexId, result.Reason);
                    break;
                case WorkSpaceAction.Reset:
                    manualQcState.ClearDataPoint(selectedSampleIndex, selectedLorlemexId);
                    break;
            }
        }

        return manualQcState;
    }

    /// <summary>
    /// Throws when automatic QC flagged the assay above Pass and it is not already manually failed.
    /// An assay that is already failed manually may be failed again, which updates its reason. The
    /// qcResult indexer must contain the id.
    /// </summary>
    private static void AssertNotAutoFailed(QcResult qcResult, ManualQcState manualQcState, LorlemexId lorlemexId)
    {
        var isFailedManually = manualQcState.IsAssayFailed(lorlemexId);
        var isFailedAuto = qcResult.AssayQcFail[lorlemexId] > AssayQcFail.Pass;
        if (isFailedAuto && !isFailedManually)
        {
            throw new SignatureException("It is not possible to fail an assay that has already been failed by Automatic QC.");
        }
    }

    private static void AssertNotAutoFailed(Plate plate, QcResult qcResult, ManualQcState manualQcState, WellIndex wellIndex)
    {
        // Single throws InvalidOperationException unless exactly one sample on the plate sits at
        // this well.
        var sample = plate.Samples.Single(s => s.WellIndex == wellIndex);
        var isFailedManually = manualQcState.IsSampleFailed(wellIndex);
        var isFailedAuto = qcResult.SampleQcFail[sample] > SampleQcFail.Pass;
        if (isFailedAuto && !isFailedManually)
        {
            throw new SignatureException("It is not possible to fail a sample that has already been failed by Automatic QC.");
        }
    }

    private static void AssertNotAutoFailed(Plate plate, LorlemexId lorlemexId, WellIndex wellIndex)
    {
        // Looks up the sample by well index and then the data point by assay id. Each Single
        // throws unless exactly one match exists.
        var dataPoint = plate.Samples.Single(s => s.WellIndex == wellIndex).GetAllDataPoints().Single(dp => dp.Assay.LorlemexId == lorlemexId);
        if (Helper.IsAutoFailed(dataPoint))
        {
            throw new SignatureException("It is not possible to fail a data point that has already been failed by Automatic QC.");
        }
    }

    /// <summary>
    /// Iterator that yields one message per selected item, in the same order as
    /// UpdateManualQcState. Nothing runs until enumeration, so an unrecognized action makes
    /// ToDisplayName throw only when the first message is requested.
    /// </summary>
    public static IEnumerable<string> GetToasterMessages(this TableSelectionStateWorkSpace selectionState, ManualQcState oldState, WorkspaceReasonResult result, Plate plate, Panel panel)
    {
        var actionName = result.WorkSpaceAction.ToDisplayName();
        foreach (var selectedLorlemexId in selectionState.GetSelectedAssays())
        {
            var assayname = panel.Assays.Single(a=>a.LorlemexId == selectedLorlemexId).ShortName;
            // There are three outcomes per item. Fail on an item already in oldState reports a
            // reason update. Reset on an item absent from oldState reports it as already cleared.
            // Everything else, including Cancel, reports the action name and the reason; for
            // example, Reset on a failed assay starts with "Cleared".
            if (oldState.Assays.ContainsKey(selectedLorlemexId) && result.WorkSpaceAction == WorkSpaceAction.Fail)
            {
                yield return $"Assay '{assayname}' in plate '{plate}' was already failed prior to this action. Fail reason updated to: {result.Reason}";
            }
            else if (!oldState.Assays.ContainsKey(selectedLorlemexId) && result.WorkSpaceAction == WorkSpaceAction.Reset)
            {
                yield return $"Assay '{assayname}' in plate '{plate}' was already cleared prior to this action.";
            }
            else
            {
                yield return $"{actionName} assay '{assayname}' in plate '{plate}'. Reason: {result.Reason}"; 
            }
        }
        
        foreach (var selectedSampleIndex in selectionState.GetSelectedSamples(plate.PlateId))
        {
            // SampleId is read through the null-forgiving operator, so every selected sample is
            // expected to carry an id.
            var sampleName = plate.Samples.Single(s=>s.WellIndex == selectedSampleIndex).SampleId!.Value;
            if (oldState.Samples.ContainsKey(selectedSampleIndex) && result.WorkSpaceAction == WorkSpaceAction.Fail)
            {
                yield return $"Sample '{sampleName}' in plate '{plate}' was already failed prior to this action. Fail reason updated to: {result.Reason}";
            }
            else if (!oldState.Samples.ContainsKey(selectedSampleIndex) && result.WorkSpaceAction == WorkSpaceAction.Reset)
            {
                yield return $"Sample '{sampleName}' in plate '{plate}' was already cleared prior to this action.";
            }
            else
            {
                yield return $"{actionName} sample '{sampleName}' in plate '{plate}'. Reason: {result.Reason}"; 
            }
        }

        foreach (var selection in selectionState.GetSelectedDataPoints(plate.PlateId))
        {
            var sampleName = plate.Samples.Single(s=>s.WellIndex == selection.sampleIndex).SampleId!.Value;
            var assayname = panel.Assays.Single(a=>a.LorlemexId == selection.lorlemexId).ShortName;
            // oldState.DataPoints is looked up with the whole (sampleIndex, lorlemexId) tuple, so
            // both parts must match for the item to count as a repeat.
            if (oldState.DataPoints.ContainsKey(selection) && result.WorkSpaceAction == WorkSpaceAction.Fail)
            {
                yield return $"Datapoint '{sampleName}:{assayname}' in plate '{plate}' was already failed prior to this action. Fail reason updated to: {result.Reason}";
            }
            else if (!oldState.DataPoints.ContainsKey(selection) && result.WorkSpaceAction == WorkSpaceAction.Reset)
            {
                yield return $"Datapoint '{sampleName}:{assayname}' in plate '{plate}' was already cleared prior to this action.";
            }
            else
            {
                yield return $"{actionName} datapoint '{sampleName}:{assayname}' in plate '{plate}'. Reason: {result.Reason}"; 
            }
        }
    }
}
