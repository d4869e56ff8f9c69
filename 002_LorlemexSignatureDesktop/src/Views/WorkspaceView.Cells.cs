using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Layout;
using Avalonia.Xaml.Interactivity;
using Lorlemex.Signature.Desktop.Behavior;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Models.Workspace;

namespace Lorlemex.Signature.Desktop.Views;

public partial class WorkspaceView : ViewBase
{
    /// <summary>
    /// Cells are built outside the view's visual scope, so they reach the view model by walking up
    /// to the nearest UserControl rather than using their own DataContext.
    /// </summary>
    private static RelativeSource UserControlAncestor() =>
        new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) };

    private static Button CreateDataCellView()
    {
        var button = new Button();
        button.Classes.Add("cell");
        button.Classes.Add("data");
        button.Classes.Add("data-point");
        button.Bind(Button.CommandProperty, new Binding("DataContext.SelectDataPointCommand")
        {
            RelativeSource = UserControlAncestor()
        });
        // An empty binding passes the cell's own data item, so the command receives the clicked
        // data point.
        button.Bind(Button.CommandParameterProperty, new Binding());
        // Cells flagged IsAutoFailed are disabled, which also blocks both click and Ctrl-click
        // selection.
        button.Bind(InputElement.IsEnabledProperty, new Binding("!IsAutoFailed"));
        Interaction.GetBehaviors(button).Add(new CtrlClickBehavior());

        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("Data"));
        button.Content = text;
        return button;
    }

#if WORKSPACE_VIEW_CELLS_REPEAT // Repeats CreateVerticalItemsPanel of WorkspaceView.Templates; that copy is the one built.
    private static VirtualizingStackPanel CreateVerticalItemsPanel() =>
        new VirtualizingStackPanel { Orientation = Orientation.Vertical };
#endif

    private static TextBlock BuildLodRowHeaderCell()
    {
        var text = new TextBlock();
        text.Classes.Add("row-header");
        text.Bind(TextBlock.TextProperty, new Binding("LodType"));
        return text;
    }

    private static ItemsControl BuildLodDataRow()
    {
        var row = new ItemsControl();
        row.Bind(ItemsControl.ItemsSourceProperty, new Binding("DataCells"));
        row.ItemsPanel = new FuncTemplate<Panel?>(CreateDataRowPanel);
        // Each entry of DataCells must be a LodEntry; other item types get no cell from this
        // template.
        row.ItemTemplate = new FuncDataTemplate<LodEntry>((_, _) => CreateDataCell());
        return row;
    }

    private static FixedExtentVirtualizingStackPanel CreateDataRowPanel()
    {
        var panel = new FixedExtentVirtualizingStackPanel();
        // Every row shares the view model's MaxRowWidth as its horizontal extent, keeping
        // virtualized rows aligned to one width.
        panel.Bind(FixedExtentVirtualizingStackPanel.FixedHorizontalExtentProperty, new Binding("DataContext.MaxRowWidth")
        {
            RelativeSource = UserControlAncestor()
        });
        panel.Orientation = Orientation.Horizontal;
        return panel;
    }

    private static TextBlock CreateDataCell()
    {
        var text = new TextBlock();
        text.Classes.Add("data");
        text.Bind(TextBlock.TextProperty, new Binding("Value"));
        return text;
    }
}
