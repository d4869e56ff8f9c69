/*
 * Builds the overview DataGrid's columns in code when the view loads, using the view model taken
 * from the data context. If the view model's Data is empty, the grid is emptied and released.
 * Otherwise one sample column is added, then one status column for each entry in Panels, and the
 * columns are rebuilt on every view model property change until unload. Column i takes its header
 * from Panels[i] and its cells from each row's ProjectOverviewSampleModels[i], so the two lists
 * are matched by position.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Desktop.Models.QCViews.ProjectOverView;
using Lorlemex.Signature.Desktop.ViewModels.QCViews;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Extensions;

namespace Lorlemex.Signature.Desktop.Views.QCViews
{
    public partial class OverviewTableView : ViewBase
    {
        private DataGrid _overViewTable = default!;

        /// <summary>
        /// Kept so that OnUnloaded can detach the same handler that AddDataToTable attached.
        /// </summary>
        private OverviewTableViewModel? _viewModel;
        
        public OverviewTableView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Detaching stops the view model from calling back into this view after it leaves the
        /// tree. The null check covers an unload that had no load before it.
        /// </summary>
        protected override void OnUnloaded(RoutedEventArgs e)
        {
            base.OnUnloaded(e);
            if (_viewModel is not null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AddColumns();
        }
        
        protected override void OnLoaded(RoutedEventArgs e)
        {
            _viewModel = this.GetDataContext<OverviewTableViewModel>();
            // The lookup throws if no control named OverviewTable exists, because every later step
            // works on that grid.
            _overViewTable = this.Find<DataGrid>("OverviewTable") ?? throw new InvalidOperationException();
            // Data is checked only here. A view model that is empty at load gets no columns and no
            // change handler during this load.
            if (_viewModel.Data.Count > 0)
            {
                AddDataToTable();
            }
            else
            {
                Clear();
            }
        }
        
        /// <summary>
        /// After this the field is null. Nothing is rebuilt until the view loads again.
        /// </summary>
        private void Clear()
        {
            _overViewTable.Columns.Clear();
            _overViewTable.DataContext = null;
            _overViewTable = null!;
        }
        
        private void AddDataToTable()
        {
            AddColumns();
            // Any property change on the view model, not only a change to Panels, rebuilds every
            // column. The handler is removed on unload, so each load holds only one.
            _viewModel!.PropertyChanged += OnViewModelPropertyChanged;
        }
        
        /// <summary>
        /// Starting from an empty column set means each rebuild replaces the columns instead of
        /// appending to them. Example: with three panels the grid ends with four columns, the
        /// sample column at index 0 and panels 0 to 2 at indexes 1 to 3.
        /// </summary>
        private void AddColumns()
        {
            _overViewTable.Columns.Clear();
            _overViewTable.Columns.Add(SampleColumn());
            for (var i = 0; i < _viewModel!.Panels.Count; i++)
            {
                var templateColumn = SamplePanelStatusColumn(i);
                _overViewTable.Columns.Add(templateColumn);
            }
        }
        
        /// <summary>
        /// The cell template matches any non-null row item. Auto width lets the column grow with
        /// the widest sample id up to 400, and longer ids are cut with an ellipsis.
        /// </summary>
        private DataGridColumn SampleColumn()
        {
            var templateColumn = new DataGridTemplateColumn
            {
                // This sort of mimics grid columns displaying `Flex` and `Minmax`.
                CellTemplate = new FuncDataTemplate(
                    obj => obj is not null,
                    BuildSampleTemplateColumn),
                Width = DataGridLength.Auto,
                MaxWidth = 400
            };

            templateColumn = AddSampleColumnHeader(templateColumn);
            
            return templateColumn;
        }
        
        /// <summary>
        /// Places the row's SampleId, bound by name, in the first row of a two-row grid. The second
        /// row stays empty.
        /// </summary>
        private Control? BuildSampleTemplateColumn(object? o, INameScope nameScope)
        {

            var dockPanel = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,Auto"),
                VerticalAlignment = VerticalAlignment.Center
            };
            var title = new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding("SampleId"),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Avalonia.Thickness(5),
                Margin = new Avalonia.Thickness(5),
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            title.Classes.Add("xsmall");
            Grid.SetRow(title, 0);
            dockPanel.Children.Add(title);
            return dockPanel;
        }
        

        /// <summary>
        /// The SAMPLE label appears only when there is at least one panel column. With none, the
        /// header keeps an empty TextBlock that still gets the same margin and classes.
        /// </summary>
        private DataGridTemplateColumn AddSampleColumnHeader(DataGridTemplateColumn templateColumn)
        {
            var headerText = new TextBlock();
            if (_viewModel!.Panels.Count > 0)
            {
                headerText = new TextBlock
                {
                    Text = "SAMPLE"
                };
            }
            _ = headerText.Margin = new Avalonia.Thickness(-2, 0, 0, 0);
            headerText.AddClasses(["size-11", "medium-weight", "dark-blue"]);

            var headerStack = new StackPanel();
            headerStack.Children.Add(headerText);
            var tempHeader = new StackPanel{ Orientation = Avalonia.Layout.Orientation.Horizontal };
            tempHeader.Children.Add(headerStack);

            templateColumn.Header = tempHeader;
            
            return templateColumn;
        }

        
        /// <summary>
        /// i arrives as a parameter, so each column's lambdas hold their own copy. Capturing the
        /// for-loop variable of AddColumns directly would leave every lambda reading its final
        /// value, Panels.Count, and indexing past the end.
        /// </summary>
        private DataGridTemplateColumn SamplePanelStatusColumn(int i)
        {
            var headerTemplate = new FuncDataTemplate<ProjectOverviewTableRowModel>((_, _)=>BuildSampleStatusHeaderTemplate(i));
            
            var cellTemplate = new FuncDataTemplate<ProjectOverviewTableRowModel>((_, _) => BuildSampleStatusTemplateColumn(i));
            var templateColumn = new DataGridTemplateColumn
            {
                HeaderTemplate = headerTemplate,
                CellTemplate = cellTemplate
            };
            return templateColumn;
        }

        /// <summary>
        /// The panel name is copied when the header is built, not bound, so a later rename appears
        /// only when the header is built again.
        /// </summary>
        private Control BuildSampleStatusHeaderTemplate(int i)
        {
            var headerText = new TextBlock()
            {
                Text = _viewModel!.Panels[i].PanelName,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Margin = new Avalonia.Thickness(0, 0, 12, 0),
            };
            headerText.AddClasses(["size-11", "medium-weight", "dark-blue"]);
            return headerText;
        }

        /// <summary>
        /// Each chip's Border is shown or hidden by the row's ShowFailed and ShowWarned flags at
        /// index i. When both are true, Failed sits above Warned. When neither is, the cell is
        /// empty within its 50-pixel row.
        /// </summary>
        private Control BuildSampleStatusTemplateColumn(int i)
        {
            var dock = new Grid
            {
                RowDefinitions = new RowDefinitions("50"),
                ColumnDefinitions = new ColumnDefinitions("Auto"),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            var failBorder = new Border
            {
                [!Visual.IsVisibleProperty] = new Binding($"ProjectOverviewSampleModels[{i}].ShowFailed"),
                Background = new SolidColorBrush(VerityColor.Tertiary.GetAvaloniaColor(),1),
                Margin = new Avalonia.Thickness(2),
                CornerRadius = new Avalonia.CornerRadius(4)
            };

            var warnedBorder = new Border
            {
                [!Visual.IsVisibleProperty] = new Binding($"ProjectOverviewSampleModels[{i}].ShowWarned"),
                Background = new SolidColorBrush(VerityColor.Secondary.GetAvaloniaColor(),1),
                Margin = new Avalonia.Thickness(2),
                CornerRadius = new Avalonia.CornerRadius(4)
            };
            var stack = new StackPanel();
            var warnedChip = new Chip() { ChipType = ChipType.Warning, Body = "Warned", };
            var failedChip = new Chip() { ChipType = ChipType.Critical, Body = "Failed", };
            failBorder.Child = failedChip;
            warnedBorder.Child = warnedChip;
            stack.Children.Add(failBorder);
            stack.Children.Add(warnedBorder);
            stack.VerticalAlignment = VerticalAlignment.Center;
            stack.HorizontalAlignment = HorizontalAlignment.Center;

            dock.Children.Add(stack);


            return dock;
        }
    }
}
