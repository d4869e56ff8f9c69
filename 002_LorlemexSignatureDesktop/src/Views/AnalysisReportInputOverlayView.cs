/*
 * Exports an analysis report from an overlay by reading the project name from the bound view
 * model, passing it to a report file picker, and handing the chosen file back to the view model to
 * save and export.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.Data;
using Avalonia.Input;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;

namespace Lorlemex.Signature.Desktop.Views;

public partial class AnalysisReportInputOverlayView : ViewBase
{
	public AnalysisReportInputOverlayView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Click handler, so it is async void; the view model is read once and reused after the picker
	/// returns.
	/// </summary>
	private async void ExportAnalysisReportPickerClicked(object sender, RoutedEventArgs e)
	{
		var viewModel = this.GetDataContext<ViewModels.AnalysisReportInputOverlayViewModel>();

		var projectName = viewModel.ProjectName;

		var file = await TopLevel.GetTopLevel(this).SelectReportFileAsync(FileType.AnalysisReport, projectName);

		// The user canceled the file picker.
		if (file == null) return;

		// Saving and exporting happen in the view model.
		await viewModel.SaveAndExportAnalysisReportAsync(file);
	}
}
