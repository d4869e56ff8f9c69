/*
 * Holds every version of one named panel as a single selectable group, with the version currently
 * chosen for the project. The constructor copies the given list into an observable collection and
 * starts the group visible and enabled. The observable flags for enablement and normalization
 * mismatch are rewritten from outside each time the selection state is recomputed.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class PanelSelectionGroupModel : ObservableObject
{
    public PanelSelectionGroupModel(string name, List<PanelSelectionModel> panels, NormalizationType type)
    {
        PanelName = name;
        NormalizationType = type;
        PanelVersions = new ObservableCollection<PanelSelectionModel>(panels);
        _isVisible = true;
        _isEnabled = true;
    }

    [ObservableProperty]
    private bool _isVisible;

    [ObservableProperty]
    private bool _isEnabled;

    [ObservableProperty]
    private bool _hasNormalizationTypeMismatch;

    [ObservableProperty]
    private PanelSelectionModel? _selectedPanel;

    public string PanelName { get; set; }
    public NormalizationType NormalizationType { get; }

    public ObservableCollection<PanelSelectionModel> PanelVersions { get; set; }
}
