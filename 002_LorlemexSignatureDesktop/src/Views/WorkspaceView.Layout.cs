/*
 * Builds the whole workspace view in code, with every visible value bound by path to the view
 * model in the DataContext. The view stacks a title, a help banner, a toolbar and the tables. The
 * toolbar holds the assay status banner, the selection count with its legend, the data unit
 * buttons, the sample type selector and the bulk actions. The tables are an optional no-data
 * notice, a main table and an LOD table. The main table is split into separate scroll viewers for
 * column headers, plate headers, row headers and data cells, and the header viewers and the LOD
 * data viewer copy the data viewer's Offset one way, so scrolling the data pane moves them with
 * it. Named controls go into one NameScope that is attached and completed only after all of them
 * are registered, and the private lookup properties and ElementName bindings resolve through it.
 */
namespace Lorlemex.Signature.Desktop.Views;

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Verity.Controls;
using AppResources = Lorlemex.Signature.Desktop.Assets.Resources;
using WorkspaceModels = Lorlemex.Signature.Desktop.Models.Workspace;

public partial class WorkspaceView : ViewBase
{
    private void BuildLayout()
    {
        // One scope collects every named control built below; it is attached to the view and
        // completed only at the end of this method.
        var nameScope = new NameScope();

        Name = "Root";
        // The view itself is registered under "Root" in the same scope as its children.
        nameScope.Register("Root", this);

        // Rounds to 4 the corners of any Border with class toast-neutral inside a CustomBanner;
        // since it is added to this view's Styles, it reaches only controls within this view.
        Styles.Add(new Style(x => x.OfType<CustomBanner>().Descendant().OfType<Border>().Class("toast-neutral"))
        {
            Setters = { new Setter(Border.CornerRadiusProperty, new CornerRadius(4)) }
        });

        // A DockPanel fills its last child by default, so the undocked contentPanel added after
        // the title and help banner takes all the remaining space.
        var mainPanel = new DockPanel { Margin = new Thickness(0, 0, 76, 24) };
        Content = mainPanel;

        var title = new QcViewTitle { Title = "Workspace" };
        // The title raises ToggleHelpTextCommand, while the banner below shows or hides on
        // ShowHelpText; the two are separate view-model members.
        title.Bind(QcViewTitle.CommandProperty, new Binding("ToggleHelpTextCommand"));
        DockPanel.SetDock(title, Dock.Top);
        mainPanel.Children.Add(title);

        var helpBanner = new CustomBanner { Margin = new Thickness(0, 0, 0, 10), AlertType = AlertType.Info };
        helpBanner.Classes.Add("help-text");
        DockPanel.SetDock(helpBanner, Dock.Top);
        helpBanner.Bind(IsVisibleProperty, new Binding("ShowHelpText"));
        // The help text comes from the "WorkspaceHelpText" resource through LookupResource, which
        // tries the view's resources before the application's.
        helpBanner.Content = new Border
        {
            Child = new HelpTextScrollViewer
            {
                Content = new ContentPresenter { Content = LookupResource("WorkspaceHelpText") }
            }
        };
        mainPanel.Children.Add(helpBanner);

        var contentPanel = new DockPanel();
        mainPanel.Children.Add(contentPanel);

        // Toolbar rows: Auto for the status banner, a fixed 50 px for selection and legend, and *
        // for the data unit, sample type and bulk action panels. Row 2 uses columns 1 to 3, so
        // column 0 is only filled by the spanning rows above it.
        var toolbarGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,50,*")
        };
        DockPanel.SetDock(toolbarGrid, Dock.Top);
        contentPanel.Children.Add(toolbarGrid);

        // Assay status banner
        var statusGrid = new Grid();
        Grid.SetRow(statusGrid, 0);
        Grid.SetColumn(statusGrid, 0);
        Grid.SetColumnSpan(statusGrid, 4);
        toolbarGrid.Children.Add(statusGrid);

