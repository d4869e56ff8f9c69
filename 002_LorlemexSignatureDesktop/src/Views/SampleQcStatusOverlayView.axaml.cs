/*
 * Code-behind for a view based on ViewBase that only loads its markup.
 */
using Lorlemex.Signature.Desktop.Views;

namespace Lorlemex.Signature.Desktop.Views;
 
public partial class SampleQcStatusOverlayView : ViewBase
{
    public SampleQcStatusOverlayView()
    {
        // Builds the controls declared in the matching .axaml file.
        InitializeComponent();
    }
}
