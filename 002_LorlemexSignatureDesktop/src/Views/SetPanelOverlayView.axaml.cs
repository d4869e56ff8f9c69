using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Serilog;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.Common.Event;
using Avalonia.Layout;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Core;
using System.Web;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Configuration;
using ScottPlot.Plottables;

namespace Lorlemex.Signature.Desktop.Views
{
    /// <summary>
    ///  SetPanelOverlayView is a custom material for showing details about Set Panels
    /// </summary>
    public partial class SetPanelOverlayView : ViewBase
    {
        #region Constructors
        /// <summary>
        /// ctor
        /// </summary>
        public SetPanelOverlayView()
        {
            // InitializeComponent loads the markup, whose bindings (icon visibility,
            // SetPanelViewModel, the Done command) resolve against whatever DataContext the host
            // assigns; none is set here.
            this.InitializeComponent();
        }
        #endregion
    }
}
