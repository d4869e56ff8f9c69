/*
 * Drives the third onboarding import step, where the user imports sample manifest files and run
 * data preview files into the current project, removes them again, and downloads blank manifest
 * templates for the project's product type. PopulateView must run first: it reads CurrentProject
 * to set the product flags and the template list, copies the project's plate layouts and preview
 * runs into observable collections, and recomputes FormIsValid. Imports and removals change the
 * project through the services or ProjectManager, then refresh or edit the matching collection.
 * Long imports set and unset the shared busy service around the work, and outcomes are reported as
 * toast messages through the messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Verity.Controls;
using Run = Lorlemex.Signature.Import.Dto.Run;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class OnBoardingImportFiles_Step3ViewModel : ViewModelBase, ILauncherView
    {
        private readonly IProjectService _projectService;
        private readonly ProjectManager _projectManager;
        private readonly IConfirmationService _confirmationService;

        /// <summary>
        /// Step host; Next and Previous hand navigation to it.
        /// </summary>
        private readonly INavigableView _parent;
        private readonly IsBusyService _isBusyService;
        private readonly IExportService _exportService;

        [ObservableProperty] private bool _plateLayoutsEmpty = true;
        [ObservableProperty] private bool _isFlex;
        [ObservableProperty] private bool _isFocus;
        [ObservableProperty] private bool _isTarget48;
        [ObservableProperty] private bool _isTarget96;
        [ObservableProperty] private bool _buttonEnabled;
        [ObservableProperty] private bool _overlayShown;
        [ObservableProperty] private bool _hasTwoRunUnits;
        /// <summary>
        /// True only when at least one preview run and at least one manifest are loaded; recomputed
        /// by IsFormValid after every change to either collection.
        /// </summary>
        [ObservableProperty] private bool _formIsValid;
        /// <summary>
        /// Manifests and PreviewRuns mirror the project; they are cleared and refilled rather than
        /// replaced, so bindings keep the same collection instance.
        /// </summary>
        [ObservableProperty] private ObservableCollection<PlateLayout> _manifests = [];
        [ObservableProperty] private ObservableCollection<Run> _previewRuns = [];
        [ObservableProperty] private bool _showStaticRunDataText = true;
        [ObservableProperty] private bool _showStaticPlateManifestText = true;
        [ObservableProperty] private bool _showDownloadManifestPanel = true;
        [ObservableProperty] private string _runFileName1 = "";
        [ObservableProperty] private string _runFileName2 = "";

        /// <summary>
        /// Filled by UpdateTemplate and read by ExportSampleManifestTemplateAsync to decide which
        /// template files to write.
        /// </summary>
        private readonly List<SampleManifestTemplate> _sampleManifestTemplatesBasedOnProject = [];

        public OnBoardingImportFiles_Step3ViewModel(INavigableView parent,
            IProjectService projectService,
            ProjectManager projectManager,
            IConfirmationService confirmationService,
            IsBusyService isBusyService,
            IExportService exportService)
        {
            _parent = parent;
            _projectService = projectService;
            _projectManager = projectManager;
            _confirmationService = confirmationService;
            _isBusyService = isBusyService;
            _exportService = exportService;
        }

        /// <summary>
        /// UpdateTemplate runs first, and IsFormValid runs last because it reads both refreshed
        /// collections.
        /// </summary>
        public void PopulateView()
        {
            UpdateTemplate();
            UpdateManifests();
            UpdatePreviewRuns();
            IsFormValid();
        }

        private void IsFormValid()
        {
            // For example, two preview runs and no manifests give false.
            FormIsValid = PreviewRuns.Count > 0 && Manifests.Count > 0;
        }

        private void UpdateManifests()
        {
            Manifests.Clear();
            // The null-forgiving operator means a null CurrentProject throws
            // NullReferenceException here.
            foreach (var plateLayout in _projectManager.CurrentProject!.GetAllPlateLayouts())
            {
                Manifests.Add(plateLayout);
            }

            ShowStaticPlateManifestText = Manifests.Count < 1;
            // This reopens the download panel whenever no manifests remain, even if the user
            // closed it earlier.
            ShowDownloadManifestPanel = Manifests.Count < 1;
        }

        private void UpdatePreviewRuns()
        {
            PreviewRuns.Clear();
            foreach (var previewRun in _projectManager.CurrentProject!.PreviewRuns)
            {
                PreviewRuns.Add(previewRun);
            }

            ShowStaticRunDataText = PreviewRuns.Count < 1;
        }

        public bool IsBusy() => _isBusyService.IsBusy;

        [RelayCommand]
        public void Previous()
        {
            // Both navigation commands re-sync the collections from the project before handing
            // control to the parent.
            UpdateManifests();
            UpdatePreviewRuns();

            _parent.NavigatePrevious();
        }

        [RelayCommand]
        public void Next()
        {
            UpdateManifests();
            UpdatePreviewRuns();
            _parent.NavigateNext();
        }

        /// <summary>
        /// A plain method despite its name; no RelayCommand is generated for it.
        /// </summary>
        public void CloseDownloadManifestPanelCommand() => ShowDownloadManifestPanel = false;

        private void UpdateTemplate()
        {
            var productType = _projectManager.CurrentProject!.ProductType;
            // At most one flag is true; for None or FlexFootprint all four stay false.
            IsTarget96 = productType == ProductType.Target96;
            IsTarget48 = productType == ProductType.Target48;
            IsFlex = productType == ProductType.Flex;
            IsFocus = productType == ProductType.Focus;

            // Cleared first so repeated PopulateView calls do not duplicate templates.
            _sampleManifestTemplatesBasedOnProject.Clear();

            switch (productType)
            {
                case ProductType.Target96:
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.Target96);
                    break;
                case ProductType.Flex:
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.Flex48Left);
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.Flex48Right);
                    break;
                case ProductType.Focus:
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.FocusPlate1);
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.FocusPlate2);
                    break;
                case ProductType.Target48:
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.Target48Left);
                    _sampleManifestTemplatesBasedOnProject.Add(SampleManifestTemplate.Target48Right);
                    break;
                // These types leave the list empty, so an export writes no file but still hides
                // the download panel.
                case ProductType.None:
                case ProductType.FlexFootprint:
                    break;
                default:
                    // Any other enum value throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async Task<bool> IsMappingsLostCancellationRequested()
        {
            // Returns true only when the user chose Cancel; any other result lets the removal go
            // ahead.
            return await _confirmationService.RequestConfirmationAsync(BuildDialogHelper.ForOnBoardingMappingsLost()) == ConfirmationResult.Cancel;
        }

        /// <summary>
        /// Checks the project for null before reading its onboarding state.
        /// </summary>
        private bool HasOnBoardingState() => _projectManager.CurrentProject != null && _projectManager.CurrentProject!.OnBoarding.HasState();

        [RelayCommand]
        private async Task RemoveImportedManifest(PlateId plateId)
        {
            // The dialog is shown only when onboarding state exists; otherwise the short-circuit
            // skips it and removal proceeds at once.
            if (HasOnBoardingState() && await IsMappingsLostCancellationRequested())
            {
                return;
            }

            _projectManager.CurrentProject!.DeletePlateLayout(plateId);
            // Matches on PlateId equality; if no item matches, the collection stays unchanged.
            var item = Manifests.FirstOrDefault(d => d.PlateId.Equals(plateId));
            if (item != null)
            {
                Manifests.Remove(item);
            }

            ShowDownloadManifestPanel = Manifests.Count < 1;
            ShowStaticPlateManifestText = Manifests.Count < 1;
            IsFormValid();
        }

        [RelayCommand]
        private async Task RemovePreviewRun(Run run)
        {
            if (HasOnBoardingState() && await IsMappingsLostCancellationRequested())
            {
                return;
            }

            // The same Run instance is removed from the project's list and from the bound
            // collection.
            _projectManager.CurrentProject!.PreviewRuns.Remove(run);
            PreviewRuns.Remove(run);

            ShowStaticRunDataText = PreviewRuns.Count < 1;
            IsFormValid();
        }

        public async Task ImportSampleManifestAsync(IEnumerable<string> paths)
        {
            // Materialized once so the input is not enumerated again; empty input returns before
            // the busy state is set.
            var manifestPaths = paths as string[] ?? paths.ToArray();
            if (!manifestPaths.Any())
            {
                return;
            }

            _isBusyService.SetBusy(true);
            _isBusyService.SetProgressbarText(Resources.ProgressBarImportingSampleManifest);

            try
            {
                var result = await _projectService.ImportSampleManifestsAsync(manifestPaths);
                UpdateManifests();
                Report(result, manifestPaths);
            }
            catch (Exception exception)
            {
                // Failures go to the Handle extension; the finally block still recomputes validity
                // and clears the busy state.
                exception.Handle();
            }
            finally
            {
                IsFormValid();
                _isBusyService.UnsetBusy();
            }
        }

        private void Report(ImportSampleManifestsResult result, IEnumerable<string> manifestPaths)
        {
            // Each warning gets its own toast.
            result.Warnings.ToList().ForEach(w => Messenger.Send(new ToastMessage(w, AlertType.Warning)));

            if (result.Errors.Count > 0)
            {
                // For example, three paths with one error give "1 of 3 sample manifest(s) could
                // not be imported:" followed by the error texts separated by blank lines.
                Messenger.Send(new ToastMessage($"{result.Errors.Count} of {manifestPaths.Count()} sample manifest(s) could not be imported:\n\n {string.Join("\n\n", result.Errors)}", AlertType.Error));
            }
            else
            {
                Messenger.Send(new ToastMessage($"{manifestPaths.Count()} sample manifest(s) imported.", AlertType.Success));
            }

            // Raised only when at least one file had no error; three paths with three errors send
            // no notification.
            if (manifestPaths.Count() > result.Errors.Count)
            {
                _projectManager.OnProjectAndSelectionChanged(EventType.PlateLayoutAddedOrDeleted, InstanceId);
            }
        }

        /// <summary>
        /// Unlike the manifest import, there is no empty-input check, and the busy state is set
        /// inside the try.
        /// </summary>
        public async Task ImportPreviewRunsAsync(IEnumerable<string> paths)
        {
            try
            {
                _isBusyService.SetBusy(true);
                _isBusyService.SetProgressbarText(Resources.ProgressBarLoadingRunDataFiles);
                await _projectService.ImportPreviewRunsAsync(paths);
                UpdatePreviewRuns();
            }
            catch (Exception exception)
            {
                exception.Handle();
            }
            finally
            {
                IsFormValid();
                _isBusyService.UnsetBusy();
            }
        }

        public async Task ExportSampleManifestTemplateAsync(string file)
        {
            foreach (var template in _sampleManifestTemplatesBasedOnProject)
            {
                try
                {
                    // The argument is treated as a folder. For example, folder "C:\out" and a
                    // template whose string form is "Flex" give "C:\out\Flex.xlsx".
                    var destination = Path.Join(file, $"{template}.xlsx");
                    // An existing file ends the whole method through return, so later templates
                    // are skipped and the panel stays open; for Flex, an existing left template
                    // means the right one is never written.
                    if (Path.Exists(destination))
                    {
                        Messenger.Send(new ToastMessage($"The file already exist, {destination}.", AlertType.Warning));
                        return;
                    }

                    await _exportService.ExportManifestTemplateAsync(template, destination);
                    Messenger.Send(new ToastMessage($"Sample manifest template was exported: {destination}", AlertType.Success));
                }
                catch (Exception exception)
                {
                    // A failure for one template is handled and the loop goes on with the next.
                    exception.Handle();
                }
            }

            // Reached only when no destination already existed, including when some exports threw.
            ShowDownloadManifestPanel = false;
        }
    }
}
