/*
 * Signals a selection change and carries the id of the sender that caused it.
 */
using System;

namespace Lorlemex.Signature.Desktop.Messages;

public class ContextChangedMessage
{
    public ContextChangedMessage(Guid senderId) => SenderId = senderId;

    public Guid SenderId { get; init; }
}
