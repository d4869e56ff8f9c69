/*
 * A TextBlock with a plain CLR Warning flag, so changes raise no property notifications.
 */
using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Components
{
    public class LodEntryTextBlock : TextBlock
    {
        public bool Warning { get; set; } = false;
    }
}
