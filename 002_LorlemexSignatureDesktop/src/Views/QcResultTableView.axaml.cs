/*
 * Code-behind that fits the table's scroll height to the view and, on click, switches the view
 * model between assay and run QC results.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class QcResultTableView : ViewBase
    {
        protected override void OnSizeChanged(SizeChangedEventArgs e)
        {
            base.OnSizeChanged(e);
            // Clamped at zero: a height of 300 gives 225, and a height of 50 gives 0 rather than
            // -25.
            TableScrollViewer.MaxHeight = Math.Max(0, e.NewSize.Height - 75);
        }

        public QcResultTableView()
        {
            InitializeComponent();
        }
        
        private void Click_AssayQc(object? sender, RoutedEventArgs e)
        {
            SwitchQcResults(true);
        }
        
        private void Click_RunQc(object? sender, RoutedEventArgs e)
        {
            SwitchQcResults(false);
        }

        private void SwitchQcResults(bool showAssayQc)
        {
            // Throws if DataContext is not a QcResultTableViewModel.
            var qcResultTableViewModel = (QcResultTableViewModel)DataContext;
            qcResultTableViewModel.QcResultsToDisplay = showAssayQc
                ? qcResultTableViewModel.AssayQcResultInfos
                : qcResultTableViewModel.RunQcResultInfos;
            // Set alongside the collection so the flag matches the displayed results.
            qcResultTableViewModel.ShowAssayQc = showAssayQc;
        }
    }
}
