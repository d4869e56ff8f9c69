/*
 * Code-behind for a view whose export action opens a file picker through the window's top level
 * and passes the picked local path to the view model to write a sample manifest template.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views;

public partial class PlateLayoutView : ViewBase
{
    public PlateLayoutView()
    {
        InitializeComponent();
    }

    public async Task ExportManifestTemplateClick()
    {
        var viewModel = GetDataContext<PlateLayoutViewModel>();
        var topLevel = TopLevel.GetTopLevel(this);
        var dialog = await topLevel.SelectManifestTemplateFile(viewModel.SelectedManifestTemplate.ToString());
        // A null result ends the export without writing anything.
        if (dialog is null)
            return;
        // The picked item's URI is turned into a file-system path for the view model.
        var path = dialog.Path.LocalPath;
        await viewModel.ExportSampleManifestTemplate(path);
        
    }

}
