/*
 * Window that displays a caller-supplied reason text; its parameterless Close ends the dialog with
 * true as its result.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class StatusDialog : Window
    {
        public StatusDialog(string reasonText)
        {
            InitializeComponent();

            ReasonTextBlock.Text = reasonText;
        }

        public void Close()
        {
            Close(true);
        }
    }
}
