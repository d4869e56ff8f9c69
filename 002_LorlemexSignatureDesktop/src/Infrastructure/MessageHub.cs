/*
 * Turns selection changes, project changes and page requests into messages on the default
 * weak-reference messenger. Any registered recipient receives them without the hub keeping strong
 * references to it.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Messages;
using System;
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.Infrastructure;

public class MessageHub : IMessageHub
{
    public void NotifySelectionChanged(Guid senderGuid)
    {
        WeakReferenceMessenger.Default.Send(new ContextChangedMessage(senderGuid));
    }

    /// <summary>
    /// The run-unit list is optional. A null list is passed on unchanged, and the message replaces
    /// it with an empty list.
    /// </summary>
    public void NotifyProjectModified(EventType eventType, Guid senderGuid, List<RunUnitId> runUnitIds = null)
    {
        WeakReferenceMessenger.Default.Send(new ProjectEventMessage(eventType, senderGuid, runUnitIds));
    }

    public void ChangePage(QcViews selectedPage)
    {
        WeakReferenceMessenger.Default.Send(new ChangeViewMessage(selectedPage));
    }
}
