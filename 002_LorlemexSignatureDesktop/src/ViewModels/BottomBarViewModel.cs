/*
 * Keeps two status-bar strings, the current project's normalization method name and the
 * application version, up to date. Both are set when the view model is built and set again
 * whenever a project event reports a normalization change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using System;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class BottomBarViewModel : ViewModelBase, IRecipient<ProjectEventMessage>
{
    private readonly ProjectManager _projectManager;

    [ObservableProperty]
    private string _normalizationMethodName;

    [ObservableProperty]
    private string _version;

    /// <summary>
    /// Constructor
    /// </summary>
    public BottomBarViewModel(ProjectManager projectManager)
    {
        _projectManager = projectManager;

        // Refresh reads the current project, so one must already be loaded when this view model is
        // built; the returned task is already complete, so not awaiting it loses nothing.
        Refresh();
    }

    public void Receive(ProjectEventMessage projectEventMessage)
    {
        switch (projectEventMessage.Type)
        {
            case EventType.NormalizationChanged:
                Refresh();
                break;

            case EventType.ProjectModified:
            case EventType.RunUnitAdded:
            case EventType.RunUnitDeleted:
            case EventType.RunUnitModified:
            case EventType.PlateLayoutAddedOrDeleted:
            case EventType.PanelVersionModified:
                // These events leave both strings unchanged, so they are accepted and ignored.
                break;

            default:
                // Any event type not listed above throws, so each new EventType value has to be
                // added to one of the groups.
                throw new ArgumentOutOfRangeException();
        }
    }

    internal override Task Refresh()
    {
        var currentProject = _projectManager.CurrentProject;

        NormalizationMethodName = currentProject.NormalizationMethod.ToPanelSpecificName(currentProject.ProductType);
        // A CurrentVersion of 2.1, for example, is shown as V2.1.
        Version = $"V{App.SettingsManager.CurrentSettings.CurrentVersion}";

        return Task.CompletedTask;
    }
}
