/*
 * Connects an onboarding step's file-import UI to its view model. Run-data files and sample
 * manifests, whether dropped or picked, are turned into local paths and passed to the matching
 * view-model import method. A picked directory receives an exported manifest template. Each
 * handler fetches the view model at call time, and every data-context change tells the new view
 * model to populate the view.
 */
namespace Lorlemex.Signature.Desktop.Views;


using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Theme.Extensions;


using System;
using System.Linq;
using System.Threading.Tasks;
using Extensions;
using Lorlemex.Verity.Controls;

#pragma warning disable CA1416

public partial class OnBoardingImportFiles_Step3View : ViewBase
{

    public OnBoardingImportFiles_Step3View()
    {
        InitializeComponent(true);
        // Using Direct plus Bubble routing means a drop is handled whether it lands on the panel
        // itself or bubbles up from one of its child controls.
        ManifestDropPanel.AddHandler(DragDrop.DropEvent, AddManifest, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        RunDataDropPanel.AddHandler(DragDrop.DropEvent, AddRunData, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        DataContextChanged += DataContextIsChanged;
    }
    
    private async void AddRunData(object? sender, DragEventArgs e)
    {
        var items = e.Data.GetFiles()?.ToArray();
        // If a drop carries no files, the result is null or empty and the drop is ignored, so the
        // view model never receives an empty path list.
        if (items == null || items.Length == 0) return;

        await GetDataContext<OnBoardingImportFiles_Step3ViewModel>().ImportPreviewRunsAsync(items.Select(item => item.Path.LocalPath)!);
    }
    
    /// <summary>
    /// The null-conditional call skips a null DataContext.
    /// </summary>
    private void DataContextIsChanged(object? sender, EventArgs eventArgs)
    {
        ((OnBoardingImportFiles_Step3ViewModel?)DataContext)?.PopulateView();
    }
    
    private async void AddManifest(object? sender, DragEventArgs e)
    {
        var items = e.Data.GetFiles()?.ToArray();

        if (items == null || !items.Any()) return;
        
        await GetDataContext<OnBoardingImportFiles_Step3ViewModel>().ImportSampleManifestAsync(items.Select(x => x.Path.LocalPath)!);
    }

    public async Task OpenRunDataFilePicker()
    {
        var storageItems = await
            TopLevel.GetTopLevel(this)!
                .SelectRunDataFilesAsync(true);

        // An empty selection returns without calling the view model.
        if (!storageItems.Any()) return;

        await GetDataContext<OnBoardingImportFiles_Step3ViewModel>().ImportPreviewRunsAsync(storageItems.Select(f => f.Path.LocalPath)!);
    }
    
    public async Task OpenManifestDirectoryPicker()
    {
        var storageItems = 
            await TopLevel.GetTopLevel(this)!
                .SelectManifestFileAsync();

        if (!storageItems.Any()) return;
        
        await GetDataContext<OnBoardingImportFiles_Step3ViewModel>().ImportSampleManifestAsync(storageItems.Select(x=>x.Path.LocalPath)!);
    }
    
    public async Task ExportManifestTemplateClick()
    {
        var vm = GetDataContext<OnBoardingImportFiles_Step3ViewModel>();
        
        var directory = 
            await TopLevel.GetTopLevel(this)!
                .SelectManifestTemplateDirectory();

        // Only the first selected directory is used, and an empty result returns before
        // directory[0] is read.
        if (!directory.Any()) return;

        await vm.ExportSampleManifestTemplateAsync(directory[0].Path.LocalPath);
    }
}
