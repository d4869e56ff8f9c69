/*
 * One table row: a sample id with change notification and an optional list of per-column sample
 * status models.
 */
namespace Lorlemex.Signature.Desktop.Models.QCViews.ProjectOverView;

using CommunityToolkit.Mvvm.ComponentModel;

public partial class ProjectOverviewTableRowModel : ObservableValidator
{
    public List<ProjectOverviewSampleStatusModel>? ProjectOverviewSampleModels { get; init; }

    [ObservableProperty]
    private string _sampleId = null!;
}
