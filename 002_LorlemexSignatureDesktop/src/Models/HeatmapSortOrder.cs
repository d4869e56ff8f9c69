namespace Lorlemex.Signature.Desktop.Models;

public enum HeatmapSortOrder
{
    Chip,
    Row,
    Column,
}
