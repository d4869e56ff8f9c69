
/*
 * Keeps an audit trail in two stages: AddItem queues an item as pending, StoreItems moves all
 * pending items into the stored list, and HasPendingChanges reports whether any are queued. The
 * list passed to the constructor is used directly, so StoreItems and Clear change that caller's
 * list too.
 */
namespace Lorlemex.Signature.Common.domain;

public class History : IHistory
{
    private List<AuditItem> _items;
    private readonly List<AuditItem> _pendingItems;

    public History(List<AuditItem> items)
    {
        _items = items;
        _pendingItems = new List<AuditItem>();
    }

    public History()
        : this(new List<AuditItem>())
    {
    }

    public IEnumerable<AuditItem> Items => _items;
    public IEnumerable<AuditItem> PendingItems => _pendingItems;
    public IEnumerable<AuditItem> GetAllItems => _items.Concat(_pendingItems);

    public void AddItem(AuditItem item)
    {
        _pendingItems.Add(item);
    }

    public void StoreItems()
    {
        _items.AddRange(_pendingItems);
        _pendingItems.Clear();
    }

    public bool HasPendingChanges()
    {
        return _pendingItems.Count != 0;
    }

    public void Clear()
    {
        _pendingItems.Clear();
        _items.Clear();
    }
}
