/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class PlateDetailsView : UserControl
    {
        public PlateDetailsView()
        {
            InitializeComponent();
        }
    }
}
