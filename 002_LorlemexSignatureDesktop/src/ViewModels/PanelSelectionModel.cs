/*
 * Represents one selectable panel version, with a fixed panel id and a version whose reassignment
 * raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class PanelSelectionModel(PanelId panelId, PanelVersion panelVersion) : ObservableObject
{
    [ObservableProperty]
    private PanelVersion _panelVersion = panelVersion;

    public PanelId PanelId { get; } = panelId;
}
