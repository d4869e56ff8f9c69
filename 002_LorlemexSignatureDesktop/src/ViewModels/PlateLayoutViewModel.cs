/*
 * Drives the sample manifest page. Refresh rebuilds the manifest templates offered for the
 * project's product and the sorted list of plate layouts, keeping the selected layout when it is
 * still in the list. Selecting a layout, directly or through Refresh, runs PopulatePlate, which
 * builds the well grid and sets the legend flags from the layout's sample types. Deleting a layout
 * is refused with an error toast while any plate uses it; otherwise other views are notified and
 * the page refreshes. Project event messages refresh the page at once only while it has focus, and
 * otherwise mark it dirty.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Models;
using Lorlemex.Verity.Controls.ViewModels;

namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// The sample manifest view: the project's plate layouts, the wells of the selected one with a
/// legend of its sample types, deleting a layout and exporting a manifest template.
/// </summary>
public partial class PlateLayoutViewModel : ViewModelBase, IApplicationView, IRecipient<ProjectEventMessage>
{
    /// <summary>
    /// Gives access to the open project (CurrentProject) and raises the change notifications after
    /// a deletion.
    /// </summary>
    private readonly ProjectManager _projectManager;
    private readonly IExportService _exportService;

    [ObservableProperty]
    private bool _showHelpText;

    [ObservableProperty]
    private ObservableCollection<PlateId> _sortedPlateLayouts = [];

    [ObservableProperty]
    private PlateId? _selectedPlateLayout;

    [ObservableProperty]
    private ObservableCollection<SampleManifestTemplate> _sampleManifestTemplates = [];

    [ObservableProperty]
    private SampleManifestTemplate _selectedManifestTemplate;

    [ObservableProperty]
    private PlateViewModel _plateViewModel;

    [ObservableProperty]
    private bool _hasSample;

    [ObservableProperty]
    private bool _hasIpc;

    [ObservableProperty]
    private bool _hasNegCtrl;

    [ObservableProperty]
    private bool _hasSampleControl;

    [ObservableProperty]
    private bool _hasCalibrator;

    /// <summary>
    /// True when the layout has a sample type in the range between Control and Calibrator; set in
    /// PopulatePlate.
    /// </summary>
    [ObservableProperty]
    private bool _sampleControlLegendIsChequered;

    /// <summary>
    /// True when the layout has a sample type in the range between Calibrator and Ipc; set in
    /// PopulatePlate.
    /// </summary>
    [ObservableProperty]
    private bool _calibratorLegendIsSectored;

    /// <summary>
    /// Legend labels, taken from the display names of the sample types.
    /// </summary>
    public static string Sample => SampleType.Sample.GetDisplayName();
    public static string Ipc => SampleType.Ipc.GetDisplayName();
    public static string NegCtrl => SampleType.NegCtrl.GetDisplayName();
    public static string SampleControl => SampleType.Control.GetDisplayName();
    public static string Calibrator => SampleType.Calibrator.GetDisplayName();

    public PlateLayoutViewModel(ProjectManager projectManager, IExportService exportService)
    {
        _projectManager = projectManager;
        _exportService = exportService;
    }

    /// <summary>
    /// Exports whichever template is selected at the moment of the call.
    /// </summary>
    public Task ExportSampleManifestTemplate(string path) =>
        _exportService.ExportManifestTemplateAsync(SelectedManifestTemplate, path);

    /// <summary>
    /// Exposed as the generated ToggleHelpTextCommand.
    /// </summary>
    [RelayCommand]
    private void ToggleHelpText() => ShowHelpText = !ShowHelpText;

    public void DeletePlateLayout()
    {
        // With no layout selected, there is nothing to delete.
        if (SelectedPlateLayout is not { } plateId) return;
        // A layout that any plate of the project still uses is kept, and the user gets an error
        // toast instead.
        if (_projectManager.CurrentProject.GetPlates().Any(p => p.PlateId == plateId))
        {
            Messenger.Send(new ToastMessage($"The sample manifest {plateId} is used by a plate and can not be deleted.", AlertType.Error));
            return;
        }

        _projectManager.CurrentProject.DeletePlateLayout(plateId);
        // Other views hear of the change, with this instance as sender, before this view reloads
        // its own lists.
        _projectManager.OnProjectAndSelectionChanged(EventType.PlateLayoutAddedOrDeleted, InstanceId);
        Refresh();
    }

    /// <summary>
    /// Each newly selected layout rebuilds the plate grid and the legend.
    /// </summary>
    partial void OnSelectedPlateLayoutChanged(PlateId? value) => PopulatePlate();

    internal override Task Refresh()
    {
        var project = _projectManager.CurrentProject;
        // With no open project, nothing is rebuilt and the lists keep their last contents.
        if (project is null) return Task.CompletedTask;

        // Offers only templates whose enum name starts with the product's prefix; for Target96,
        // the members whose names start with "Target96".
        SampleManifestTemplates = new ObservableCollection<SampleManifestTemplate>(Enum.GetValues<SampleManifestTemplate>()
            .Where(t => t.ToString().StartsWith(TemplatePrefix(project.ProductType))));
        SelectedManifestTemplate = SampleManifestTemplates.FirstOrDefault();

        var selected = SelectedPlateLayout;
        // Layouts are ordered by their PlateId Value, ascending.
        SortedPlateLayouts = new ObservableCollection<PlateId>(project.GetAllPlateLayouts().Select(l => l.PlateId).OrderBy(p => p.Value));
        // Keeps the previous layout if it is still in the list, and otherwise falls back to the
        // first layout of the list.
        SelectedPlateLayout = SortedPlateLayouts.Contains(selected ?? default) ? selected : SortedPlateLayouts.FirstOrDefault();
        // Called directly because assigning SelectedPlateLayout its current value raises no
        // change, so the plate would otherwise not be rebuilt after the project changed.
        PopulatePlate();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The templates of a product are the SampleManifestTemplate members named after it.
    /// </summary>
    private static string TemplatePrefix(ProductType productType) => productType switch
    {
        ProductType.Target96 => "Target96",
        ProductType.Target48 => "Target48",
        ProductType.Flex => "Flex48",
        ProductType.Focus => "FocusPlate",
        _ => productType.ToString()
    };

    private void PopulatePlate()
    {
        // Looks up the selected layout in the open project; no selection or no project gives no
        // layout.
        var layout = SelectedPlateLayout is { } plateId
            ? _projectManager.CurrentProject?.GetAllPlateLayouts().FirstOrDefault(l => l.PlateId == plateId)
            : null;
        // Without a layout, a placeholder plate asks the user to select a manifest.
        PlateViewModel = layout is null
            ? new PlateViewModel([new EmptyPlateModel("No sample manifest selected", ["Select a sample manifest in order to view this content"])], PlateType.NON_CC)
            : new PlateViewModel(layout.GetPlateCellModels().ToList(), PlateType.NON_CC);

        // Without a layout the list is empty, so every legend flag below becomes false.
        var sampleTypes = layout?.Wells.Select(w => w.SampleType).Distinct().ToList() ?? [];
        HasSample = sampleTypes.Contains(SampleType.Sample);
        HasIpc = sampleTypes.Contains(SampleType.Ipc);
        HasNegCtrl = sampleTypes.Contains(SampleType.NegCtrl);
        // Relies on SampleType's declared order: any type strictly between Control and Calibrator
        // makes the control legend chequered.
        SampleControlLegendIsChequered = sampleTypes.Any(t => t > SampleType.Control && t < SampleType.Calibrator);
        // Likewise, any type strictly between Calibrator and Ipc makes the calibrator legend
        // sectored.
        CalibratorLegendIsSectored = sampleTypes.Any(t => t > SampleType.Calibrator && t < SampleType.Ipc);
        // The control and calibrator legends also show for types in their chequered or sectored
        // ranges, not only for the plain type.
        HasSampleControl = sampleTypes.Contains(SampleType.Control) || SampleControlLegendIsChequered;
        HasCalibrator = sampleTypes.Contains(SampleType.Calibrator) || CalibratorLegendIsSectored;
    }

    public void Receive(ProjectEventMessage message)
    {
        // A hidden page defers its refresh by marking itself dirty, since an IApplicationView
        // refreshes when it gets the focus.
        if (HasFocus)
            Refresh();
        else
            IsDirty = true;
    }
}
