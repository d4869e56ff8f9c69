using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Core.Storage;
using Lorlemex.Signature.Storage;

namespace Lorlemex.Signature.Core;

/// <summary>
/// Creates new projects, and loads or migrates stored ones through the project file saver.
/// </summary>
public static class ProjectFactory
{
    public static IProject CreateProject(string projectPath, IPanelService panelService, ProductType productType, ProjectName name)
    {
        return new Project(projectPath, panelService, productType, name, new History(), false);
    }

    /// <summary>
    /// Reads the project file and every plate file it lists, checking their checksums.
    /// </summary>
    public static IProject LoadProject(string projectPath, IPanelService panelService)
    {
        var saver = new ProjectFileSaver(panelService);
        var projectDto = saver.LoadProject(projectPath);
        var plates = projectDto.PlateChecksums
            .Select(entry => saver.LoadPlate(projectPath, entry.Key, entry.Value))
            .ToList();
        return projectDto.Into(projectPath, panelService, plates);
    }

    /// <summary>
    /// Writes a legacy .oaf or .npx project as a project in projectPath and loads it from there.
    /// </summary>
    public static IProject MigrateProject(string oldProjectPath, string projectPath, IPanelService panelService)
    {
        new ProjectFileSaver(panelService).MigrateProject(oldProjectPath, projectPath);
        return LoadProject(projectPath, panelService);
    }
}
