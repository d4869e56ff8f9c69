/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
namespace Lorlemex.Signature.Desktop.Views
{
    public partial class OverviewView : Avalonia.Controls.UserControl
    {
        public OverviewView()
        {
            InitializeComponent();
        }
    }
}
