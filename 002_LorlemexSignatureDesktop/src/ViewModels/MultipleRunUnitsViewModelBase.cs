/*
 * Reacts to project and context messages by calling Refresh right away when the view has focus, or
 * by setting IsDirty when it does not. Project changes sent by this same instance are ignored,
 * plate layout events are dropped, and any unlisted event type throws.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Messages;
using System;

namespace Lorlemex.Signature.Desktop.ViewModels;

public class MultipleRunUnitsViewModelBase :
    ViewModelBase,
    IRecipient<ProjectEventMessage>,
    IRecipient<ContextChangedMessage>
{
    public async void Receive(ProjectEventMessage message)
    {
        switch (message.Type)
        {
            case EventType.ProjectModified:
            case EventType.RunUnitAdded:
            case EventType.RunUnitDeleted:
            case EventType.RunUnitModified:
            case EventType.NormalizationChanged:
            case EventType.PanelVersionModified:
                // With focus the view reloads and without it only the dirty flag is set; in both
                // branches a message whose SenderGuid equals this instance's InstanceId is
                // skipped.
                if (HasFocus)
                {
                    if (message.SenderGuid != InstanceId)
                    {
                        Refresh();
                    }
                }
                else if (message.SenderGuid != InstanceId)
                {
                    IsDirty = true;
                }

                break;

            case EventType.PlateLayoutAddedOrDeleted:
                return;
            default:
                // Any EventType value not listed above throws, so a new event type needs a case
                // here.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Context changes are handled for every sender, with no InstanceId check.
    /// </summary>
    public void Receive(ContextChangedMessage message)
    {
        if (HasFocus)
        {
            Refresh();
        }
        else
        {
            IsDirty = true;
        }
    }
}
