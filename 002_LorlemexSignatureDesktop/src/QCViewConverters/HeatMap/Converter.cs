/*
 * Builds HeatMapModel grids for a project's plates, either from per-sample data point values
 * (ToHeatMap) or from raw probe readings (ToRawIntensity). ToHeatMap picks the plates, then orders
 * and filters each plate's samples. It then computes a median and scale factor per assay across
 * all kept samples and fills a grid clamped to [-1, 1] beside a grid of the unscaled values.
 * ToRawIntensity copies one raw reading per sample and assay in chip order, without scaling. In
 * both, assayOnY decides whether assays run along the first array dimension or samples do, and the
 * label arrays follow the grid's sample order so that their indices line up.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Verity.Controls.Plots;

namespace Lorlemex.Signature.Desktop.QCViewConverters.HeatMap;

/// <summary>
/// Holds no state; every method works only on its arguments and the project passed in.
/// </summary>
internal static class Converter
{
    /// <summary>
    /// Takes a zero-based row-major well position; subtracting one shifts every key by the same
    /// amount, so row-major order is kept.
    /// </summary>
    private static int SortByRow(int wellId)
    {
        return wellId - 1;
    }

    /// <summary>
    /// Turns a zero-based row-major position into a column-major sort key.
    /// </summary>
    private static int SortByColumn(int wellId)
    {
        // Calculate the column and row index based on WellId
        var columnIndex = (wellId % WellIndex.Columns) * WellIndex.Rows;
        // With position p = r * Columns + c, p % Columns gives column c and integer division gives
        // row r, so the key is c * Rows + r; every well of column 0 sorts before any well of
        // column 1.
        var rowIndex = wellId / WellIndex.Columns;

        return columnIndex + rowIndex;
    }

    /// <summary>
    /// A run unit selection yields that single plate; any other selection yields every included
    /// plate of the selected panel, ordered by SortOrderHelper. The list may be empty, which
    /// ToHeatMap treats as nothing to show.
    /// </summary>
    private static List<Plate> GetSelectedPlates(Project project, SelectionContext selectionContext)
    {
        // Handle specific run unit selection
        if (selectionContext.SelectionType is SelectionType.RunUnit)
            return [project.GetPlateByRunUnitId(selectionContext.RunUnitId!.Value)];

        // Default behavior when no run units are selected
        return project.GetPlates(PlateFilter.IncludedPlates)
                      .Where(p => p.PanelId == selectionContext.PanelId)
                      .OrderBy(p => p.SortOrderHelper)
                      .ToList();
    }

    /// <summary>
    /// Works like GetSelectedPlates, but accepts only Panel and RunUnit selections.
    /// </summary>
    private static List<Plate> GetPlatesForRawIntensity(Project project, SelectionContext selectionContext)
    {
        List<Plate> plates;
        switch (selectionContext.SelectionType)
        {
            case SelectionType.Panel:
                plates = project.GetPlates(PlateFilter.IncludedPlates)
                                .Where(p => p.PanelId == selectionContext.PanelId)
                                .OrderBy(p => p.SortOrderHelper)
                                .ToList();
                break;
            case SelectionType.RunUnit:
                plates = [project.GetPlateByRunUnitId(selectionContext.RunUnitId!.Value)];
                break;
            default:
                // Selection types other than Panel and RunUnit are rejected.
                throw new Exception("Invalid selection context for raw intensity heatmap.");
        }

        // Keeps a plate only if at least one well and assay in its raw probe data holds a value.
        return plates
               .Where(p => project.GetPlateRawProbeFam(p.Id).RawProbeFam.Any(x => x.Value.Values.Any(v => v.Values.Any())))
               .ToList();
    }

    internal static HeatMapModel? ToHeatMap(Project project,
                                           SelectionContext selectionContext,
                                           HeatmapSortOrder heatmapSortOrder,
                                           DisplayType dataUnit,
                                           SampleType[] selectedSampleTypes,
                                           bool assayOnY)
    {
        var plates = GetSelectedPlates(project, selectionContext);
        // With no plates there is no heat map, so callers get null.
        if (plates.Count is 0) return null;

        // Samples of unselected types are removed, and a plate left with none is dropped entirely,
        // so it takes no grid rows and adds nothing to the medians.
        var samplesForPlates = SortLayout(heatmapSortOrder, plates)
                               .Select(kvp => new
                                {
                                    kvp.Key,
                                    FilteredSamples = kvp.Value.Where(sample => selectedSampleTypes.Contains(sample.Type)).ToList()
                                })
                               .Where(x => x.FilteredSamples.Count != 0)
                               .ToDictionary(x => x.Key, x => x.FilteredSamples);

        // Both arrays walk samplesForPlates in the same order in which CalculateIntensities fills
        // the grid, so entry i of each describes grid index i.
        var sampleOrder = samplesForPlates.SelectMany(kvp => kvp.Value).Select(sample => sample.SampleId.Value).ToArray();
        var wellOrder = samplesForPlates.SelectMany(kvp => kvp.Value).Select(sample => sample.WellIndex.WellId).ToArray();

        // A panel id is required even for a run unit selection; the ! operator makes a null id
        // throw.
        var panelSortedByAssayNames = project.GetSelectedPanel(selectionContext.PanelId!.Value);
        var assayOrderReversed = panelSortedByAssayNames.Assays;
        // The reversed names label the assay axis when assays are on Y; reversing them again below
        // restores GetAssayNames order for the other axis.
        var assayNamesSort = panelSortedByAssayNames.GetAssayNames().Reverse().ToArray();

        // Medians and scale factors must exist before intensities are computed, because scaling
        // looks each assay up in these dictionaries.
        var (medians, scaleFactors) = CalculateMedianAndScaleFactors(samplesForPlates, dataUnit, plates, assayOrderReversed);

        var (intensitiesScaled, intensitiesReal, plateNames) = CalculateIntensities(samplesForPlates,
                                                                                    dataUnit,
                                                                                    plates,
                                                                                    assayOrderReversed,
                                                                                    medians,
                                                                                    scaleFactors,
                                                                                    assayOnY);

        // When assays are not on Y, sample labels, wells and plate names are all reversed together
        // so they stay aligned with one another.
        return new HeatMapModel(intensitiesScaled,
            intensitiesReal,
            medians.Values.ToArray(),
            assayOnY ? sampleOrder : assayNamesSort.Reverse().ToArray(),
            assayOnY ? assayNamesSort : sampleOrder.Reverse().ToArray(),
            assayOnY ? wellOrder : wellOrder.Reverse().ToArray(),
            assayOnY ? plateNames : plateNames.Reverse().ToArray(),
            null,
            false);
    }

    /// <summary>
    /// Returns null when nothing is selected; GetPlatesForRawIntensity throws for any selection
    /// type other than Panel or RunUnit.
    /// </summary>
    internal static HeatMapModel? ToRawIntensity(Project project,
                                                SelectionContext selectionContext,
                                                DisplayType dataUnit,
                                                SampleType[] selectedSamplesTypes,
                                                bool assayOnY)
    {
        if (selectionContext.SelectionType == SelectionType.None) return null;

        var plates = GetPlatesForRawIntensity(project, selectionContext);
        // Counts only samples of the selected types; this count sizes the sample dimension of the
        // grids and every label array.
        var sampleCount = plates.Sum(p => p.Samples.Count(s => selectedSamplesTypes.Contains(s.Type)));

        var sortedAssayOrder = GetChipOrderSortedAssays(project.GetSelectedPanel(selectionContext.PanelId!.Value), project.ProductType);
        // Example: 3 assays and 10 samples give a 3 by 10 grid with assayOnY true, or a 10 by 3
        // grid with it false.
        var x = assayOnY ? sortedAssayOrder.Count : sampleCount;
        var y = assayOnY ? sampleCount : sortedAssayOrder.Count;
        var intensitiesReal = new double[x, y];
        var intensitiesWithDedup = new double[x, y];
        var plateNames = new string[sampleCount];
        var sampleOrder = new string[sampleCount];
        var wellOrder = new string[sampleCount];
        // Raw mode computes no per-assay median, so every entry stays NaN.
        double[] medians = Enumerable.Repeat(double.NaN, sortedAssayOrder.Count).ToArray();
        // A running offset places each plate's samples after those of earlier plates; with plates
        // of 4 and 6 samples, the second plate writes indices 4 to 9.
        var amountOfSamplesSoFar = 0;
        foreach (var plate in plates)
        {
            var probeFam = project.GetPlateRawProbeFam(plate.Id);
            // Samples are taken in chip order and filtered by the same types that sampleCount
            // counted.
            var samples = GetSortedSamples(HeatmapSortOrder.Chip, plate, project.ProductType).Where(s => selectedSamplesTypes.Contains(s.Type)).ToList();
            foreach (var (sample, sampleIndex) in samples.Select((s, i) => (s, i + amountOfSamplesSoFar)))
            {
                sampleOrder[sampleIndex] = sample.SampleId.Value;
                wellOrder[sampleIndex] = sample.WellIndex.WellId;
                plateNames[sampleIndex] = plate.PlateId.Value;
                foreach (var (assay, assayIndex) in sortedAssayOrder.Select((a, i) => (a, i)))
                {
                    // Looks up the probe readings by well and by the assay's index; a missing well
                    // or assay key makes the dictionary lookup throw.
                    var rawProbeFam = probeFam.RawProbeFam[sample.WellIndex][new AssayIndex((int)assay.Index)];

                    // RawIntensity1 takes the value at position 4 and RawIntensity2 the last
                    // value; any other data unit throws.
                    var value = dataUnit switch
                    {
                        DisplayType.RawIntensity1 => rawProbeFam.Values[4],
                        DisplayType.RawIntensity2 => rawProbeFam.Values.Last(),
                        _ => throw new ArgumentException("Invalid data unit for raw intensity heatmap.")
                    };
                    var doubleValue = (double)value;
                    var x_ = assayOnY ? assayIndex : sampleIndex;
                    var y_ = assayOnY ? sampleIndex : assayIndex;
                    intensitiesReal[x_, y_] = doubleValue;
                    // Both grids receive the same value, since raw mode applies no scaling.
                    intensitiesWithDedup[x_, y_] = doubleValue;
                }
            }

            amountOfSamplesSoFar += samples.Count;
        }

        var assayNames = sortedAssayOrder.Select(a => a.DisplayName).ToArray();
        // The reversed display names label the assay axis when assays are on Y; reversing them
        // again restores chip order for the other axis.
        var reversedOrder = assayNames.Reverse().ToArray();

        return new HeatMapModel(intensitiesReal,
            intensitiesWithDedup,
            medians,
            assayOnY ? sampleOrder : reversedOrder.Reverse().ToArray(),
            assayOnY ? reversedOrder : sampleOrder.Reverse().ToArray(),
            assayOnY ? wellOrder : wellOrder.Reverse().ToArray(),
            assayOnY ? plateNames : plateNames.Reverse().ToArray(),
            null,
            true);
    }

    /// <summary>
    /// Builds one ordered sample list per plate, keyed by plate id; Dictionary.Add throws if the
    /// same plate appears twice.
    /// </summary>
    private static Dictionary<PlateId, List<Sample>> SortLayout(HeatmapSortOrder sortOrder, List<Plate> plates)
    {
        Func<int, int> sortFunc = sortOrder switch
        {
            HeatmapSortOrder.Row => SortByRow,
            HeatmapSortOrder.Column => SortByColumn
        };

        var dic = new Dictionary<PlateId, List<Sample>>();
        foreach (var plate in plates)
        {
            var sortedSamples = new SortedList<int, Sample>();
            foreach (var sample in plate.Samples)
            {
                // Converts the one-based row and column into a zero-based row-major position
                // before the sort function maps it to a key; for example, row 2, column 3 becomes
                // Columns + 2.
                var index = sortFunc(((sample.WellIndex.Row - 1) * WellIndex.Columns) + sample.WellIndex.Column - 1);
                // Because this is indexer assignment, two samples that map to the same key keep
                // only the later one.
                sortedSamples[index] = sample;
            }

            dic.Add(plate.PlateId, sortedSamples.Values.ToList());
        }

        return dic;
    }

    /// <summary>
    /// For each assay, gathers its value from every sample kept in samplesForPlates, takes the
    /// median of the non-NaN values and derives the scale factor from those same values.
    /// </summary>
    private static (Dictionary<LorlemexId, double> medians, Dictionary<LorlemexId, double> ScaleFactors) CalculateMedianAndScaleFactors(
        Dictionary<PlateId, List<Sample>> samplesForPlates,
        DisplayType dataUnit,
        List<Plate> selectedPlates,
        List<Assay> assays)
    {
        // Create lookup dictionary for plate info to avoid repeated lookups
        var plateDict = selectedPlates.ToDictionary(p => p.PlateId);

        var medians = new Dictionary<LorlemexId, double>();
        var scaleFactors = new Dictionary<LorlemexId, double>();

        // Process each assay to calculate its median and scale factor
        foreach (var assay in assays)
        {
            var assayKey = assay.LorlemexId;
            var allValues = new List<double>();

            // First collect all values for this assay across all samples
            foreach (var (plateId, plateSamples) in samplesForPlates)
            {
                // The plate's manual QC state is fetched once and reused for all of its samples;
                // it only affects Ct values.
                var manualQcState = plateDict[plateId].GetManualQcState(true);

                foreach (var sample in plateSamples)
                {
                    // Single requires exactly one data point for this assay in each sample; it
                    // throws if there is none or more than one.
                    var dataPoint = sample.GetAllDataPoints().Single(dp => dp.Assay.LorlemexId.Equals(assayKey));

                    var dataPointValue = GetDataPointValue(dataPoint, dataUnit, sample, assay, manualQcState);

                    // Always add the value, even if it's NaN - we'll filter later for median calculation
                    allValues.Add(dataPointValue);
                }
            }

            // Calculate median for this assay (ignoring NaN values)
            var validValues = allValues.Where(x => !double.IsNaN(x)).ToArray();
            var median = validValues.Median();
            // Keyed by LorlemexId, so CalculateIntensities can look each assay up directly.
            medians[assayKey] = median;

            // Calculate scale factor for this assay
            var scaleFactor = ScaleFactor.CalculateScaleFactor(validValues, median);
            scaleFactors[assayKey] = scaleFactor;
        }

        return (medians, scaleFactors);
    }

    /// <summary>
    /// Fills two grids, one scaled and clamped and one unscaled, plus a plate name for each global
    /// sample index.
    /// </summary>
    private static (double[,] intensitiesScaled, double[,] intensitiesReal, string[] plateNames) CalculateIntensities(
        Dictionary<PlateId, List<Sample>> samplesForPlates,
        DisplayType dataUnit,
        List<Plate> selectedPlates,
        List<Assay> assays,
        Dictionary<LorlemexId, double> medians,
        Dictionary<LorlemexId, double> scaleFactors,
        bool AssayOnY)
    {
        var plateDict = selectedPlates.ToDictionary(p => p.PlateId);

        var totalSampleCount = samplesForPlates.Sum(kvp => kvp.Value.Count);

        // Cells that are never written keep their initial NaN.
        var (result, rawValues, plateNames) = InitializeResultArrays(assays.Count, totalSampleCount, AssayOnY);

        var sampleOffset = 0;
        // Plates are walked in the same dictionary order that ToHeatMap used to build its sample
        // and well labels.
        foreach (var (plateId, plateSamples) in samplesForPlates)
        {
            var manualQcState = plateDict[plateId].GetManualQcState(true);
            var sampleCount = plateSamples.Count;

            // Track plate names for this batch of samples
            for (var i = 0; i < sampleCount; i++) plateNames[sampleOffset + i] = plateId.Value;

            var assayIndex = 0;
            foreach (var assay in assays)
            {
                // Both lookups succeed when medians and scaleFactors were built from this same
                // assay list; if a key is absent, a SignatureException names the assay.
                var assayKey = assay.LorlemexId;

                // Use dictionary lookups instead of LINQ queries that cause repeated enumeration
                if (!medians.TryGetValue(assayKey, out var medianValue))
                    throw new SignatureException("Missing median for assay " + assayKey);

                if (!scaleFactors.TryGetValue(assayKey, out var scaleValue))
                    throw new SignatureException("Missing scale factor for assay " + assayKey);

                var sampleIndex = 0;
                foreach (var sample in plateSamples)
                {
                    var dataPoint = sample.GetAllDataPoints().Single(dp => dp.Assay.LorlemexId.Equals(assayKey));
                    var rawValue = GetDataPointValue(dataPoint, dataUnit, sample, assay, manualQcState);
                    // Centers the value on the assay median, multiplies by the scale factor and
                    // clamps the result to [-1, 1]. Example: raw 5, median 3 and factor 0.25 give
                    // 0.5, while raw 10 gives 1.75, clamped to 1. A NaN value stays NaN, because
                    // Math.Min and Math.Max return NaN for a NaN argument.
                    var intensityValue = Math.Max(-1, Math.Min(1, (rawValue - medianValue) * scaleValue));
                    // sampleOffset holds the number of samples from earlier plates, so the index
                    // is global across plates.
                    var resultIndex = sampleOffset + sampleIndex;
                    var x = AssayOnY ? assayIndex : resultIndex;
                    var y = AssayOnY ? resultIndex : assayIndex;
                    rawValues[x, y] = rawValue;
                    result[x, y] = intensityValue;
                    sampleIndex++;
                }

                assayIndex++;
            }

            sampleOffset += sampleCount;
        }

        return (result, rawValues, plateNames);
    }

    /// <summary>
    ///     Initializes the result arrays and sample names array with appropriate dimensions
    /// </summary>
    private static (double[,] result, double[,] rawValues, string[] plateNames) InitializeResultArrays(int assayCount, int sampleCount, bool assayOnY)
    {
        var x = assayOnY ? assayCount : sampleCount;
        var y = assayOnY ? sampleCount : assayCount;

        var result = new double[x, y];
        var rawValues = new double[x, y];
        var plateNames = new string[sampleCount];

        // Fill with NaN values
        var xDimension = assayOnY ? assayCount : sampleCount;
        var yDimension = assayOnY ? sampleCount : assayCount;
        // Every cell starts as NaN, so a value that is never filled reads as missing rather than
        // as zero.
        for (var i = 0; i < xDimension; i++)
        for (var j = 0; j < yDimension; j++)
        {
            result[i, j] = double.NaN;
            rawValues[i, j] = double.NaN;
        }

        return (rawValues, result, plateNames);
    }

    // Method to get a data point value
    private static double GetDataPointValue(DataPoint dataPoint, DisplayType type, Sample sample, Assay assay, ManualQcState manualQcState)
    {
        // NpxValue and Quantified are read directly from the data point; CtValue is adjusted using
        // the sample, assay and plate QC state.
        return type switch
        {
            DisplayType.NpxValue => dataPoint.NpxValue,
            DisplayType.CtValue => dataPoint.CtQcModified(sample, assay, manualQcState),
            DisplayType.Quantified => dataPoint.QuantifiedValue
        };
    }

    /// <summary>
    /// Delegates the ordering to Helper; ToRawIntensity calls this only with Chip order.
    /// </summary>
    private static List<Sample> GetSortedSamples(HeatmapSortOrder sortOrder, Plate plate, ProductType productType)
    {
        return sortOrder switch
        {
            HeatmapSortOrder.Row => Helper.SortByRow(plate),
            HeatmapSortOrder.Column => Helper.SortByColumn(plate),
            HeatmapSortOrder.Chip => Helper.SortByChip(plate, productType)
        };
    }

    /// <summary>
    /// Orders the panel's assays by chip order for the product type; this order sets the assay axis
    /// in raw mode.
    /// </summary>
    private static List<Assay> GetChipOrderSortedAssays(Panel panel, ProductType productType)
    {
        return panel.Assays.SortByChipOrder(productType);
    }
}
