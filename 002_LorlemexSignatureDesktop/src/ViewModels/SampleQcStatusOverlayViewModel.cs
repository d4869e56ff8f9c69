/*
 * Lists the QC failure and warning reasons for one sample, shown in an overlay. The constructor
 * finds the plate whose Id matches the identifier's run unit id among all plates, then the sample
 * at the identifier's well index. It then builds "Failed" rows followed by "Warned" rows from the
 * sample's flag sets.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Models.SampleQc;
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Desktop.Infrastructure;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class SampleQcStatusOverlayViewModel : OverlayViewModelBase, IOverlayView
{
    [ObservableProperty] private List<SampleQcStatusReason> _sampleQcStatusReasons = [];
    [ObservableProperty] private string _sampleId = string.Empty;

    public SampleQcStatusOverlayViewModel(ProjectManager projectManager, object? payload = null)
    {
        // Without an identifier payload the overlay keeps an empty SampleId and an empty reason
        // list.
        if (payload is not SampleQcStatusReasonIdentifier sampleIdentifier) return;

        // First throws InvalidOperationException if no plate or sample matches, so the identifier
        // must point at existing data.
        var plate = projectManager.CurrentProject.GetPlates(PlateFilter.All)
            .First(p => p.Id == sampleIdentifier.RunUnitId);
        var sample = plate.Samples.First(s => s.WellIndex == sampleIdentifier.WellIndex);
        SampleId = sample.SampleId.Value;

        SampleQcStatusReasons = GetSampleQcStatusReasons(sample, plate);
    }

    private static List<SampleQcStatusReason> GetSampleQcStatusReasons(Sample sample, Plate plate)
    {
        // The manual-fail text is looked up on the plate's manual QC state only when the
        // manual-fail flag is set; otherwise null is passed on.
        var sampleFailedReason = sample.SampleQcFail.HasFlag(SampleQcFail.QcSampleManualFail)
            ? plate.GetManualQcState().GetSampleFailedReason(sample.WellIndex)
            : null;

        var sampleQcStatusReasons = new List<SampleQcStatusReason>();
        // Failed entries are added before warned ones, so failures always list first.
        sampleQcStatusReasons.AddRange(sample.SampleQcFail.ToDisplayTexts(sampleFailedReason)
            .Select(text => new SampleQcStatusReason { Status = "Failed", Reason = text }));
        sampleQcStatusReasons.AddRange(sample.SampleQcWarn.ToDisplayTexts()
            .Select(text => new SampleQcStatusReason { Status = "Warned", Reason = text }));

        return sampleQcStatusReasons;
    }
}
