/*
 * Avalonia user control that exposes a bindable Description string, which falls back to a fixed
 * placeholder message whenever nothing sets it.
 */
using Avalonia;
using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Components;

public partial class NoData : UserControl
{
	public static readonly StyledProperty<string?> DescriptionProperty =
		AvaloniaProperty.Register<NoData, string?>(nameof(Description),
			"Selected context does not contain any valid data");

	public NoData()
	{
		InitializeComponent();
	}

	public string? Description
	{
		// Reads and writes through the styled property, so styles and bindings take effect.
		get => GetValue(DescriptionProperty);
		set => SetValue(DescriptionProperty, value);
	}
}
