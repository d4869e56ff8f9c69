using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class PlateLayoutViewModel : ViewModelBase, IApplicationView
{
    private readonly ProjectManager _projectManager;
    private readonly IExportService _exportService;

    public PlateLayoutViewModel(ProjectManager projectManager, IExportService exportService)
    {
        _projectManager = projectManager;
        _exportService = exportService;
    }

    public SampleManifestTemplate SelectedManifestTemplate { get; set; }

    public Task ExportSampleManifestTemplate(string path) => _exportService.ExportManifestTemplateAsync(SelectedManifestTemplate, path);
}
