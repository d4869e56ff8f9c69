/*
 * Code-behind for a title bar user control with a title, a command and a toggle for a help icon,
 * all as styled properties so they can be bound or styled from markup. Pressing Enter in the key
 * handler runs the bound command if it can execute. The key press is then marked handled, which
 * stops it bubbling further. Other keys are ignored and pass through unhandled.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using System.Windows.Input;

namespace Lorlemex.Signature.Desktop.Components;

public partial class QcViewTitle : UserControl
{
    /// <summary>
    /// The title defaults to "QC View" when no value is set.
    /// </summary>
    public static readonly StyledProperty<string> TitleProperty = AvaloniaProperty.Register<QcViewTitle, string>("Title", "QC View");
    public static readonly StyledProperty<ICommand> CommandProperty = AvaloniaProperty.Register<QcViewTitle, ICommand>(nameof(Command));
    /// <summary>
    /// The help icon is shown by default and must be set to false to hide it.
    /// </summary>
    public static readonly StyledProperty<bool> ShowHelpTextIconProperty = AvaloniaProperty.Register<QcViewTitle, bool>(nameof(ShowHelpTextIcon), true);
    
    public string Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    
    public QcViewTitle()
    {
        InitializeComponent();
    }
    
    public ICommand Command
    {
        get => GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    
    private void NeutralIcon_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }
        
        var command = Command;
        // A null command or CanExecute returning false skips execution without an error. The
        // command always receives a null parameter.
        if (command?.CanExecute(null) == true)
        {
            command.Execute(null);
        }
        
        // The Enter key press is marked handled even when the command did not run.
        e.Handled = true;
    }
    
    public bool ShowHelpTextIcon
    {
        get => GetValue(ShowHelpTextIconProperty);
        set => SetValue(ShowHelpTextIconProperty, value);
    }
}
