/*
 * Describes a project change: its event type, the sender id, the affected run-unit ids and a
 * settable force-update flag.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using System;
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.Messages;

public sealed class ProjectEventMessage
{
    /// <summary>
    /// Starts empty, and the full constructor replaces a null list with a new empty one, so
    /// RunUnitIds is never null after construction.
    /// </summary>
    public List<RunUnitId> RunUnitIds { get; } = new();
    public bool ForceUpdate { get; set; }

    /// <summary>
    /// This constructor leaves SenderGuid as the empty Guid.
    /// </summary>
    public ProjectEventMessage(EventType eventType) => Type = eventType;

    public ProjectEventMessage(EventType eventType, Guid senderGuid, List<RunUnitId> runUnitIds = null)
    {
        Type = eventType;
        SenderGuid = senderGuid;
        RunUnitIds = runUnitIds ?? new List<RunUnitId>();
    }

    public EventType Type { get; }
    public Guid SenderGuid { get; }
}
