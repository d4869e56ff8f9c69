using Avalonia.Controls;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views
{
    /// <summary>
    ///  OverlayViewSwitcherView switches between the overlay
    /// that is set in {Binding CurrentView} against
    /// the <see cref="OverlayViewSwitcher"/> in the application
    /// </summary>
    public partial class OverlayViewSwitcherView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayViewSwitcherView"/> class.
        /// </summary>
        public OverlayViewSwitcherView()
        {
            // Load the markup before assigning DataContext so the Border and ContentControl
            // bindings exist when the context arrives.
            this.InitializeComponent();
            // The switcher comes from the service container, so every host shown binds to that one
            // shared OverlayViewSwitcher rather than a new instance.
            DataContext = App.GetService<OverlayViewSwitcher>();
        }
        #endregion
    }
}