        var statusPanel = new StackPanel();
        statusGrid.Children.Add(statusPanel);

        var statusBanner = new CustomBanner { AlertType = AlertType.Info };
        // The banner's Button.CommandProperty is bound to the DismissAssayStatusBanner path.
        statusBanner.Bind(Button.CommandProperty, new Binding("DismissAssayStatusBanner"));
        // BoolConverters.And shows the banner only when all three are true: not dismissed (the "!"
        // negates the path), all plates selected and data present. If any one is false, it is
        // hidden.
        statusBanner.Bind(IsVisibleProperty, new MultiBinding
        {
            Converter = BoolConverters.And,
            Bindings =
            {
                new Binding("!AssayStatusBannerDismissed"),
                new Binding("AllPlatesSelected"),
                new Binding("HasData")
            }
        });
        statusPanel.Children.Add(statusBanner);

        // The text takes the remaining width and the close icon a fixed 50 px column.
        var statusContent = new Grid { ColumnDefinitions = new ColumnDefinitions("*,50") };
        statusBanner.Content = statusContent;

        var statusTextPanel = new StackPanel();
        Grid.SetColumn(statusTextPanel, 0);
        statusContent.Children.Add(statusTextPanel);

        var statusTitle = new TextBlock
        {
            Margin = new Thickness(0, 0, 0, 3),
            Text = AppResources.AssayStatusMissingTitle
        };
        statusTitle.Classes.Add("small");
        statusTitle.Classes.Add("bold");
        // GetResourceObservable keeps the brush following "Blue/600" if that resource changes
        // later, unlike SetResourceValue below, which reads the resource once.
        statusTitle.Bind(TextBlock.ForegroundProperty, statusTitle.GetResourceObservable("Blue/600"));
        statusTextPanel.Children.Add(statusTitle);

        var statusBody = new TextBlock
        {
            Text = AppResources.AssayStatusMissingBody,
            TextWrapping = TextWrapping.Wrap
        };
        statusBody.Classes.Add("xsmall");
        statusBody.Classes.Add("normal");
        statusBody.Bind(TextBlock.ForegroundProperty, statusBody.GetResourceObservable("Blue/600"));
        statusTextPanel.Children.Add(statusBody);

        var closeIcon = new CloseIcon { Cursor = new Cursor(StandardCursorType.Hand) };
        Grid.SetColumn(closeIcon, 1);
        // The icon brush follows the same "Blue/600" resource as the banner text, so they stay
        // matched.
        closeIcon.Bind(IconBase.BrushProperty, closeIcon.GetResourceObservable("Blue/600"));
        statusContent.Children.Add(closeIcon);

        // Selection and legend
        var selectionGrid = new Grid
        {
            Margin = new Thickness(0, 12, 0, 0),
            ColumnDefinitions = new ColumnDefinitions("*,*")
        };
        // Row 1 of the toolbar, split into two equal columns: selection controls on the left,
        // legend on the right.
        Grid.SetRow(selectionGrid, 1);
        Grid.SetColumn(selectionGrid, 0);
        Grid.SetColumnSpan(selectionGrid, 4);
        toolbarGrid.Children.Add(selectionGrid);

