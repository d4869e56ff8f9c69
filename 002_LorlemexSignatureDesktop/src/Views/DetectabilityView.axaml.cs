/*
 * Avalonia view whose layout comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;


namespace Lorlemex.Signature.Desktop.Views;

public partial class DetectabilityView: ViewBase
{
  public DetectabilityView()
  {
    InitializeComponent();
  }
}
