/*
 * Builds, in code, the Avalonia templates for the workspace grid: item panels, plain name cells,
 * assay column headers, plate headers, sample row headers and data rows. The header buttons bind
 * their command to the nearest ancestor UserControl's DataContext and pass their own item as the
 * parameter, so clicks reach the view model from inside item templates. Each data row lays out its
 * DataCells in a horizontal panel whose fixed horizontal extent comes from the view model's
 * MaxRowWidth.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Xaml.Interactivity;
using Lorlemex.Signature.Desktop.Behavior;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Models.Workspace;

namespace Lorlemex.Signature.Desktop.Views;

/// <summary>
/// Interaction logic for WorkspaceView.axaml
/// </summary>
public partial class WorkspaceView : ViewBase
{
    /// <summary>
    /// Inside an item template the DataContext is the item, so this binding climbs to the nearest
    /// ancestor UserControl; callers prefix paths with "DataContext." to reach its view model, for
    /// example "DataContext.SelectAssayCommand".
    /// </summary>
    private static Binding UserControlBinding(string path) =>
        new(path)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
        };

    /// <summary>
    /// Both template arguments are ignored; the TextBlock's Name binding is resolved later against
    /// whichever item the template is applied to.
    /// </summary>
    private static IDataTemplate CreateNameTemplate() =>
        new FuncDataTemplate<object>((_, _) =>
        {
            var textBlock = new TextBlock();
            textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));
            return textBlock;
        });

    /// <summary>
    /// The factory runs once per items control, so each control gets its own panel instance rather
    /// than a shared one.
    /// </summary>
    private static ITemplate<Panel?> CreateHorizontalItemsPanel() =>
        new FuncTemplate<Panel?>(() => new VirtualizingStackPanel { Orientation = Orientation.Horizontal });

    private static ITemplate<Panel?> CreateVerticalItemsPanel() =>
        new FuncTemplate<Panel?>(() => new VirtualizingStackPanel { Orientation = Orientation.Vertical });

    private static IDataTemplate CreateAssayHeaderTemplate() =>
        new FuncDataTemplate<object>((_, _) =>
        {
            var button = new Button();
            button.Classes.Add("cell");
            button.Classes.Add("column-header");
            button.Classes.Add("assay");
            button.Bind(Button.CommandProperty, UserControlBinding("DataContext.SelectAssayCommand"));
            // A Binding with no path binds to the DataContext itself, so the command receives this
            // header's item.
            button.Bind(Button.CommandParameterProperty, new Binding());
            // The enabled state comes from the item's own IsEnabled property.
            button.Bind(InputElement.IsEnabledProperty, new Binding("IsEnabled"));
            Interaction.GetBehaviors(button).Add(new CtrlClickBehavior());

            var textBlock = new TextBlock();
            button.Content = textBlock;
            textBlock.Bind(TextBlock.TextProperty, new Binding("Assay.DisplayName"));
            return button;
        });

    private static IDataTemplate CreatePlateHeaderTemplate() =>
        new FuncDataTemplate<object>((_, _) =>
        {
            var textBlock = new TextBlock();
            textBlock.Classes.Add("plate-header");
            textBlock.Bind(TextBlock.TextProperty, new Binding("PlateName"));
            return textBlock;
        });

    private static IDataTemplate CreateSampleHeaderTemplate() =>
        new FuncDataTemplate<object>((_, _) =>
        {
            var button = new Button();
            button.Classes.Add("cell");
            button.Classes.Add("row-header");
            button.Classes.Add("sample");
            button.Bind(Button.CommandProperty, UserControlBinding("DataContext.SelectSampleCommand"));
            button.Bind(Button.CommandParameterProperty, new Binding());
            // The "!" prefix negates the bound value, so the button is disabled whenever the
            // sample's IsAutoFailed is true.
            button.Bind(InputElement.IsEnabledProperty, new Binding("!IsAutoFailed"));
            Interaction.GetBehaviors(button).Add(new CtrlClickBehavior());

            // One fixed column 130 wide and two auto-height rows put the sample name above the
            // index type.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("130"),
                RowDefinitions = new RowDefinitions("Auto,Auto")
            };
            button.Content = grid;

            var sampleName = new TextBlock();
            grid.Children.Add(sampleName);
            Grid.SetRow(sampleName, 0);
            sampleName.Classes.Add("small");
            sampleName.Classes.Add("medium-weight");
            sampleName.Bind(TextBlock.TextProperty, new Binding("SampleName"));

            var indexType = new TextBlock();
            grid.Children.Add(indexType);
            Grid.SetRow(indexType, 1);
            indexType.Classes.Add("size-11");
            indexType.Bind(TextBlock.TextProperty, new Binding("IndexType"));

            return button;
        });

    private static IDataTemplate CreateDataRowTemplate() =>
        new FuncDataTemplate<object>((_, _) =>
        {
            var itemsControl = new ItemsControl();
            itemsControl.Bind(ItemsControl.ItemsSourceProperty, new Binding("DataCells"));
            itemsControl.ItemsPanel = new FuncTemplate<Panel?>(() =>
            {
                var panel = new FixedExtentVirtualizingStackPanel();
                // Every row's panel binds to the same MaxRowWidth on the view model, so all rows
                // take their horizontal extent from one shared value.
                panel.Bind(FixedExtentVirtualizingStackPanel.FixedHorizontalExtentProperty, UserControlBinding("DataContext.MaxRowWidth"));
                panel.Orientation = Orientation.Horizontal;
                return panel;
            });
            // The template is typed to DataCell, and each cell item gets a new view from
            // CreateDataCellView.
            itemsControl.ItemTemplate = new FuncDataTemplate<DataCell>((_, _) => CreateDataCellView());
            return itemsControl;
        });
}
