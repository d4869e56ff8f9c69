/*
 * Builds a borderless, non-resizable window whose whole content is a Dialog control, filling up to
 * four button slots from the given options. Each option's Style picks its slot, and that slot's
 * command closes the window with the option's Result, which becomes the value returned to whoever
 * awaited the dialog.
 */
using Avalonia;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.Components
{
    public class DialogWindow : Window
    {
        public DialogWindow(string title, string message, IEnumerable<ConfirmationOption> options)
        {
            var dialog = new Dialog()
            {
                Header = title,
                Body = message
            };

            // Options are applied in order, so if two share a style the later one overwrites the
            // earlier slot's text and command.
            foreach (var option in options)
            {
                // The button caption comes from the option's Result rather than from a separate
                // text field.
                var label = ConfirmationOption.GetDescription(option.Result);

                switch (option.Style)
                {
                    case ButtonStyle.Primary:
                        dialog.PrimaryButtonText = label;
                        dialog.HasPrimaryButton = true;
                        // Each foreach iteration has its own option variable, so each lambda
                        // closes the window with its own button's result.
                        dialog.PrimaryCommand = new RelayCommand(() => this.Close(option.Result));
                        break;
                    case ButtonStyle.Secondary:
                        dialog.SecondaryButtonText = label;
                        dialog.HasSecondaryButton = true;
                        dialog.SecondaryCommand = new RelayCommand(() => this.Close(option.Result));
                        break;
                    case ButtonStyle.Tertiary:
                        dialog.TertiaryButtonText = label;
                        dialog.HasTertiaryButton = true;
                        dialog.TertiaryCommand = new RelayCommand(() => this.Close(option.Result));
                        break;
                    case ButtonStyle.Urgent:
                        dialog.UrgentButtonText = label;
                        dialog.HasUrgentButton = true;
                        dialog.UrgentCommand = new RelayCommand(() => this.Close(option.Result));
                        break;
                    default:
                        // An unmatched style throws from the constructor, so no window is produced
                        // at all.
                        throw new ArgumentException($"Unknown button style: {option.Style}");
                }
            }

            Content = dialog;

            // The window is centred over its owner, sized to the dialog and shown without system
            // chrome or a taskbar entry.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            CanResize = false;
            SystemDecorations = SystemDecorations.None;
            ShowInTaskbar = false;
            Background = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#00FFFFFF")); // transparent color with full opacity
        }
    }
}
