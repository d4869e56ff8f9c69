/*
 * Shows the current project's audit items as a paged history list, with a per-page choice whose
 * options depend on how many items there are. Choosing a per-page option rebuilds the page list
 * and selects page 1, and selecting a page reloads the visible rows, so these two property setters
 * drive all reloading. Project change messages either refresh the view at once when it has focus
 * or mark it dirty. The history log can also be exported to a file while a busy indicator is
 * shown.
 */
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Models.History;
using Lorlemex.Signature.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using System.Linq;
using static Lorlemex.Signature.Common.DateTimeExtensions;
using static Lorlemex.Signature.Desktop.Extensions.ExceptionExtensions;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class HistoryViewModel : ViewModelBase, IApplicationView, IRecipient<ProjectEventMessage>
{
	private readonly ProjectManager        _projectManager;
	private readonly IExportService        _exportService;

	private ObservableCollection<HistoryModel>        HistoryEvents             { get; set; }
	private PaginationItemModel                       _selectedPage;
	public  PaginationItemModel SelectedPage
	{
		get => _selectedPage;
		set
		{
			SetProperty(ref _selectedPage, value);
			// A null value skips the reload and the range text, which both read
			// SelectedPage.Number.
			if (value is not null)
			{
				LoadEvents();
				OnPropertyChanged(nameof(HistoryEventsDisplayed));
			}
		}
	}
	private ObservableCollection<PaginationItemsPerPageModel> PaginationItemsPerPages   { get; set; }
	private ObservableCollection<PaginationItemModel>         PaginationItems           { get; set; }
	public int                                                TotalPages              => PaginationItems.Count;

	private  PaginationItemsPerPageModel _selectedItemsPerPage;
	public PaginationItemsPerPageModel SelectedItemsPerPage
	{
		get => _selectedItemsPerPage;
		set
		{
			SetProperty(ref _selectedItemsPerPage, value);
			if (value is not null)
			{
				// An ItemsPerPage of 0 is the "ALL" option; PagingEnabled must be set before
				// RefreshPageNavigationInfo because the row reload it triggers reads it, and
				// Take(0) would otherwise show no rows.
				PagingEnabled = true;
				if (value.ItemsPerPage == 0)
					PagingEnabled = false;

				RefreshPageNavigationInfo();
				OnPropertyChanged(nameof(HistoryEventsDisplayed));
				OnPropertyChanged(nameof(NumberOfHistoryEvents));
				OnPropertyChanged(nameof(TotalPages));
			}
		}
	}

	[ObservableProperty] private bool _pagingEnabled = true;
	[ObservableProperty] private IsBusyService _isBusyService;
	[ObservableProperty] private bool _exportable;
	[ObservableProperty] private bool _showHelpText;

	public async void Receive(ProjectEventMessage message)
	{
		switch (message.Type)
		{
			case EventType.ProjectModified:
			case EventType.RunUnitModified:
			case EventType.RunUnitAdded:
			case EventType.RunUnitDeleted:
			case EventType.PanelVersionModified:
			case EventType.PlateLayoutAddedOrDeleted:
			case EventType.NormalizationChanged:
				// When the view lacks focus the reload is deferred by setting IsDirty instead of
				// refreshing.
				if (HasFocus) 
					Refresh();
				else
					IsDirty = true;
				break;
			// Any event type not listed above throws ArgumentOutOfRangeException from this
			// handler.
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public int NumberOfHistoryEvents => _projectManager.CurrentProject.GetAuditItems().Count();

	/// <summary>
	/// Builds the 1-based "first-last" range text for the selected page. With 37 items at 15 per
	/// page, page 2 gives "  16-30" and the last page 3 gives "  31-37", because the last page ends
	/// at the total count; with "ALL" there is one page, so the text is "  1-" plus the total.
	/// </summary>
	public string HistoryEventsDisplayed => $"  {(SelectedPage.Number > 1                 ? (SelectedPage.Number - 1) * SelectedItemsPerPage.ItemsPerPage + 1 : 1)}" +
	                                        $"-{(SelectedPage.Number < PaginationItems.Count ? SelectedPage.Number  * SelectedItemsPerPage.ItemsPerPage : _projectManager.CurrentProject.GetAuditItems().Count())}";

	public HistoryViewModel(ProjectManager projectManager, IsBusyService isBusyService, IExportService exportService)
	{
		_projectManager = projectManager;
		_isBusyService  = isBusyService;
		_exportService  = exportService;

		// The collections are created before LoadPaginationItemsPerPages because selecting a
		// per-page option there immediately rebuilds pages and loads rows into them;
		// _exportService must also be set first, as that rebuild checks exportability.
		var numberOfAudits = _projectManager.CurrentProject.GetAuditItems().Count();
		PaginationItemsPerPages =  new ObservableCollection<PaginationItemsPerPageModel>();
		PaginationItems         =  new ObservableCollection<PaginationItemModel>();
		HistoryEvents           =  new ObservableCollection<HistoryModel>();
		LoadPaginationItemsPerPages(numberOfAudits);
		
		RefreshPageNavigationInfo();
	}

	private void LoadPaginationItemsPerPages(int numberOfAudits)
	{
		PaginationItemsPerPages.Clear();
		// Options are tiered by count: under 30 gives 10 and ALL, under 50 adds 15, under 100
		// gives 50, 25, 10, and 100 or more adds 100; the first entry becomes the default, e.g. 50
		// for 70 items.
		if (numberOfAudits < 30)
		{
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(10, "10"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(0,  "ALL"));
		}
		else if (numberOfAudits < 50)
		{
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(10, "10"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(15, "15"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(0,  "ALL"));
		}
		else if (numberOfAudits < 100)
		{
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(50, "50"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(25, "25"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(10, "10"));
		}
		else
		{
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(100, "100"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(50,  "50"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(25,  "25"));
			PaginationItemsPerPages.Add(new PaginationItemsPerPageModel(10,  "10"));
		}
		// Assigning through the property, not the field, is what triggers the page rebuild and row
		// load.
		SelectedItemsPerPage = PaginationItemsPerPages.First();
	}

	private void RefreshPageNavigationInfo()
	{
		var currentProject = _projectManager.CurrentProject;
		var numberOfAudits = currentProject.GetAuditItems().Count();

		Exportable = _exportService.IsHistoryExportable(currentProject);

		PaginationItems.Clear();
		if (SelectedItemsPerPage.ItemsPerPage > 0)
		{
			// Ceiling division: 37 items at 15 per page gives (37 + 14) / 15 = 3 pages.
			var numberOfPages = (numberOfAudits + SelectedItemsPerPage.ItemsPerPage - 1) / SelectedItemsPerPage.ItemsPerPage;
			// A project with no audit items still gets a single page 1, so PaginationItems[0]
			// below always exists.
			if (numberOfPages == 0) PaginationItems.Add(new PaginationItemModel(1, "1"));
			else for (var i = 1; i <= numberOfPages; i++) PaginationItems.Add(new PaginationItemModel(i, i.ToString()));
		}
		else
		{
			PaginationItems.Add(new PaginationItemModel(1, "1"));
		}

		// Selecting the first page loads its rows through the SelectedPage setter.
		SelectedPage = PaginationItems[0];
	}

	[RelayCommand]
	void PreviousPage()
	{
		// Page numbers are 1-based and PaginationItems is 0-based, so the previous page sits at
		// index Number - 2; on page 1 nothing happens.
		if (SelectedPage.Number - 2 >= 0)
			SelectedPage = PaginationItems[SelectedPage.Number - 2];
	}

	[RelayCommand]
	void NextPage()
	{
		// The next page sits at index Number, which exists only while Number is at most Count - 1;
		// on the last page nothing happens.
		if (SelectedPage.Number <= PaginationItems.Count - 1)
			SelectedPage = PaginationItems[SelectedPage.Number];
	}

	[RelayCommand]
	void ToggleHelpText()
	{
		ShowHelpText = !ShowHelpText;
	}

	private void LoadEvents()
	{
		FillHistoryModel(_projectManager.CurrentProject.GetAuditItems());
	}

	private void FillHistoryModel(IEnumerable<AuditItem> historyEvents)
	{
		HistoryEvents.Clear();

		// Skips earlier pages and takes one page, e.g. page 3 at 10 per page skips 20 items and
		// takes 10; with paging off every item is shown.
		var events = PagingEnabled
			? historyEvents
				.Skip((SelectedPage.Number - 1) * SelectedItemsPerPage.ItemsPerPage)
				.Take(SelectedItemsPerPage.ItemsPerPage)
			: historyEvents;

		foreach (var item in events)
		{
			var model = new HistoryModel
			{
				Date  = item.TimeStamp.ToDisplayDate(),
				Time  = item.TimeStamp.ToDisplayTime(),
				User  = item.User.Name,
				Event = item.AuditReason
			};
			HistoryEvents.Add(model);
		}
	}

	public async Task ExportHistoryLogAsync(IStorageFile file)
	{
		// Busy state is unset in finally so the indicator clears whether the export succeeds or
		// throws; exceptions go to Handle rather than propagating to the caller.
		IsBusyService.SetBusy(true);
		IsBusyService.SetProgressbarText(Resources.ProgressBarExportData);
		try
		{
			var project = _projectManager.CurrentProject;
			await _exportService.ExportHistoryLogAsync(project, file.Path.LocalPath);
		}
		catch (Exception e)
		{
			e.Handle();
		}
		finally
		{
			IsBusyService.UnsetBusy();
		}
	}

	internal override Task Refresh()
	{
		// Rows load first, then the per-page options are rebuilt from the current count, which
		// reselects the first option and page 1 and reloads rows; RefreshPageNavigationInfo then
		// rebuilds pages again from that option.
		LoadEvents();
		LoadPaginationItemsPerPages(_projectManager.CurrentProject.GetAuditItems().Count());
		RefreshPageNavigationInfo();
		return Task.CompletedTask;
	}
}