        var selectionPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal
        };
        Grid.SetRow(selectionPanel, 0);
        Grid.SetColumn(selectionPanel, 0);
        selectionGrid.Children.Add(selectionPanel);

        var selectedItemsText = new TextBlock
        {
            Name = "WorkSpaceNumberOfSelectedItems",
            VerticalAlignment = VerticalAlignment.Center
        };
        // Registered under the same string as its Name so it can be found through the shared
        // scope.
        nameScope.Register("WorkSpaceNumberOfSelectedItems", selectedItemsText);
        selectedItemsText.Bind(IsVisibleProperty, new Binding("HasSelected"));
        selectedItemsText.Bind(TextBlock.TextProperty, new Binding("SelectedItemsText"));
        selectionPanel.Children.Add(selectedItemsText);

        var deselectAllText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Deselect all"
        };
        // Reads the resource once and sets it as a plain value; a later change to "Blue/400" is
        // not picked up.
        SetResourceValue(deselectAllText, TextBlock.ForegroundProperty, "Blue/400");

        // The ARGB value 0x00FFFFFF has zero alpha, so the button background is fully transparent
        // and only the blue text shows.
        var deselectAllButton = new Button
        {
            Name = "WorkSpaceDeselectAllButton",
            Height = 32,
            Margin = new Thickness(0, 2, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu),
            FontSize = 12,
            Content = deselectAllText
        };
        nameScope.Register("WorkSpaceDeselectAllButton", deselectAllButton);
        // ClearSelection runs on click, and the button uses the same HasSelected visibility as the
        // count text, so the two appear and disappear together.
        deselectAllButton.Bind(Button.CommandProperty, new Binding("ClearSelection"));
        deselectAllButton.Bind(IsVisibleProperty, new Binding("HasSelected"));
        selectionPanel.Children.Add(deselectAllButton);

        // The legend shows only with data; each of its five Auto columns holds one entry.
        var legendGrid = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,Auto,Auto")
        };
        Grid.SetColumn(legendGrid, 1);
        legendGrid.Bind(IsVisibleProperty, new Binding("HasData"));
        selectionGrid.Children.Add(legendGrid);

        var missingLegend = new StackPanel { Orientation = Orientation.Horizontal };
        Grid.SetColumn(missingLegend, 0);
        var missingColor = new LegendColorBoxDynamic();
        SetResourceValue(missingColor, LegendColorBoxDynamic.ColorProperty, "Neutral/400");
        missingLegend.Children.Add(missingColor);
        missingLegend.Children.Add(CreateLegendLabel("Missing Data"));
        legendGrid.Children.Add(missingLegend);

        var outsideLoqLegend = new StackPanel { Orientation = Orientation.Horizontal };
        Grid.SetColumn(outsideLoqLegend, 1);
        // This entry alone has its own visibility, LessThanLodLegendVisible, and uses a
        // LegendColorBox styled by class neutral200 rather than a resource color.
        outsideLoqLegend.Bind(IsVisibleProperty, new Binding("LessThanLodLegendVisible"));
        var outsideLoqColor = new LegendColorBox { Margin = new Thickness(4, 3, 0, 0) };
        outsideLoqColor.Classes.Add("neutral200");
        outsideLoqLegend.Children.Add(outsideLoqColor);
        // The label is created with null text because its text comes from the OutsideLoqLegendText
        // binding on the next line.
        var outsideLoqLabel = CreateLegendLabel(null);
        outsideLoqLabel.Bind(TextBlock.TextProperty, new Binding("OutsideLoqLegendText"));
        outsideLoqLegend.Children.Add(outsideLoqLabel);
        legendGrid.Children.Add(outsideLoqLegend);

        var warnedLegend = new StackPanel { Orientation = Orientation.Horizontal };
        Grid.SetColumn(warnedLegend, 2);
        var warnedColor = new LegendColorBoxDynamic { Margin = new Thickness(4, 4, 0, 0) };
        SetResourceValue(warnedColor, LegendColorBoxDynamic.ColorProperty, "Orange/100");
        warnedLegend.Children.Add(warnedColor);
        warnedLegend.Children.Add(CreateLegendLabel("Warned"));
        legendGrid.Children.Add(warnedLegend);

        var failedLegend = new StackPanel { Orientation = Orientation.Horizontal };
        Grid.SetColumn(failedLegend, 3);
        var failedColor = new LegendColorBoxDynamic { Margin = new Thickness(4, 3, 0, 0) };
        SetResourceValue(failedColor, LegendColorBoxDynamic.ColorProperty, "Red/100");
        failedLegend.Children.Add(failedColor);
        failedLegend.Children.Add(CreateLegendLabel("Failed"));
        legendGrid.Children.Add(failedLegend);

        var manualFailLegend = new StackPanel { Orientation = Orientation.Horizontal };
        Grid.SetColumn(manualFailLegend, 4);
        // The swatch is an empty transparent box whose size comes from padding and border. For
        // example, 10 + 10 padding plus 2 + 2 border gives 24 px each way, and the 9 px margin on
        // each side makes its footprint 42 px.
        var manualFailBox = new Border
        {
            Margin = new Thickness(9),
            Padding = new Thickness(10),
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu),
            BorderThickness = new Thickness(2),
            CornerRadius = new CornerRadius(2)
        };
        SetResourceValue(manualFailBox, Border.BorderBrushProperty, "Red/200");
        manualFailLegend.Children.Add(manualFailBox);
        manualFailLegend.Children.Add(CreateLegendLabel("Manual Fail"));
        legendGrid.Children.Add(manualFailLegend);

        // Data unit
        var dataUnitPanel = new StackPanel { Margin = new Thickness(0, 8, 0, 5) };
        // Row 2, column 1 of the toolbar, shown only with data, like the sample type and bulk
        // panels beside it.
        Grid.SetRow(dataUnitPanel, 2);
        Grid.SetColumn(dataUnitPanel, 1);
        dataUnitPanel.Bind(IsVisibleProperty, new Binding("HasData"));
        toolbarGrid.Children.Add(dataUnitPanel);

        var dataUnitLabel = new TextBlock { Text = "DATA UNIT" };
        dataUnitLabel.Classes.Add("xsmall");
        dataUnitLabel.Classes.Add("dark-gray");
        dataUnitPanel.Children.Add(dataUnitLabel);

        var dataUnitHost = new Panel
        {
            Margin = new Thickness(0, 8, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        dataUnitPanel.Children.Add(dataUnitHost);

        // The container is 269 px wide; the three buttons below take 70 + 70 + 110 = 250 px of it.
        var dataUnitContainer = new CompoundRadioButtonContainer { Width = 269 };
        dataUnitContainer.Classes.Add("small");
        dataUnitHost.Children.Add(dataUnitContainer);

        var dataUnitButtons = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal
        };
        dataUnitContainer.Content = dataUnitButtons;

        // The `as` cast leaves the converter null if the resource is missing or is not an
        // IValueConverter, and every data unit button then binds IsChecked without a converter.
        var comparisonConverter = LookupResource("ComparisonConverter") as IValueConverter;
        dataUnitButtons.Children.Add(CreateDataUnitButton(70, "SetDataUnitCt", AppResources.HeatMapOptionDataUnitCt, DisplayType.CtValue, comparisonConverter));
        dataUnitButtons.Children.Add(CreateDataUnitButton(70, "SetDataUnitNpx", AppResources.HeatMapOptionDataUnitNpx, DisplayType.NpxValue, comparisonConverter));
        var quantButton = CreateDataUnitButton(110, "SetDataUnitQuant", AppResources.HeatMapOptionDataUnitQuant, DisplayType.Quantified, comparisonConverter);
        // The Quantified option can only be picked when QuantAvailable is true; the other two are
        // always enabled.
        quantButton.Bind(IsEnabledProperty, new Binding("QuantAvailable"));
        dataUnitButtons.Children.Add(quantButton);

        // Sample type
        var sampleTypePanel = new StackPanel
        {
            Margin = new Thickness(0, 8, 0, 5),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        Grid.SetRow(sampleTypePanel, 2);
        Grid.SetColumn(sampleTypePanel, 2);
        sampleTypePanel.Bind(IsVisibleProperty, new Binding("HasData"));
        toolbarGrid.Children.Add(sampleTypePanel);

        var sampleTypeLabel = new TextBlock { Margin = new Thickness(24, 0, 0, 8), Text = "SAMPLE TYPE" };
        sampleTypeLabel.Classes.Add("xsmall");
        sampleTypeLabel.Classes.Add("dark-gray");
        sampleTypePanel.Children.Add(sampleTypeLabel);

        var sampleTypeSelector = new ComboBox
        {
            Name = "SampleTypeSelector",
            Width = 260,
            Margin = new Thickness(24, 0, 0, 0),
            ItemTemplate = CreateNameTemplate()
        };
        nameScope.Register("SampleTypeSelector", sampleTypeSelector);
        // SelectedItem binds two-way by default in Avalonia, so picking an entry writes
        // SelectedSampleType back to the view model.
        sampleTypeSelector.Bind(ItemsControl.ItemsSourceProperty, new Binding("AvailableSampleTypes"));
        sampleTypeSelector.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedSampleType"));
        sampleTypePanel.Children.Add(sampleTypeSelector);

        // Bulk actions
        var bulkPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Orientation = Orientation.Horizontal
        };
        Grid.SetRow(bulkPanel, 2);
        Grid.SetColumn(bulkPanel, 3);
        bulkPanel.Bind(IsVisibleProperty, new Binding("HasData"));
        toolbarGrid.Children.Add(bulkPanel);

        var bulkSelectionPanel = new StackPanel { Margin = new Thickness(24, 8, 0, 5) };
        bulkPanel.Children.Add(bulkSelectionPanel);

        var bulkLabel = new TextBlock { Margin = new Thickness(2, 0, 0, 8), Text = "BULK ACTIONS" };
        bulkLabel.Classes.Add("xsmall");
        bulkLabel.Classes.Add("dark-gray");
        bulkSelectionPanel.Children.Add(bulkLabel);

        // Each action entry shows its DisplayName, and the choice is written to SelectedAction.
        var actionSelector = new ComboBox
        {
            Width = 200,
            DisplayMemberBinding = new Binding("DisplayName")
        };
        actionSelector.Bind(ItemsControl.ItemsSourceProperty, new Binding("ActionItems"));
        actionSelector.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedAction"));
        bulkSelectionPanel.Children.Add(actionSelector);

        var applyButton = new Button
        {
            Name = "WorkSpaceApplyBulkActionsButton",
            Margin = new Thickness(24, 24, 0, 0),
            Content = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Text = AppResources.Apply
            }
        };
        nameScope.Register("WorkSpaceApplyBulkActionsButton", applyButton);
        applyButton.Classes.Add("med");
        applyButton.Classes.Add("primary");
        // Applying goes through the Click handler Apply rather than a bound command; the button is
        // enabled only while something is selected.
        applyButton.Click += Apply;
        applyButton.Bind(IsEnabledProperty, new Binding("HasSelected"));
        bulkPanel.Children.Add(applyButton);

        // Tables
        var tablesGrid = new Grid { RowDefinitions = new RowDefinitions("*,Auto") };
        contentPanel.Children.Add(tablesGrid);

        var noData = new NoData
        {
            Name = "NoDataControl",
            Margin = new Thickness(0, 0, 0, 60),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Description = AppResources.NoPanelOrPlateSelected
        };
        nameScope.Register("NoDataControl", noData);
        Grid.SetRow(noData, 0);
        noData.Bind(IsVisibleProperty, new Binding("!HasData"));
        tablesGrid.Children.Add(noData);

        // CreateTableBorder also registers the border in the scope under "TableBorder".
        var tableBorder = CreateTableBorder("TableBorder", nameScope);
        Grid.SetRow(tableBorder, 0);
        tableBorder.Bind(IsVisibleProperty, new Binding("HasData"));
        tablesGrid.Children.Add(tableBorder);

        // Main table: columns for plate, sample and data cells; row 0 holds headers and row 1 the
        // scrolling bodies.
        var tableGrid = new Grid
        {
            Name = "MyGrid",
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,*")
        };
        nameScope.Register("MyGrid", tableGrid);
        tableBorder.Child = tableGrid;

        var plateLabel = new TextBlock
        {
            Margin = new Thickness(5, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Text = "PLATE"
        };
        Grid.SetRow(plateLabel, 0);
        Grid.SetColumn(plateLabel, 0);
        plateLabel.Classes.Add("small");
        plateLabel.Classes.Add("medium-weight");
        plateLabel.Classes.Add("dark-blue");
        // The plate header label and the plate column both depend on ShowPlateName, so the plate
        // column vanishes as a whole.
        plateLabel.Bind(IsVisibleProperty, new Binding("ShowPlateName"));
        tableGrid.Children.Add(plateLabel);

        var sampleHeader = new StackPanel { Orientation = Orientation.Vertical };
        Grid.SetRow(sampleHeader, 0);
        Grid.SetColumn(sampleHeader, 1);
        tableGrid.Children.Add(sampleHeader);

        var sampleIdLabel = new TextBlock { Margin = new Thickness(5, 0, 0, 0), Text = "SAMPLE ID" };
        sampleIdLabel.Classes.Add("small");
        sampleIdLabel.Classes.Add("medium-weight");
        sampleIdLabel.Classes.Add("dark-blue");
        sampleHeader.Children.Add(sampleIdLabel);

        var sampleTypeHeaderLabel = new TextBlock { Margin = new Thickness(5, 0, 0, 0), Text = "Sample type" };
        sampleTypeHeaderLabel.Classes.Add("size-11");
        sampleTypeHeaderLabel.Classes.Add("dark-blue");
        sampleHeader.Children.Add(sampleTypeHeaderLabel);

        // Hidden, unlike Disabled, keeps horizontal scrolling possible without a scrollbar, so the
        // Offset binding can move the column headers sideways in step with the data.
        var columnScrollViewer = new ScrollViewer
        {
            Name = "ColumnScrollViewer",
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = CreateItemsControl(null, "ColumnHeaders", CreateHorizontalItemsPanel(), CreateAssayHeaderTemplate())
        };
        nameScope.Register("ColumnScrollViewer", columnScrollViewer);
        Grid.SetRow(columnScrollViewer, 0);
        Grid.SetColumn(columnScrollViewer, 2);
        // Copies the data viewer's whole Offset; with vertical scrolling disabled, only the
        // horizontal part matters here.
        columnScrollViewer.Bind(ScrollViewer.OffsetProperty, CreateDataOffsetBinding(nameScope));
        tableGrid.Children.Add(columnScrollViewer);

        var plateScrollViewer = new ScrollViewer
        {
            Name = "PlateScrollViewer",
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
            Content = CreateItemsControl("alternating", "PlateHeaders", CreateVerticalItemsPanel(), CreatePlateHeaderTemplate())
        };
        nameScope.Register("PlateScrollViewer", plateScrollViewer);
        Grid.SetRow(plateScrollViewer, 1);
        Grid.SetColumn(plateScrollViewer, 0);
        plateScrollViewer.Bind(IsVisibleProperty, new Binding("ShowPlateName"));
        // Copies the data viewer's Offset so plate headers scroll vertically with the data rows,
        // their scrollbar hidden.
        plateScrollViewer.Bind(ScrollViewer.OffsetProperty, CreateDataOffsetBinding(nameScope));
        tableGrid.Children.Add(plateScrollViewer);

        var rowScrollViewer = new ScrollViewer
        {
            Name = "RowScrollViewer",
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
            Content = CreateItemsControl("alternating", "RowHeaders", CreateVerticalItemsPanel(), CreateSampleHeaderTemplate())
        };
        nameScope.Register("RowScrollViewer", rowScrollViewer);
        Grid.SetRow(rowScrollViewer, 1);
        Grid.SetColumn(rowScrollViewer, 1);
        // Copies the data viewer's Offset so sample headers stay level with their data rows.
        rowScrollViewer.Bind(ScrollViewer.OffsetProperty, CreateDataOffsetBinding(nameScope));
        tableGrid.Children.Add(rowScrollViewer);

        // The data viewer has no Offset binding: it is the source the header and LOD viewers
        // follow, and its Auto scrollbars are the only ones the table shows.
        var dataScrollViewer = new ScrollViewer
        {
            Name = "DataScrollViewer",
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Content = CreateItemsControl("spreadsheet-alternating", "Data", CreateVerticalItemsPanel(), CreateDataRowTemplate())
        };
        nameScope.Register("DataScrollViewer", dataScrollViewer);
        Grid.SetRow(dataScrollViewer, 1);
        Grid.SetColumn(dataScrollViewer, 2);
        tableGrid.Children.Add(dataScrollViewer);

        var lodTableBorder = CreateTableBorder("LodTableBorder", nameScope);
        Grid.SetRow(lodTableBorder, 1);
        // The LOD table shows on ShowLodData, independently of HasData.
        lodTableBorder.Bind(IsVisibleProperty, new Binding("ShowLodData"));
        tablesGrid.Children.Add(lodTableBorder);

        // Uses the same Auto,Auto,* column pattern as the main table so its columns can line up
        // with it; it has no row definitions, so every child sits in row 0.
        var lodGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*") };
        lodTableBorder.Child = lodGrid;

        // Keeps the place of the table's plate column, shown with it, so the LOD cells stay under
        // their assays.
        var lodPlateSpace = new TextBlock { Height = 0 };
        // Its zero height stops it from adding to the LOD row's height.
        lodPlateSpace.Classes.Add("plate-header");
        lodPlateSpace.Bind(IsVisibleProperty, new Binding("ShowPlateName"));
        lodGrid.Children.Add(lodPlateSpace);

        var lodRowHeaders = CreateItemsControl("alternating", "LodRowHeaders", CreateVerticalItemsPanel(),
            new FuncDataTemplate<WorkspaceModels.LodRowHeader>((_, _) => BuildLodRowHeaderCell()));
        Grid.SetColumn(lodRowHeaders, 1);
        lodGrid.Children.Add(lodRowHeaders);

        // Vertical scrolling is disabled, so following the data viewer's Offset moves the LOD
        // cells only sideways with the main table.
        var lodDataScrollViewer = new ScrollViewer
        {
            Name = "LodDataScrollViewer",
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = CreateItemsControl("spreadsheet-alternating", "LodData", CreateVerticalItemsPanel(),
                new FuncDataTemplate<WorkspaceModels.LodRow>((_, _) => BuildLodDataRow()))
        };
        nameScope.Register("LodDataScrollViewer", lodDataScrollViewer);
        Grid.SetColumn(lodDataScrollViewer, 2);
        lodDataScrollViewer.Bind(ScrollViewer.OffsetProperty, CreateDataOffsetBinding(nameScope));
        lodGrid.Children.Add(lodDataScrollViewer);

        // Attached and completed only after every registration above; a completed Avalonia
        // NameScope refuses further registrations, so any new named control must be registered
        // before this point.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    // The named controls the main part uses, found in the scope BuildLayout registers them in.
    private ScrollViewer DataScrollViewer => this.FindControl<ScrollViewer>("DataScrollViewer")!;
    /// <summary>
    /// Each access searches the scope again rather than caching. The `!` only silences the null
    /// warning, so these properties return real controls only after BuildLayout has attached the
    /// scope.
    /// </summary>
    private ScrollViewer PlateScrollViewer => this.FindControl<ScrollViewer>("PlateScrollViewer")!;
    private ScrollViewer RowScrollViewer => this.FindControl<ScrollViewer>("RowScrollViewer")!;
    private ScrollViewer ColumnScrollViewer => this.FindControl<ScrollViewer>("ColumnScrollViewer")!;
    private ScrollViewer LodDataScrollViewer => this.FindControl<ScrollViewer>("LodDataScrollViewer")!;
    private ComboBox SampleTypeSelector => this.FindControl<ComboBox>("SampleTypeSelector")!;

    /// <summary>
    /// Searches from the view first. If that fails, it asks Application.Current, and yields null
    /// when there is no current application.
    /// </summary>
    private object? LookupResource(string key) =>
        this.TryFindResource(key, out var value) ? value : Application.Current?.FindResource(key);

    /// <summary>
    /// Sets a one-time value from LookupResource; the target does not follow later changes to the
    /// resource.
    /// </summary>
    private void SetResourceValue(AvaloniaObject target, AvaloniaProperty property, string key) =>
        target.SetValue(property, LookupResource(key));

    /// <summary>
    /// Null text is allowed for labels whose text is bound afterwards. The 4 px left and 8 px right
    /// margins separate the label from its swatch and from the next entry.
    /// </summary>
    private static TextBlock CreateLegendLabel(string? text)
    {
        var label = new TextBlock
        {
            Margin = new Thickness(4, 0, 8, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Text = text
        };
        label.Classes.Add("small");
        label.Classes.Add("normal");
        label.Classes.Add("black");
        return label;
    }

    /// <summary>
    /// All buttons share GroupName "dataUnit", so checking one unchecks the others. A click runs
    /// the command at commandPath. The checked state comes from SelectedDataUnit passed through the
    /// converter with this button's unit as parameter, e.g. NpxValue for the Npx button.
    /// </summary>
    private static CompoundRadioButton CreateDataUnitButton(double width, string commandPath, object? content, DisplayType unit, IValueConverter? converter)
    {
        var button = new CompoundRadioButton
        {
            Width = width,
            Height = 24,
            Content = content,
            GroupName = "dataUnit"
        };
        button.Classes.Add("small");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        button.Bind(ToggleButton.IsCheckedProperty, new Binding("SelectedDataUnit")
        {
            Converter = converter,
            ConverterParameter = unit
        });
        return button;
    }

    /// <summary>
    /// uint.MaxValue gives an opaque white background. The 10 px border has no brush set here, so
    /// it draws nothing but insets the child by 10 px on every side. The border is registered under
    /// the given name so both tables can be found through the scope.
    /// </summary>
    private static Border CreateTableBorder(string name, INameScope nameScope)
    {
        var border = new Border
        {
            Name = name,
            Margin = new Thickness(0),
            Background = new ImmutableSolidColorBrush(uint.MaxValue),
            BorderThickness = new Thickness(10),
            CornerRadius = new CornerRadius(8)
        };
        nameScope.Register(name, border);
        return border;
    }

    /// <summary>
    /// The panel template is a FuncTemplate, so each ItemsControl gets its own panel instance. A
    /// null class name adds no style class.
    /// </summary>
    private static ItemsControl CreateItemsControl(string? className, string itemsPath, ITemplate<Panel?> itemsPanel, IDataTemplate itemTemplate)
    {
        var itemsControl = new ItemsControl
        {
            ItemsPanel = itemsPanel,
            ItemTemplate = itemTemplate
        };
        if (className is not null)
        {
            itemsControl.Classes.Add(className);
        }
        // The items path is resolved against the inherited DataContext.
        itemsControl.Bind(ItemsControl.ItemsSourceProperty, new Binding(itemsPath));
        return itemsControl;
    }

    /// <summary>
    /// Makes a one-way binding to DataScrollViewer's Offset. The scope is passed explicitly because
    /// it is attached to the view only at the end of BuildLayout, after these bindings are made,
    /// and it is held through a WeakReference so the binding does not keep it alive.
    /// </summary>
    private static Binding CreateDataOffsetBinding(INameScope nameScope) =>
        new Binding("Offset")
        {
            ElementName = "DataScrollViewer",
            Mode = BindingMode.OneWay,
            NameScope = new WeakReference<INameScope?>(nameScope)
        };
}
