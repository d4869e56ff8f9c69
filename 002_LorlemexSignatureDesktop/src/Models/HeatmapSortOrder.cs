namespace Lorlemex.Signature.Desktop.Models;

/// <summary>
/// Row is first, so it is the default order.
/// </summary>
public enum HeatmapSortOrder
{
    Row,
    Column,
    Chip,
}
