/*
 * Carries the QC view to switch to when a page change is requested.
 */
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.Messages;

public sealed class ChangeViewMessage
{
    public ChangeViewMessage(QcViews view) => View = view;

    public QcViews View { get; }
}
