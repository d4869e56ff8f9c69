/*
 * Drives the launcher's page navigation through an ordered list of pages, exposing the shown one
 * through CurrentPage and moving forward, back or removing pages by their index in that list. The
 * list starts with a welcome page. ShowFileUpload appends the panel data files page, and
 * ReloadWelcomeView resets the list to a fresh welcome page. StartHeadless shows a page kept
 * outside the list; from it NavigateNext lands on the first list page, while NavigatePrevious and
 * Remove leave it in place.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using System;
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class LauncherViewModel : ViewModelBase, INavigableView
    {
        private readonly List<ILauncherView> _pages;
        private readonly IPanelService _panelService;
        private readonly ProjectManager _projectManager;
        private readonly ApplicationService _applicationService;
        private readonly IsBusyService _isBusyService;
        private readonly IConfirmationService _confirmationService;
        private readonly OnBoardingNewProject_Step1ViewModel _onBoardingStep1;
        private readonly PanelDataFilesViewModel _panelDataFilesViewModel;
        private readonly HeadlessViewModel _headlessViewModel;

        private ILauncherView _currentPage;

        public ILauncherView CurrentPage
        {
            get => _currentPage;
            private set => SetProperty(ref _currentPage, value);
        }

        public LauncherViewModel(IPanelService panelService,
            ProjectManager projectManager,
            IPanelDtoRepository panelDtoRepository,
            ApplicationService applicationService,
            IsBusyService isBusyService,
            IConfirmationService confirmationService,
            ILogger logger)
        {
            _panelService = panelService;
            _projectManager = projectManager;
            _isBusyService = isBusyService;
            _applicationService = applicationService;
            _confirmationService = confirmationService;
            
            // Built once and reused by every ShowFileUpload call.
            _panelDataFilesViewModel = new PanelDataFilesViewModel(panelDtoRepository, _panelService, this, logger);

            _pages =
            [
                new WelcomeViewModel(this, _panelService, _applicationService, _isBusyService, _confirmationService, _projectManager)
            ];

            _headlessViewModel = new HeadlessViewModel(this, _isBusyService, _projectManager);

            // Assigns the field rather than the property, so no change notification is raised
            // during construction.
            _currentPage = _pages[0];
        }

        public void StartHeadless(string[] args)
        {
            _headlessViewModel.CmdLineArguments = args;

            CurrentPage = _headlessViewModel;
        }

        [RelayCommand]
        public void NavigateNext()
        {
            // IndexOf gives -1 for a page outside the list, such as the headless page, so the next
            // index is 0 and the first page is shown; on the last page the index equals Count and
            // nothing changes.
            var curIndex = _pages.IndexOf(CurrentPage) + 1;
            if (curIndex < _pages.Count)
            {
                CurrentPage = _pages[curIndex];
            }
        }

        [RelayCommand]
        public void NavigatePrevious()
        {
            // On the first page the index becomes -1 and the current page stays.
            int curIndex = _pages.IndexOf(CurrentPage) - 1;
            if (curIndex >= 0)
            {
                CurrentPage = _pages[curIndex];
            }
        }

        [RelayCommand]
        public void Remove()
        {
            int curIndex = _pages.IndexOf(CurrentPage);
            // Moves to the page before the removed one; the first page, or a page not in the list,
            // is left in place.
            if (curIndex > 0)
            {
                _pages.RemoveAt(curIndex);
                // After removal, curIndex - 1 still points at the page that came before the
                // removed one: removing index 2 of three pages shows index 1.
                CurrentPage = _pages[curIndex - 1];
            }
        }

        public void ReloadWelcomeView()
        {
            // Drops every page, including any appended file-upload page, and creates a new welcome
            // view model instead of reusing the old one.
            _pages.Clear();
            _pages.Add(new WelcomeViewModel(this, _panelService, _applicationService, _isBusyService, _confirmationService, _projectManager));
            CurrentPage = _pages[0];
        }

        public void ShowFileUpload()
        {
            // Appends at the end of the list, not after the current page, so NavigatePrevious from
            // it goes to whichever page was last before it.
            _pages.Add(_panelDataFilesViewModel);
            CurrentPage = _panelDataFilesViewModel;
        }
    }
}
