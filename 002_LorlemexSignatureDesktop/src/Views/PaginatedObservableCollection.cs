/*
 * Keeps a private copy of all items and shows one page of them at a time as the collection's own
 * contents. Setting CurrentPage, directly or through GoToPage, NextPage or PreviousPage, clears
 * the visible items and refills them with that page's slice. Pages are numbered from 1.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Lorlemex.Signature.Desktop.Views;

// Custom ObservableCollection with Pagination Support
public class PaginatedObservableCollection<T> : ObservableCollection<T>
{
    private readonly ObservableCollection<T> _allItems;
    private readonly int _itemsPerPage;
    private int _currentPage;

    public PaginatedObservableCollection(IEnumerable<T> items, int itemsPerPage)
    {
        // The items are copied here, so later changes to the source sequence do not reach the
        // pages.
        _allItems = new ObservableCollection<T>(items);
        _itemsPerPage = itemsPerPage;
        _currentPage = 1;
        RefreshItems();
    }

    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            // The setter does no range check; only the navigation methods keep the page between 1
            // and TotalPages.
            if (_currentPage != value)
            {
                _currentPage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentPage)));
                OnPropertyChanged(nameof(CurrentPage));
                RefreshItems();
            }
        }
    }

    /// <summary>
    /// Rounds up: 25 items at 10 per page gives (25 + 9) / 10 = 3 pages, and no items gives 0.
    /// </summary>
    public int TotalPages => (_allItems.Count + _itemsPerPage - 1) / _itemsPerPage;

    private void RefreshItems()
    {
        Clear();
        // Page 3 at 10 per page skips 20 items; the last page may hold fewer.
        var itemsOnCurrentPage = _allItems.Skip((_currentPage - 1) * _itemsPerPage).Take(_itemsPerPage).ToList();
        foreach (var item in itemsOnCurrentPage)
        {
            Add(item);
        }
    }

    public void GoToPage(int pageNumber)
    {
        // Out-of-range numbers are ignored without error.
        if (pageNumber > 0 && pageNumber <= TotalPages)
        {
            CurrentPage = pageNumber;
        }
    }

    public void NextPage()
    {
        if (CurrentPage < TotalPages)
        {
            CurrentPage++;
        }
    }

    public void PreviousPage()
    {
        if (CurrentPage > 1)
        {
            CurrentPage--;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentPage)));
        }
    }
    
    // Method to trigger property change notification
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public new event PropertyChangedEventHandler PropertyChanged;
}
