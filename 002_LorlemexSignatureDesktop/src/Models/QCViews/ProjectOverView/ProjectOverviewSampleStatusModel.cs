/*
 * Holds two toggles, ShowFailed and ShowWarned, each exposed as a generated property that raises
 * change notification.
 */
namespace Lorlemex.Signature.Desktop.Models.QCViews.ProjectOverView;

using CommunityToolkit.Mvvm.ComponentModel;

public partial class ProjectOverviewSampleStatusModel : ObservableValidator
{
    [ObservableProperty]
    private bool _showFailed;

    [ObservableProperty]
    private bool _showWarned;
}
