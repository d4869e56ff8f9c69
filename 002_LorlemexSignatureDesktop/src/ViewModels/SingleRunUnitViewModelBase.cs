/*
 * Reacts to context changes and to run-unit level project events by calling Refresh when the view
 * has focus, or by setting IsDirty otherwise.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Messages;
using System;

namespace Lorlemex.Signature.Desktop.ViewModels;

public class SingleRunUnitViewModelBase :
    ViewModelBase,
    IRecipient<ContextChangedMessage>,
    IRecipient<ProjectEventMessage>
{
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

    public async void Receive(ProjectEventMessage message)
    {
        switch (message.Type)
        {
            // Project-wide modifications and added run units leave this view untouched.
            case EventType.ProjectModified:
                break;
            case EventType.RunUnitAdded:
                break;
            case EventType.RunUnitDeleted:
            case EventType.RunUnitModified:
            case EventType.NormalizationChanged:
            case EventType.PanelVersionModified:
                // There is no SenderGuid check here, so changes sent by this instance also refresh
                // the view or mark it dirty.
                if (HasFocus)
                {
                    Refresh();
                }
                else
                {
                    IsDirty = true;
                }
                break;
            case EventType.PlateLayoutAddedOrDeleted:
                return;
            default:
                // Any EventType value not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
