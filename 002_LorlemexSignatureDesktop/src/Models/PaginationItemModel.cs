/*
 * Holds a page number and its display text for a pagination control; both are fixed at
 * construction, and the PropertyChanged event is raised only through OnPropertyChanged.
 */
using System.ComponentModel;

namespace Lorlemex.Signature.Desktop.Models;

public class PaginationItemModel : INotifyPropertyChanged
{
    public int Number { get; }
    public string NumberToDisplay { get; }

    public PaginationItemModel(int number, string numberToDisplay)
    {
        Number = number;
        NumberToDisplay = numberToDisplay;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
