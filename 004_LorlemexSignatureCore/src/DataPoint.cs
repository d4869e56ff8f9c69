/*
 * Holds one assay's measurement: raw and capped Ct, NPX and its normalized forms, and QC state.
 * Setting NpxValue recomputes QuantifiedValue through Statistics.Calculate4Pl when the assay has a
 * normalizer in use. The extension methods check for NaN per display type, blank Ct under manual
 * or data point QC failure, fill LOD and LQL from per-assay dictionaries, compare NPX with
 * thresholds, wipe derived values after a QC failure and clamp NPX to the plate LOD for ANOVA.
 */
using Lorlemex.Signature.Common.domain.enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Core
{
    public class DataPoint
    {
        private double _npxValue = double.NaN;
        public double NpxValue
        {
            get => _npxValue;
            set
            {
                _npxValue = value;
                // Both casts assume the concrete Assay type; any other AssayBase subtype throws
                // InvalidCastException here.
                if (Assay != null && ((Assay)Assay).NormalizerContext.Normalizers.Any(n => n.Use))
                {
                    QuantifiedValue = Statistics.Calculate4Pl(_npxValue, (Assay)Assay);
                }
            }
        }
        public double NpxPcNorm { get; set; }
        public double NpxIntNorm { get; set; }
        public double LqlNpx { get; set; }
        public double LodPcNorm { get; set; }
        public AssayBase Assay { get; set; }
        public double QuantifiedValue { get; set; } = double.NaN;
        public double CtRaw { get; init; }
        public double CtCap { get; set; }

        /// <summary>
        /// NPX is a log2 scale, so an NPX of 3 gives 8 and a NaN NPX stays NaN.
        /// </summary>
        public double LinearNpxValue => Math.Pow(2, NpxValue);
        public DataPointQcFail DataPointQcFail { get; set; }
        public CtQcStatus CtQcStatus { get; set; }
        public QualityResult QualityResult { get; init; }
        public double ExtNorm { get; set; }
        public double PcNorm { get; set; }
    }

    public static class DatapointExtention
    {
        /// <summary>
        /// Any display type not listed throws, including ones GetAnovaValue accepts.
        /// </summary>
        public static bool IsNaN(this DataPoint dataPoint, DisplayType displayType) => displayType switch
        {
            DisplayType.NpxValue => double.IsNaN(dataPoint.NpxValue),
            DisplayType.Quantified => double.IsNaN(dataPoint.QuantifiedValue),
            DisplayType.CtValue => double.IsNaN(dataPoint.CtRaw),
            DisplayType.CtCapValue => double.IsNaN(dataPoint.CtCap),
            DisplayType.NpxLinear => double.IsNaN(dataPoint.LinearNpxValue),
            _ => throw new NotSupportedException($"Display type {displayType} not supported")
        };

        public static double CtQcModified(this DataPoint dataPoint, Sample sample, Assay assay, ManualQcState state)
        {
            if (state.IsSampleFailed(sample.WellIndex))                  
            {
                return double.NaN;
            }
            if (state.IsAssayFailed(assay.LorlemexId))
            {
                return double.NaN;
            }
            // Relies on enum ordering: any value numerically above Pass counts as failed.
            if (dataPoint.DataPointQcFail > DataPointQcFail.Pass)
            {
                return double.NaN;
            }
            return dataPoint.CtRaw;
        }

        /// <summary>
        /// A missing assay key yields NaN, which makes BelowLod return null rather than false.
        /// </summary>
        public static void SetLodPcNorm(this DataPoint dp, Dictionary<LorlemexId, double> lodPcNorm) => 
            dp.LodPcNorm = lodPcNorm.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);

        public static void SetLql(this DataPoint dp, Dictionary<LorlemexId, double> lql) =>
            dp.LqlNpx = lql.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);

        /// <summary>
        /// Null means unknown; with NpxPcNorm 1.2 and LodPcNorm 1.5 the result is true.
        /// </summary>
        public static bool? BelowLod(this DataPoint dp) => double.IsNaN(dp.NpxPcNorm) || double.IsNaN(dp.LodPcNorm) ? null : dp.NpxPcNorm < dp.LodPcNorm;
        public static bool? AboveUloq(this DataPoint dp) => double.IsNaN(dp.NpxPcNorm) || double.IsNaN(((Assay)dp.Assay).Uloq) ? null : dp.NpxPcNorm > ((Assay)dp.Assay).Uloq;
        public static bool? BelowLql(this DataPoint dp) => double.IsNaN(dp.NpxPcNorm) || double.IsNaN(dp.LqlNpx) ? null : dp.NpxPcNorm < dp.LqlNpx;

        public static void QcConsequences(this DataPoint dp)
        {
            dp.ExtNorm = double.NaN;
            dp.PcNorm = double.NaN;
            // The setter may run Calculate4Pl on NaN, but QuantifiedValue is cleared afterwards,
            // so this order keeps the final value NaN.
            dp.NpxValue = double.NaN;
            dp.NpxPcNorm = double.NaN;
            dp.NpxIntNorm = double.NaN;
            dp.QuantifiedValue = double.NaN;
        }


        public static double GetAnovaValue(this DataPoint dp, DisplayType displayType, Plate plate)
        {
            if (displayType == DisplayType.CtValue)
            {
                return dp.CtRaw;
            }
            else if (displayType == DisplayType.NpxValue)
            {
                var lod = plate.Lod.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);
                if (double.IsNaN(dp.NpxValue) || double.IsNaN(lod))
                {
                    return double.NaN;
                }
                // NPX below LOD is raised to LOD, so 0.8 with LOD 1.5 returns 1.5; Ct values are
                // returned unclamped.
                return dp.NpxValue >= lod ? dp.NpxValue : lod;
            }
            throw new ArgumentException($"Invalid display type: {displayType}");
        } 
    }
}
