/*
 * Represents one plate row in the QC summary table. Most members are init-only display values. The
 * Selected, QcReviewed and UserExcluded toggles are the mutable ones. The QcReviewed and
 * UserExcluded setters update the bound field first, then write the change into ProjectManager's
 * current project. After that they raise a RunUnitModified event carrying InstanceId and the plate
 * id, and send a toast through WeakReferenceMessenger. If any of these steps throws, the field is
 * set back to the opposite value and the exception goes to Handle.
 */
namespace Lorlemex.Signature.Desktop.Models.QcSummary;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Core.Interface;
using Extensions;
using Infrastructure;
using Verity.Controls;
using Assets = Assets.Resources;
using EventType = Enums.EventType;

public class QcSummaryTableModel(
    ProjectManager projectManager,
    bool qcReviewed,
    bool userExcluded,
    bool selected = false) : ObservableObject
{
    private readonly ProjectManager projectManager_ = projectManager;
    /// <summary>
    /// The constructor fills the backing fields directly, so building a row sets its initial state
    /// without running the setters' project writes, events and toasts.
    /// </summary>
    private bool qcReviewed_ = qcReviewed,
        userExcluded_ = userExcluded,
        selected_ = selected;

    public Guid? InstanceId { get; init; }
    public string? PlateName { get; init; }
    public PlateId PlateId { get; init; }
    public RunUnitId RunUnitId { get; init; }
    public string? PanelName { get; init; }
    public string? PanelVersion { get; init; }
    public string? Instrument { get; init; }
    public string? ChipBarcode { get; init; }
    public string? FilePath { get; init; }
    public DateTime RunDate { get; init; }
    public string? Notes { get; init; }
    public string? WarnedSamples { get; init; }
    public double WarnedSamplesFraction { get; init; }
    public string? FailedSamples { get; init; }
    public double FailedSamplesFraction { get; init; }

    public string? WarnedAssays { get; init; }

    public double WarnedAssaysFraction { get; init; }

    public string? FailedAssays { get; init; }

    public double FailedAssaysFraction { get; init; }
    public string? ExtCtrlRange { get; init; }
    public string? IncCtrlRange { get; init; }
    public string? IncCtrlMadControlSamples { get; init; }
    public bool IncCtrlMadControlSamplesFailed { get; init; }
    public string? IncCtrlMadCustomerSamples { get; init; }
    public bool IncCtrlMadCustomerSamplesFailed { get; init; }
    public string? DetCtrlRange { get; init; }

    public string? DetCtrlMadControlSamples { get; init; }
    public bool DetCtrlMadControlSamplesFailed { get; init; }
    public string? DetCtrlMadCustomerSamples { get; init; }
    public bool DetCtrlMadCustomerSamplesFailed { get; init; }

    public bool Selected
    {
        get => selected_;
        set => SetProperty(ref selected_, value);
    }

    public bool QcReviewed
    {
        get => qcReviewed_;
        set
        {
            SetProperty(ref qcReviewed_, value);
            try
            {
                var project = projectManager_.CurrentProject;
                // Single throws unless exactly one plate matches RunUnitId; that exception lands
                // in the catch below and reverts the toggle.
                var plate = project.GetPlates().Single(p => p.Id == RunUnitId);
                // The panel is read only to put its name in the toast text.
                var panel = project.GetSelectedPanel(plate.PanelId);

                project.SetQcReviewed(plate, value);
                projectManager_.OnProjectAndSelectionChanged(
                    EventType.RunUnitModified,
                    InstanceId!.Value,
                    [plate.Id]);
                WeakReferenceMessenger.Default.Send(
                    new ToastMessage(
                        $"Toggled QC review of {PlateId}, {panel.Name}.",
                        AlertType.Success));
            }
            catch (Exception ex)
            {
                // SetProperty raises PropertyChanged again, so a bound checkbox flips back to its
                // earlier state.
                SetProperty(ref qcReviewed_, !value);
                ex.Handle();
            }
        }
    }

    public bool UserExcluded
    {
        get => userExcluded_;
        set
        {
            SetProperty(ref userExcluded_, value);
            // UserExcludedText is computed from the field, so it needs its own notification
            // whenever the field changes, both here and in the revert.
            OnPropertyChanged(nameof(UserExcludedText));
            var inclusionStatus = value ? "Excluded" : "Included";
            try
            {
                var project = projectManager_.CurrentProject;
                var plate = project.GetPlateByRunUnitId(RunUnitId);
                // When the plate already has the requested state, the setter returns here with no
                // project call, event or toast; the field has still been updated above.
                if (plate.UserExcluded == value)
                {
                    return;
                }

                if (value)
                {
                    project.ExcludePlate(plate);
                }
                else
                {
                    project.IncludePlate(plate);
                }

                projectManager_.OnProjectAndSelectionChanged(
                    EventType.RunUnitModified,
                    InstanceId!.Value,
                    [plate.Id]);
                // Inclusion changes use a Warning toast, while QC review toggles use Success.
                WeakReferenceMessenger.Default.Send(new ToastMessage($"{inclusionStatus} plate {plate}.", AlertType.Warning));
            }
            catch (Exception ex)
            {
                // toggle back on failure
                SetProperty(ref userExcluded_, !value);
                OnPropertyChanged(nameof(UserExcludedText));
                ex.Handle();
            }
        }
    }

    public string UserExcludedText =>
        userExcluded_ ? Assets.QcSummaryUserExcluded : Assets.QcSummaryUserIncluded;
}
