/*
 * Avalonia view deriving from ViewBase; its constructor only calls InitializeComponent.
 */
using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class ProgressBarView : ViewBase
    {
        
        public ProgressBarView()
        {
            InitializeComponent();
        }
    }
}
