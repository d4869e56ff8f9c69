// Stand-in for the Lorlemex.Verity.Controls library: the plate cell models, the plate view model, the legend values
// model and the tree node interface. Rows and columns are 1-based (A-H, 1-12).
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Models;

namespace Lorlemex.Verity.Controls.Models
{
    public abstract class PlateCellModel(int row, int column) : ObservableObject
    {
        public int Row { get; } = row;
        public int Column { get; } = column;
    }

    /// <summary>Placeholder shown instead of the wells: a title and lines of text.</summary>
    public class EmptyPlateModel(string title, IEnumerable<string> lines, PlateType plateType = PlateType.Individual)
        : PlateCellModel(0, 0)
    {
        public string Title { get; } = title;
        public IReadOnlyList<string> Lines { get; } = lines.ToList();
        public PlateType PlateType { get; } = plateType;
    }

    public class TransparentWellModel(int row, int column) : PlateCellModel(row, column);

    public class PlateLayoutNotUsedWellModel(int row, int column) : PlateCellModel(row, column);

    public class PlateLayoutWellModel(int row, int column, string sampleId, string line1, string line2,
        string sampleTypeText, VerityColor backgroundColor, bool isChequered = false, IList<string>? tooltipLines = null)
        : PlateCellModel(row, column)
    {
        public string SampleId { get; } = sampleId;
        public string Line1 { get; } = line1;
        public string Line2 { get; } = line2;
        public string SampleTypeText { get; } = sampleTypeText;
        public VerityColor BackgroundColor { get; } = backgroundColor;
        public bool IsChequered { get; } = isChequered;
        public IList<string>? TooltipLines { get; } = tooltipLines;
    }

    /// <summary>A data well; ScaledValue is the scaled deviation from the plate median (about -1..1, NaN = no data).</summary>
    public class PlateDataWellModel(int row, int column, bool warned, bool failed, string displayValue,
        string? displayText, double scaledValue, List<string> tooltipLines) : PlateCellModel(row, column)
    {
        public bool Warned { get; } = warned;
        public bool Failed { get; } = failed;
        public string DisplayValue { get; } = displayValue;
        public string? DisplayText { get; } = displayText;
        public double ScaledValue { get; } = scaledValue;
        public List<string> TooltipLines { get; } = tooltipLines;
    }

    public class BarLegendValuesModel(double minColorValue, double middleColorValue, double maxColorValue,
        string minValue, string middleValue, string maxValue)
    {
        public double MinColorValue { get; } = minColorValue;
        public double MiddleColorValue { get; } = middleColorValue;
        public double MaxColorValue { get; } = maxColorValue;
        public string MinValue { get; } = minValue;
        public string MiddleValue { get; } = middleValue;
        public string MaxValue { get; } = maxValue;
    }
}

namespace Lorlemex.Verity.Controls.ViewModels
{
    public class PlateViewModel(IEnumerable<PlateCellModel> wells, PlateType plateType) : ObservableObject
    {
        public IReadOnlyList<PlateCellModel> Wells { get; } = wells.ToList();
        public PlateType PlateType { get; } = plateType;
    }
}

namespace Lorlemex.Verity.Controls.Interfaces
{
    public interface ITreeNode
    {
        string Name { get; }
        Guid NodeId { get; }
        ObservableCollection<ITreeNode> SubNodes { get; }
    }
}
