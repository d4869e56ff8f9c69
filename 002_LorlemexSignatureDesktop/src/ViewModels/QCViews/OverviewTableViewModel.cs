/*
 * Builds a paged quality-control grid with one row per invalid sample and one column per panel,
 * marking each cell as warned or failed. The constructor collects panel groups and the sample list
 * once from the current project. Each page build then slices ten groups, fills a DataTable and
 * turns it into row models in Data. NextPage and PreviousPage only move _currentPage and rebuild,
 * so the button states are recomputed on every page.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models.QCViews.ProjectOverView;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lorlemex.Signature.Desktop.ViewModels.QCViews;

public partial class OverviewTableViewModel : ViewModelBase
{
    #region Public Fields

    /// <summary>
    /// Rebuilt on each page with one entry per shown panel, in the same order as the status models
    /// inside every row of Data.
    /// </summary>
    public List<PanelColumn> Panels;

    #endregion

    #region Private Fields

    private const int _panelsPerPage = 10;
    /// <summary>
    /// Zero-based page index; the page's first group is at _currentPage * _panelsPerPage.
    /// </summary>
    private int _currentPage;
    /// <summary>
    /// Total number of panel groups, refreshed on each page build and read by the NextPage bound.
    /// </summary>
    private int _numberOfPanels;

    /// <summary>
    /// One group per panel that has at least one plate with an invalid sample, filled once by the
    /// constructor.
    /// </summary>
    private List<PanelGroup> _panelsGroups;

    /// <summary>
    /// LINQ query with deferred execution, so it is enumerated again each time a page is built.
    /// </summary>
    private IOrderedEnumerable<Core.Sample> _samplesToColumn;

    private readonly ProjectManager _projectManager;

    #endregion

    #region Public Properties

    [ObservableProperty] private List<ProjectOverviewTableRowModel> _data = new();
    [ObservableProperty] private bool _isNextEnabled;
    [ObservableProperty] private bool _isPreviousEnabled;

    #endregion

    #region Constructor

    /// <summary>
    /// The project must already be loaded, because page 0 is built here.
    /// </summary>
    public OverviewTableViewModel(ProjectManager projectManager)
    {
        _projectManager = projectManager;
        PopulateTable();
    }

    #endregion

    #region Private Methods

    private void PopulateTable()
    {
        GetSelectionForWarnedAndFailedSamples();
        CreateTableBasedOnOffset();
    }

    private void CreateTableBasedOnOffset()
    {
        // Example: with 25 groups, page 2 gives offset 20, so five groups are shown and Next is
        // disabled because 30 < 25 is false.
        var offset = GetOffset();

        IsPreviousEnabled = offset != 0;

        _numberOfPanels = _panelsGroups.Count;
        IsNextEnabled = offset + _panelsPerPage < _numberOfPanels;

        var panelsGroups = _panelsGroups.Skip(offset).Take(_panelsPerPage).ToList();

        CreateDataTableForWarnedAndFailedSamples(panelsGroups);
    }

    private int GetOffset()
    {
        return _currentPage * _panelsPerPage;
    }

    [RelayCommand]
    private void NextPage()
    {
        if ((_currentPage + 1) * _panelsPerPage > _numberOfPanels)
            return;

        _currentPage++;
        CreateTableBasedOnOffset();
    }

    [RelayCommand]
    private void PreviousPage()
    {
        if (_currentPage - 1 < 0)
            return;

        _currentPage--;
        CreateTableBasedOnOffset();
    }

    /// <summary>
    /// Column 0 holds the sample id and columns 1..n hold one status per panel, in the order of
    /// panelsGroups.
    /// </summary>
    private void CreateDataTableForWarnedAndFailedSamples(List<PanelGroup> panelsGroups)
    {
        var dataTable = new DataTable();

        dataTable.Columns.Add("SAMPLE", typeof(string));
        var panels = new List<PanelColumn>();
        foreach (var panelGroup in panelsGroups)
        {
            // The column is named after the panel's short name, and DataTable rejects duplicate
            // column names.
            dataTable.Columns.Add(panelGroup.PanelName,
                typeof(ProjectOverviewSampleStatusModel));
            panels.Add(new PanelColumn {PanelName = panelGroup.PanelName});
        }

        Panels = panels;

        // Every invalid sample gets a row on every page, even one with no mark in this page's
        // panels.
        foreach (var sample in _samplesToColumn)
        {
            var newRow = dataTable.NewRow();
            newRow[0] = sample.SampleId;
            var rowIndex = 1;

            foreach (var panelGroup in panelsGroups)
            {
                var isFailed = panelGroup.FailedSamples.Contains(sample.SampleId);
                var isWarned = panelGroup.WarnedSamples.Contains(sample.SampleId);
                newRow[rowIndex++] = new ProjectOverviewSampleStatusModel
                {
                    ShowWarned = isWarned && !isFailed,
                    ShowFailed = isFailed
                };
            }

            dataTable.Rows.Add(newRow);
        }

        CreateRows(dataTable);
    }

    private void CreateRows(DataTable dataTable)
    {
        var rows = new List<ProjectOverviewTableRowModel>();
        for (var i = 0; i < dataTable.DefaultView.Count; i++)
        {
            // The default view has no sort or filter here, so it keeps the order in which rows
            // were added.
            var itemArray = dataTable.DefaultView[i].Row.ItemArray;

            rows.Add(new ProjectOverviewTableRowModel
            {
                SampleId = (string) itemArray[0],
                ProjectOverviewSampleModels = new List<ProjectOverviewSampleStatusModel>(from ProjectOverviewSampleStatusModel o in itemArray.Skip(1) select o)
            });
        }

        // Assigning a new list raises the change notification for Data.
        Data = rows;
    }

    private void GetSelectionForWarnedAndFailedSamples()
    {
        var project = _projectManager.CurrentProject;

        // Only plates that hold an invalid sample of type Sample take part, so controls and plates
        // without invalid samples are left out.
        var platesWithWarnedSamples = project.GetPlates(PlateFilter.All)
            .Where(p => p.Samples.Any(s => !s.IsValid && s.Type == SampleType.Sample));

        // Each panel id found below must exist in this map, or the lookup throws.
        var panelNames = project.GetAllUsedPanelsInProject().ToDictionary(p => p.PanelId, p => p.ShortName);

        _panelsGroups = platesWithWarnedSamples
            .GroupBy(p => p.PanelId, p => p, (panelId, panelPlates) =>
            {
                // Materialized because the group's plates are enumerated twice, once for each
                // sample set.
                var plates = panelPlates.ToList();
                return new PanelGroup
                {
                    PanelName = panelNames[panelId],
                    WarnedSamples = plates.SelectMany(p => p.Samples)
                        .Where(s => s.Warned && s.Type == SampleType.Sample)
                        .Select(s => s.SampleId).ToHashSet(),
                    FailedSamples = plates.SelectMany(p => p.Samples)
                        .Where(s => s.Failed && s.Type == SampleType.Sample)
                        .Select(s => s.SampleId).ToHashSet()
                };
            }).ToList();

        // Duplicates of the same sample id across plates collapse into one row, sorted by the id's
        // value.
        _samplesToColumn = project.GetPlates(PlateFilter.All).SelectMany(p => p.Samples)
            .Where(s => !s.IsValid && s.Type == SampleType.Sample).DistinctBy(s => s.SampleId).OrderBy(s => s.SampleId.Value);
    }

    #endregion

    /// <summary>
    /// Sets of sample ids per panel, used for constant-time cell lookups.
    /// </summary>
    private class PanelGroup
    {
        public string PanelName;
        public HashSet<SampleId> WarnedSamples;

        public HashSet<SampleId> FailedSamples;
    }
}

public partial class PanelColumn : ObservableValidator
{
    [ObservableProperty]
    private string _panelName;
    
    [ObservableProperty]
    private SolidColorBrush _backgroundColor;
}
