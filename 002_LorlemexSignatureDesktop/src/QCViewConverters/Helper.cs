/*
 * Static helpers for the QC views that classify a data point (outside quantification limits, below
 * LOD, missing, auto-failed), turn numbers into display text, and order a plate's samples and
 * assays. All formatting goes through ToDisplayValue, and the sort helpers return new lists.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Lorlemex.Signature.Desktop.QCViewConverters
{
    public static class Helper
    {
        /// <summary>
        /// A NaN in either limit counts as outside. Otherwise NpxPcNorm must lie within [LqlNpx,
        /// Uloq]: with limits 1.0 and 10.0, a value of 0.5 gives true and 5.0 gives false.
        /// </summary>
        public static bool OutsideLoq(DataPoint d, Assay assay) =>
            double.IsNaN(assay.Uloq) || double.IsNaN(d.LqlNpx) || 
            d.NpxPcNorm < d.LqlNpx || d.NpxPcNorm > assay.Uloq;
        /// <summary>
        /// When BelowLod returns null (unknown), the point is reported as not below LOD.
        /// </summary>
        public static bool LessThanLod(DataPoint d) => d.BelowLod() ?? false;
        public static bool IsMissing(this DataPoint d) => double.IsNaN(d.NpxValue);
        public static bool IsAutoFailed(this DataPoint d) => d.DataPointQcFail.HasFlag(DataPointQcFail.QcDataPointInstrumentFail) || d.DataPointQcFail.HasFlag(DataPointQcFail.QcDataPointValue999);

        /// <summary>
        /// Only the Ct path honours the 999 flag. Any other DisplayType throws
        /// SwitchExpressionException.
        /// </summary>
        public static string DataToDisplay(DataPoint dataPoint, DisplayType displayType, bool isDataPoint999Fail) =>
            displayType switch
            {
                DisplayType.NpxValue => ToDisplayValue(dataPoint.NpxValue),
                DisplayType.CtValue => ToDisplayValue(dataPoint.CtRaw, isDataPoint999Fail),
                DisplayType.Quantified => ToDisplayValue(dataPoint.QuantifiedValue),
                _ => throw new SwitchExpressionException(displayType)
            };

        public static string CtToDisplay(this DataPoint dataPoint) 
        {
            bool isDataPoint999Fail = dataPoint.DataPointQcFail.HasFlag(DataPointQcFail.QcDataPointValue999);
            return ToDisplayValue(dataPoint.CtRaw, isDataPoint999Fail);
        }

        public static List<Sample> SortByColumn(this Plate plate)
        {
            // Keys are column-major positions, so enumeration yields the samples column by column.
            // A later sample with the same key overwrites an earlier one.
            var sortedList = new SortedList<int, Sample>();
            foreach (var sample in plate.Samples)
            {
                int row = sample.WellIndex.Value - 1; // WellIndex starts at 1, so shift it to 0
                // Example: index Columns+1 gives row = Columns and key 0 * Rows + 1 = 1. It
                // therefore comes after well 1 (key 0) and before well 2 (key Rows).
                int wellIndexRowMajorOrdering = ((row % WellIndex.Columns) * WellIndex.Rows) + (row / WellIndex.Columns); // % and / are based on A1 orientation
                sortedList[wellIndexRowMajorOrdering] = sample;
            }
            return sortedList.Select(s => s.Value).ToList();
        }

        public static List<Sample> SortByRow(Plate plate)
        {
            return plate.Samples.OrderBy(s => s.WellIndex.Value).ToList();
        }

        public static List<Sample> SortByChip(Plate plate, ProductType productType)
        {
            // Target96 orders inlets ascending and every other product type descending, matching
            // SortByChipOrder.
            if (productType == ProductType.Target96)
                return plate.Samples.OrderBy(s => s.IfcInletChipOrder.Value.Value).ToList();
            else
                return plate.Samples.OrderByDescending(s => s.IfcInletChipOrder.Value.Value).ToList();
        }

        /// <summary>
        /// Assays in the order of their chip inlets, in the same direction as SortByChip orders the
        /// samples.
        /// </summary>
        public static List<Assay> SortByChipOrder(this List<Assay> assays, ProductType productType) =>
            productType == ProductType.Target96
                ? assays.OrderBy(a => a.Index).ToList()
                : assays.OrderByDescending(a => a.Index).ToList();

        public static string ToDisplayValue(double d, bool ctMissing = false)
        {
            // ctMissing forces the placeholder even for a valid number, which hides a 999-flagged
            // Ct.
            if (double.IsNaN(d) || ctMissing)
                return "No data";
            return d.ToString("F", Lorlemex.Signature.Common.Formats.NumberFormatInfoSignature());
        }
    }
}
