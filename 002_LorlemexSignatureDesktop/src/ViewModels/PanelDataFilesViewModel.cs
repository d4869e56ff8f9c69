/*
 * Shows the stored panels grouped by name, with each group's versions paged ten at a time, and
 * imports panel XML files into the repository. The constructor loads the panels once through the
 * panel service. ImportPanelDataFile parses a file, adds or replaces its panels, then rebuilds the
 * list, setting IsNew from the ids the repository reports as already present. The page commands
 * find the PanelData whose PageNavigationInfo is the same instance as the command parameter and
 * move that group's Versions collection. FileName is rebuilt from the source file names together
 * with the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class PanelDataFilesViewModel : ViewModelBase, ILauncherView
{
    private readonly IPanelDtoRepository _panelDtoRepository;
    private readonly IPanelService _panelService;
    /// <summary>
    /// Used only by Remove, which hands the removal and the navigation back to this parent.
    /// </summary>
    private readonly INavigableView _parent;
    private readonly ILogger _logger;

    /// <summary>
    /// The toolkit's source generator turns this field into a FileName property that raises change
    /// notification.
    /// </summary>
    [ObservableProperty] private string _fileName;
    private ObservableCollection<PanelData> _panelDataList;

    public ObservableCollection<PanelData> PanelDataList
    {
        get => _panelDataList;
        // This always raises the change, even for the same instance, because callers replace the
        // whole collection rather than editing it.
        set
        {
            _panelDataList = value;
            OnPropertyChanged(nameof(PanelDataList));
        }
    }

    public PanelDataFilesViewModel(
        IPanelDtoRepository panelDtoRepository,
        IPanelService panelService,
        INavigableView parent,
        ILogger logger)
    {
        _panelDtoRepository = panelDtoRepository;
        _panelService = panelService;
        _parent = parent;
        _logger = logger;

        GoToPageCommand = new RelayCommand<object>(GoToPage);
        PreviousPageCommand = new RelayCommand<PageNavigationInfo>(PreviousPage);
        NextPageCommand = new RelayCommand<PageNavigationInfo>(NextPage);

        // Fills the list at construction, so the view has data before any import.
        RefreshPanelDataList();
    }

    private void RefreshPanelDataList()
    {
        var panels = _panelService.GetAllPanels();
        PanelDataList = ConvertPanelsToPanelData(panels);
        FileName = GetDisplayValue(panels);
    }

    public ICommand NextPageCommand { get; }
    public ICommand PreviousPageCommand { get; }
    public ICommand GoToPageCommand { get; }

    private void NextPage(PageNavigationInfo pageInfo)
    {
        // The == here compares references, so only the PanelData built with this exact
        // PageNavigationInfo matches. An unknown instance finds nothing, and the null-conditional
        // call below does nothing.
        var paginatedCollection = PanelDataList.FirstOrDefault(p => p.PageNavigationInfo == pageInfo);
        paginatedCollection?.Versions.NextPage();
    }

    private void GoToPage(object parameter)
    {
        // Needs a two-item list holding the page info and then an int. For example, [info, 3]
        // moves that group to page 3. Any other shape is ignored.
        if (parameter is IList<object> { Count: 2 } parameters &&
            parameters[0] is PageNavigationInfo pageInfo &&
            parameters[1] is int pageNumber)
        {
            var paginatedCollection = PanelDataList.FirstOrDefault(p => p.PageNavigationInfo == pageInfo);
            paginatedCollection?.Versions.GoToPage(pageNumber);
        }
    }

    private void PreviousPage(PageNavigationInfo pageInfo)
    {
        var paginatedCollection = PanelDataList.FirstOrDefault(p => p.PageNavigationInfo == pageInfo);
        paginatedCollection?.Versions.PreviousPage();
    }

    /// <summary>
    /// Groups panels by name in name order, one PanelData per name. The group's versions keep their
    /// input order. Id, SourcePath and ProductType come from the group's first panel.
    /// </summary>
    private ObservableCollection<PanelData> ConvertPanelsToPanelData(List<Panel> panels, List<string> duplicatePanels = null)
    {
        var panelDataList = new ObservableCollection<PanelData>();
        var groupedPanels = panels
            .GroupBy(p => p.Name)
            .OrderBy(group => group.Key);

        foreach (var group in groupedPanels)
        {
            var versions = group.Select(p => new DatafileVersion()
            {
                Version = p.PanelVersion.Value, AssayCount = p.Assays.Count, PanelId = p.PanelId.Value
            }).ToList();
            // The 10 is the page size handed to the group's paginated version collection.
            var panelData = new PanelData(versions, 10)
            {
                Name = group.Key, Id = group.First().PanelId.Value, SourcePath = group.First().SourceFileName, VersionsCount = versions.Count(),
                ProductType = group.First().ProductType.ToString(), 
            };
            panelDataList.Add(panelData);
        }

        MarkUpdatedPanels(panelDataList, duplicatePanels);
        return panelDataList;
    }

    private void MarkUpdatedPanels(ObservableCollection<PanelData> panelDataList, List<string> duplicatePanels)
    {
        // With no list, IsNew keeps its default of false, which is the result after a plain
        // refresh.
        if (duplicatePanels == null)
        {
            return;
        }

        foreach (var panel in panelDataList)
        {
            // This sets IsNew to true or false for every group, comparing against the id of the
            // group's first panel.
            panel.IsNew = duplicatePanels.Contains(panel.Id);
        }
    }

    [RelayCommand]
    private void Remove()
    {
        // The list is refreshed before the parent removes this view and navigates back.
        RefreshPanelDataList();
        _parent.Remove();
        _parent.ReloadWelcomeView();
        _parent.NavigatePrevious();
    }

    internal async Task ImportPanelDataFile(string filePath)
    {
        try
        {
            // The file path is given both to the constructor and to ImportFileAsync, and the
            // second constructor argument is null.
            var dataImportService = new ImportPanelXmlService(filePath, null, _logger, ResourceLoader.GetSchemaSet());
            await dataImportService.ImportFileAsync(filePath);
            var duplicatePanels = _panelDtoRepository.CheckAlreadyExistOnes(dataImportService.GetImportedPanels());
            // Both branches show the same success toast. An empty duplicate list adds the panels,
            // and otherwise Replace is used.
            if (duplicatePanels.Count == 0)
            {
                _panelDtoRepository.AddPanels(dataImportService.GetImportedPanels());
                Messenger.Send(new ToastMessage($"Successfully imported {filePath}", AlertType.Success));
            }
            else
            {
                _panelDtoRepository.Replace(dataImportService.GetImportedPanels());
                Messenger.Send(new ToastMessage($"Successfully imported {filePath}", AlertType.Success));
            }

            // Reloads from the service, not from the imported set, so the list covers every stored
            // panel.
            var panels = _panelService.GetAllPanels();
            PanelDataList = ConvertPanelsToPanelData(panels, duplicatePanels);
            FileName = GetDisplayValue(panels);
        }
        catch (Exception e)
        {
            e.Handle();
        }
    }

    /// <summary>
    /// Example: the names ["A", "B"] give "You are using A" and "B" on separate lines. TrimEnd
    /// removes the trailing line break, and an empty list gives an empty string.
    /// </summary>
    private static string GetDisplayValue(List<Panel> panels)
    {
        var pandaFileNames = GetPandaFileNames(panels);
        if (pandaFileNames.Count == 0)
        {
            return string.Empty;
        }

        var builder = new StringBuilder();
        builder.AppendLine($"You are using {pandaFileNames[0]}");
        for (var i = 1; i < pandaFileNames.Count; i++)
        {
            builder.AppendLine(pandaFileNames[i]);
        }

        return builder.ToString().TrimEnd();
    }

    private static List<string> GetPandaFileNames(List<Panel> panels)
    {
        // Distinct keeps the first-seen order, so the first matching name is the one shown after
        // "You are using".
        var sourceFileNames = panels.Select(x => x.SourceFileName).Distinct().ToList();

        var archiveFileNames = new List<string>();
        foreach (var fileName in sourceFileNames)
        {
            // A name is kept only if it both starts with the prefix and contains the marker,
            // ignoring case.
            if (!fileName.StartsWith("LorlemexTarget_PanelDataArchive_", StringComparison.OrdinalIgnoreCase) ||
                !fileName.Contains("_NPXSv2", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            archiveFileNames.Add(fileName);
        }

        return archiveFileNames;
    }
}

/// <summary>
/// One row in a group's version list, built from a single panel.
/// </summary>
public class DatafileVersion
{
    public int Version { get; set; }
    public int AssayCount { get; set; }
    public string PanelId { get; internal set; }
}

public class PageNavigationInfo : INotifyPropertyChanged
{
    private int _currentPage;
    private int _totalPages;

    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            // Because IsLastPage and IsFirstPage are computed from CurrentPage, a page change also
            // notifies both.
            if (_currentPage != value)
            {
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
                OnPropertyChanged(nameof(IsLastPage));
                OnPropertyChanged(nameof(IsFirstPage));
            }
        }
    }

    public int TotalPages
    {
        get => _totalPages;
        set
        {
            if (_totalPages != value)
            {
                _totalPages = value;
                OnPropertyChanged(nameof(TotalPages));
            }
        }
    }

    /// <summary>
    /// Example: on page 3 of 3, IsLastPage is true. With TotalPages at 0, CurrentPage 1 leaves it
    /// false.
    /// </summary>
    public bool IsLastPage => CurrentPage == TotalPages;
    public bool IsFirstPage => CurrentPage == 1;

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public class PanelData : INotifyPropertyChanged
{
    private bool _isExpanded;

    public PanelData(IEnumerable<DatafileVersion> versions, int itemsPerPage)
    {
        Versions = new Views.PaginatedObservableCollection<DatafileVersion>(versions, itemsPerPage);
        // Starts on page 1, with TotalPages copied once from the collection at construction.
        PageNavigationInfo = new PageNavigationInfo()
        {
            CurrentPage = 1,
            TotalPages = Versions.TotalPages,
        };
    }

    /// <summary>
    /// Of the settable properties, only IsExpanded raises change notification. The others are
    /// filled by the object initializer or by MarkUpdatedPanels before the list is assigned.
    /// </summary>
    public bool IsNew { get; set; }
    public string Name { get; set; }
    public string SourcePath { get; set; }
    public int VersionsCount { get; set; }
    public string ProductType { get; set; }
    public Views.PaginatedObservableCollection<DatafileVersion> Versions { get; set; }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded != value)
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }
    }

    public PageNavigationInfo PageNavigationInfo { get; set; }
    public string Id { get; internal set; }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
