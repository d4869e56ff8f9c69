/*
 * Passes the user's list selections on an annotation screen to an AnnotateViewModel. When the view
 * loads, it requires that view model as its DataContext and calls Init on it. After that, each
 * selection handler takes the first newly added item of the expected type and passes it to the
 * matching view model setter, with separate handlers for run unit 1 and run unit 2.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Common.domain.DataModel;
using Panel = Lorlemex.Signature.Common.domain.DataModel.Panel;

namespace Lorlemex.Signature.Desktop.Views;

public partial class AnnotateView : ViewBase
{
    public AnnotateView()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Throws InvalidOperationException when DataContext is missing or of another type, so the view
    /// model must be bound before the view loads.
    /// </summary>
    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // Initialize the view model after the visual is ready
        var viewModel = (DataContext as AnnotateViewModel) ?? throw new InvalidOperationException();
        viewModel.Init();
    }
    
    private void SelectedPrePlateRunChanged(object? a, SelectionChangedEventArgs e)
    {
        
        // Only the first added item is used. Clearing a selection adds nothing and is ignored, and
        // the IsLoaded check drops events raised before loading.
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is PrePlateRun { } selectedRun && IsLoaded)
        {
            this.GetDataContext<AnnotateViewModel>().SetSelectedPrePlateRun(selectedRun);
        }
    }

    private void RunUnit1PlateId_OnSelectionChanged(object? a, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is string { } plateId && IsLoaded)
        {
            this.GetDataContext<AnnotateViewModel>().SetSelectedPlateIdRunUnit1(plateId);
        }
    }

    private void RunUnit2PlateId_OnSelectionChanged(object? a, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is string { } plateId && IsLoaded)
        {
            this.GetDataContext<AnnotateViewModel>().SetSelectedPlateIdRunUnit2(plateId);
        }
    }
    
    private void RunUnit1Panel_OnSelectionChanged(object? a, SelectionChangedEventArgs e)
    {
        // Panel here is the data-model type aliased above, not the Avalonia layout control.
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is Panel { } panel && IsLoaded)
        {
            this.GetDataContext<AnnotateViewModel>().SetSelectedPanelRunUnit1(panel);
        }
    }

    private void RunUnit2Panel_OnSelectionChanged(object? a, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is Panel { } panel && IsLoaded)
        {
            this.GetDataContext<AnnotateViewModel>().SetSelectedPanelRunUnit2(panel);
        }
    }
}
