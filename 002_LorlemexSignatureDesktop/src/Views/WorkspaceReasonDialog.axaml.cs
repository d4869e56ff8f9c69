/*
 * Dialog that ends by passing a WorkspaceReasonResult to Close: Cancel yields the Cancel action
 * with an empty reason, while Accept yields the action given at construction with the entered
 * text.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Views;

public partial class WorkspaceReasonDialog : Window
{
    private readonly WorkSpaceAction _workSpaceAction;
    public WorkspaceReasonDialog(WorkSpaceAction workSpaceAction)
    {
        _workSpaceAction = workSpaceAction;
        InitializeComponent();
    }

    public void Cancel()
    {
        Close(new WorkspaceReasonResult{WorkSpaceAction = WorkSpaceAction.Cancel, Reason = string.Empty});
    }

    public void Accept()
    {
        // An empty or null reason keeps the dialog open with no result.
        if (string.IsNullOrEmpty(ReasonTextBlock.Text))
        {
            return;
        }

        Close(new WorkspaceReasonResult{WorkSpaceAction = _workSpaceAction, Reason = ReasonTextBlock.Text});
    }
}
