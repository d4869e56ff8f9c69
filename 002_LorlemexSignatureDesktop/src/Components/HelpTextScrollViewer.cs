/*
 * A focusable scroll viewer that scrolls one line per Up or Down key press and otherwise behaves
 * and is themed as a plain ScrollViewer.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;

namespace Lorlemex.Signature.Desktop.Components
{
    public class HelpTextScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Reusing ScrollViewer's style key lets the existing ScrollViewer theme apply to this
        /// subclass.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(ScrollViewer);

        public HelpTextScrollViewer()
        {
            // Without focus the control would never receive key events.
            Focusable = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                LineUp();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                LineDown();
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
    }
}
