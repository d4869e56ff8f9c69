/*
 * Pairs a page size with the text shown for it in a pagination selector.
 */
namespace Lorlemex.Signature.Desktop.Models;

public class PaginationItemsPerPageModel
{
    public PaginationItemsPerPageModel(int itemsPerPage, string itemPerPageDisplay)
    {
        ItemsPerPage = itemsPerPage;
        ItemPerPageDisplay = itemPerPageDisplay;
    }

    public int ItemsPerPage { get; }
    public string ItemPerPageDisplay { get; }
}
