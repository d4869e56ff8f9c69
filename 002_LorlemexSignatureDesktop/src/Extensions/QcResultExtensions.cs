/*
 * Turns a QcResult into a flat list of QcCriterion rows for a review view. GenerateQcCriteria
 * picks run-level rows, assay-level rows, or both. The run-level list starts with six fixed rows
 * whose status is Warning or Pass depending on RunQcStatus flags. Replicate-count rows follow,
 * added only for flags that are set. Assay-level rows come from the per-assay warn and fail flag
 * dictionaries, one row per flagged control type. Each builder reads its values from QcResult
 * lookups keyed by the assay and the flagged control type, so those entries must exist for every
 * flagged combination.
 */
using System.Runtime.InteropServices;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.DataModel;

namespace Lorlemex.Signature.Desktop.Extensions;

/// <summary>
/// Builds the QC review criteria shown for a plate run. Run-level criteria come from RunQcStatus
/// flags, assay-level ones from the per-assay warn and fail dictionaries keyed by LorlemexId.
/// </summary>
public static class QcResultExtensions
{
    [Obsolete("Only use this method till Qc harmonized")]
    public static IEnumerable<QcCriterion> GenerateQcCriteria(this QcResult qcResult, QcResultType resultType)
    {
#pragma warning disable IDE0072 // Add missing cases - default is all other types are not applicable for Qc result
        // Any resultType other than RunQc, AssayQc or Both returns null rather than an empty
        // sequence, so callers must handle null.
        switch (resultType)
        {
            case QcResultType.RunQc:
                return RunQcCriteria(qcResult);
            case QcResultType.AssayQc:
                return AssayQcCriteria(qcResult);
            case QcResultType.Both:
                // For Both, all run rows come before all assay rows.
                var run = RunQcCriteria(qcResult);
                var assay = AssayQcCriteria(qcResult);

                var concat = new List<QcCriterion>(run.Count + assay.Count);
                // AsSpan only covers the list's Count, not its capacity, so the count is set to
                // the full total first. Without this the destination span would be empty and the
                // copies would fail. For example, 8 run rows and 5 assay rows give Count 13.
                CollectionsMarshal.SetCount(concat, run.Count + assay.Count);
                var s = CollectionsMarshal.AsSpan(concat);
                var pos = 0;
                // With 8 run rows, these land in slots 0 to 7 and pos becomes 8.
                var span = CollectionsMarshal.AsSpan(run);
                span.CopyTo(s.Slice(pos, span.Length));
                pos += span.Length;
                // The assay rows fill the remaining slots, 8 to 12 in the example above.
                span = CollectionsMarshal.AsSpan(assay);
                span.CopyTo(s.Slice(pos, span.Length));
                pos += span.Length;

                return concat;

            default: return null;
#pragma warning restore IDE0072 // Add missing cases
        }
    }

    /// <summary>
    /// Row order is fixed. First come the six always-present rows, then flagged sample-control
    /// replicate rows, then the negative-control row, then flagged plate-control replicate rows.
    /// </summary>
    private static List<QcCriterion> RunQcCriteria(this QcResult qcResult)
    {
        var criteria = new List<QcCriterion>
        {
            qcResult.QcRunFlaggedSamples(),
            qcResult.QcRunFlaggedAssays(),
            qcResult.QcRunMadIncSamples(),
            qcResult.QcRunMadDetSamples(),
            qcResult.QcRunMadIncCtrlStrip(),
            qcResult.QcRunMadDetCtrlStrip(),
        };

        // Each mapping whose Status flag is set in RunQcStatus adds one row for its control type.
        // The order of the mapping table decides the row order.
        criteria.AddRange(
            QcStatusMappings.QcRunValidRepScMappings
                .Where(m => qcResult.RunQcStatus.HasFlag(m.Status))
                .Select(m => qcResult.QcRunValidRepSc(m.ControlType)));
        // The negative-control replicate row exists only when its warn flag is set. Unlike the
        // mapped rows, there is no per-type table here.
        if (qcResult.RunQcStatus.HasFlag(RunQcWarn.QcRunValidRepNc))
        {
            criteria.Add(qcResult.QcRunValidRepNc());
        }

        criteria.AddRange(
            QcStatusMappings.QcRunValidRepPcMappings
                .Where(m => qcResult.RunQcStatus.HasFlag(m.Status))
                .Select(m => qcResult.QcRunValidRepPc(m.ControlType)));
        return criteria;
    }

    /// <summary>
    /// Rows are grouped per assay in Panel.Assays order. An assay with no entry in either the warn
    /// or the fail dictionary adds nothing.
    /// </summary>
    private static List<QcCriterion> AssayQcCriteria(this QcResult qcResult)
    {
        var criteria = new List<QcCriterion>();
        foreach (var assay in qcResult.Panel.Assays)
        {
            // Warn-based rows for an assay come in this order: sample-control replicates,
            // sample-control CV, sample-control accuracy, negative-control replicates, then
            // plate-control CV.
            if (qcResult.AssayQcWarn.TryGetValue(assay.LorlemexId, out var assayQcWarn))
            {
                criteria.AddRange(
                    QcStatusMappings.QcAssayValidRepScMappings
                        .Where(m => assayQcWarn.HasFlag(m.Status))
                        .Select(m => qcResult.QcAssayValidRepSc(assay, m.ControlType)));
                criteria.AddRange(
                    QcStatusMappings.QcAssayCvScMappings
                        .Where(m => assayQcWarn.HasFlag(m.Status))
                        .Select(m => qcResult.QcAssayCvSc(assay, m.ControlType)));
                criteria.AddRange(
                    QcStatusMappings.QcAssayAccuracyScMappings
                        .Where(m => assayQcWarn.HasFlag(m.Status))
                        .Select(m => qcResult.QcAssayAccuracySc(assay, m.ControlType)));

                if (assayQcWarn.HasFlag(AssayQcWarn.QcAssayValidRepNc))
                {
                    criteria.Add(qcResult.QcAssayValidRepNc(assay));
                }

                criteria.AddRange(
                    QcStatusMappings.QcAssayCvPcMappings
                        .Where(m => assayQcWarn.HasFlag(m.Status))
                        .Select(m => qcResult.QcAssayCvPc(assay, m.ControlType)));
            }

            // The fail dictionary only produces plate-control replicate rows, which are the only
            // assay rows built with Status.Failed. They follow that assay's warn rows.
            if (qcResult.AssayQcFail.TryGetValue(assay.LorlemexId, out var assayQcFail))
            {
                criteria.AddRange(
                    QcStatusMappings.QcAssayValidRepPcMappings
                        .Where(m => assayQcFail.HasFlag(m.Status))
                        .Select(m => qcResult.QcAssayValidRepPc(assay, m.ControlType)));
            }
        }

        return criteria;
    }

    /// <summary>
    /// The status is never Failed here. The row shows Warning when the flag is set and Pass
    /// otherwise.
    /// </summary>
    private static QcCriterion QcRunFlaggedSamples(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Type = typeof(int),
            Name = "Number of warned/failed Samples",
            Recommended = qcResult.WarnedOrFailedSampleThreshold,
            Result = qcResult.WarnedOrFailedSampleCount,
            Status = qcResult.RunQcStatus.HasFlag(RunQcWarn.QcRunFlaggedSamples)
                ? Status.Warning : Status.Pass,
        };
    }

    /// <summary>
    /// Same Warning-or-Pass rule as the sample count, using the assay count, its threshold and its
    /// own flag.
    /// </summary>
    private static QcCriterion QcRunFlaggedAssays(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Name = "Number of warned/failed assays",
            Recommended = qcResult.WarnedOrFailedAssaysThreshold,
            Result = qcResult.WarnedOrFailedAssaysCount,
            Status = qcResult.RunQcStatus.HasFlag(RunQcWarn.QcRunFlaggedAssays)
                ? Status.Warning : Status.Pass,
        };
    }

    /// <summary>
    /// The median absolute deviation is rounded to two decimals with Math.Round's default
    /// midpoint-to-even rule, so 0.1234 shows as 0.12.
    /// </summary>
    private static QcCriterion QcRunMadIncSamples(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Name = "Inc Ctrl 1 Samples",
            Recommended = QcLimits.MedianAbsoluteDeviationCustomerSamplesThreshold,
            DescriptionShort = "Median absolute deviation",
            Result = Math.Round(qcResult.IncCtrlMedianAbsoluteDeviationCustomerSamples, 2),
            Status = qcResult.RunQcStatus.HasFlag(
                RunQcWarn.QcRunMadIncSamples)
                ? Status.Warning : Status.Pass,
        };
    }

    /// <summary>
    /// Shares the customer-samples threshold with the Inc Ctrl row above, but reads the Det Ctrl
    /// deviation and its own flag.
    /// </summary>
    private static QcCriterion QcRunMadDetSamples(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Name = "Det Ctrl Samples",
            Recommended = QcLimits.MedianAbsoluteDeviationCustomerSamplesThreshold,
            DescriptionShort = "Median absolute deviation",
            Result = Math.Round(qcResult.DetCtrlMedianAbsoluteDeviationCustomerSamples, 2),
            Status = qcResult.RunQcStatus.HasFlag(
                RunQcWarn.QcRunMadDetSamples)
                ? Status.Warning : Status.Pass,
        };
    }

    /// <summary>
    /// The external-control rows compare against the control-samples threshold instead of the
    /// customer-samples one.
    /// </summary>
    private static QcCriterion QcRunMadIncCtrlStrip(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Name = "Inc Ctrl 1 External Controls",
            Recommended = QcLimits.MedianAbsoluteDeviationControlSamplesThreshold,
            DescriptionShort = "Median absolute deviation",
            Result = Math.Round(qcResult.IncCtrlMedianAbsoluteDeviationControlSamples, 2),
            Status = qcResult.RunQcStatus.HasFlag(
                RunQcWarn.QcRunMadIncCtrlStrip)
                ? Status.Warning : Status.Pass,
        };
    }

    /// <summary>
    /// Reads the Det Ctrl deviation for the control samples and is flagged by QcRunMadDetCtrlStrip.
    /// </summary>
    private static QcCriterion QcRunMadDetCtrlStrip(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Name = "Det Ctrl External Controls",
            Recommended = QcLimits.MedianAbsoluteDeviationControlSamplesThreshold,
            DescriptionShort = "Median absolute deviation",
            Result = Math.Round(qcResult.DetCtrlMedianAbsoluteDeviationControlSamples, 2),
            Status = qcResult.RunQcStatus.HasFlag(
                RunQcWarn.QcRunMadDetCtrlStrip)
                ? Status.Warning : Status.Pass,
        };
    }

    /// <summary>
    /// This is only reached for control types whose flag is set, so the status is always Warning.
    /// The label is localized through the panel's product type, and the count is looked up by
    /// scType.
    /// </summary>
    private static QcCriterion QcRunValidRepSc(this QcResult qcResult, SampleControlType scType)
    {
        var localizedSampleControlString = SampleTypes.FromSampleControlType(scType, qcResult.Panel.ProductType)
            .GetDisplayName();
        return new QcCriterion
        {
            Name = "Number of " + localizedSampleControlString,
            PrefixRecommendedValue = "≥",
            Recommended = QcLimits.MinimumNumberOfSampleControlReplicates,
            DescriptionShort = "Too few valid replicates of " + localizedSampleControlString,
            Result = qcResult.SampleControlCount[scType],
            Status = Status.Warning,
        };
    }

    /// <summary>
    /// The label comes straight from SampleType.NegCtrl, with no product-type lookup, and the
    /// result is the single run-wide negative-control count.
    /// </summary>
    private static QcCriterion QcRunValidRepNc(this QcResult qcResult)
    {
        return new QcCriterion
        {
            Type = typeof(int),
            Name = "Number of " + SampleType.NegCtrl.GetDisplayName(),
            PrefixRecommendedValue = "≥",
            Recommended = QcLimits.MinimumNumberOfNegativeControlReplicates,
            DescriptionShort = "Too few valid replicates of " + SampleType.NegCtrl.GetDisplayName(),
            Result = qcResult.NegativeControlCount,
            Status = Status.Warning,
        };
    }

    /// <summary>
    /// Mirrors the sample-control row, but converts a NormalizerType and reads the plate-control
    /// count for it.
    /// </summary>
    private static QcCriterion QcRunValidRepPc(this QcResult qcResult, NormalizerType pcType)
    {
        var localizedSampleControlString = SampleTypes.FromNormalizerType(pcType, qcResult.Panel.ProductType)
            .GetDisplayName();
        return new QcCriterion
        {
            Name = "Number of " + localizedSampleControlString,
            PrefixRecommendedValue = "≥",
            Recommended = QcLimits.MinimumNumberOfPlateControlReplicates,
            Result = qcResult.PlateControlCount[pcType],
            DescriptionShort = "Too few valid replicates of " + localizedSampleControlString,
            Status = Status.Warning,
        };
    }

    /// <summary>
    /// A null assay DisplayName becomes an empty Name. The valid-replicate count is looked up by
    /// the (assay, control type) pair.
    /// </summary>
    private static QcCriterion QcAssayValidRepSc(this QcResult qcResult, Assay assay, SampleControlType scType)
    {
        var localizedSampleControlString = SampleTypes.FromSampleControlType(scType, qcResult.Panel.ProductType)
            .GetDisplayName();
        return new QcCriterion
        {
            Name = assay.DisplayName ?? "",
            Recommended = QcLimits.AssayMinimumNumberOfSampleControlReplicates,
            Result = qcResult.ValidSampleControlReplicates[(assay, scType)],
            PrefixRecommendedValue = "≥",
            DescriptionShort = "Too few valid " + localizedSampleControlString + " replicates",
            Status = Status.Warning,
        };
    }

    /// <summary>
    /// Both the threshold and the measured %CV are rounded to two decimals, so the row compares the
    /// values as displayed.
    /// </summary>
    private static QcCriterion QcAssayCvSc(this QcResult qcResult, Assay assay, SampleControlType scType)
    {
        var localizedSampleControlString = SampleTypes.FromSampleControlType(scType, qcResult.Panel.ProductType)
            .GetDisplayName();
        return new QcCriterion
        {
            DescriptionShort = "%CV above threshold for " + localizedSampleControlString,
            Name = assay.DisplayName ?? "",
            Recommended = Math.Round(qcResult.SampleControlCvThreshold[(assay, scType)], 2),
            Result = Math.Round(qcResult.SampleControlCv[(assay, scType)], 2),
            Status = Status.Warning,
        };
    }

    private static QcCriterion QcAssayAccuracySc(this QcResult qcResult, Assay assay, SampleControlType scType)
    {
        var localizedSampleControlString = SampleTypes.FromSampleControlType(scType, qcResult.Panel.ProductType)
            .GetDisplayName();
        // All three lookups use the same (assay, control type) key. The accuracy is a percentage
        // that gets turned back into a concentration: median 50 with accuracy -12 gives -12 / 100
        // * 50 + 50 = 44. Recommended shows 50, and the description reads "50.00 ±" followed by
        // the threshold and a percent sign.
        var accuracyResult = qcResult.SampleControlAccuracy[(assay, scType)];
        var medianConcResult = qcResult.SampleControlMedianConcentration[(assay, scType)];
        var accuracyThreshold = qcResult.SampleControlAccuracyThreshold[(assay, scType)];

        // patch recommended value as threshold, maybe the overview should show ranges
        return new QcCriterion
        {
            PrefixRecommendedValue = "",
            PostfixRecommendedValue = assay.Unit,
            PostfixResult = assay.Unit,

            Type = typeof(double),
            Name = assay.DisplayName,
            Recommended = Math.Round(medianConcResult, 2),
            Result = Math.Round((accuracyResult / 100 * medianConcResult) + medianConcResult, 2),
            DescriptionShort =
                $"Accuracy out of specifications for {localizedSampleControlString}: {medianConcResult:0.00} ±{accuracyThreshold}%",
            Status = Status.Warning,
        };
    }

    /// <summary>
    /// The negative-control count is keyed by assay alone, not by an (assay, control type) pair.
    /// </summary>
    private static QcCriterion QcAssayValidRepNc(this QcResult qcResult, Assay assay)
    {
        return new QcCriterion
        {
            DescriptionShort = "Too few valid " + SampleType.NegCtrl.GetDisplayName() + " replicates",
            Name = assay.DisplayName ?? "",
            PrefixRecommendedValue = "≥",
            Recommended = QcLimits.AssayMinimumNumberOfNegativeControlReplicates,
            Result = qcResult.ValidNegativeControlReplicates[assay],
            Status = Status.Warning,
        };
    }

    /// <summary>
    /// Assay DisplayName is used as is, without the empty-string fallback used elsewhere. The
    /// status is Failed because only the fail dictionary leads here.
    /// </summary>
    private static QcCriterion QcAssayValidRepPc(this QcResult qcResult, Assay assay, NormalizerType pcType)
    {
        var localizedSampleControlString = SampleTypes.FromNormalizerType(pcType, qcResult.Panel.ProductType)
            .GetDisplayName();
        return new QcCriterion
        {
            Type = typeof(int),
            Name = assay.DisplayName,
            Recommended = QcLimits.AssayMinimumNumberOfPlateControlReplicates,
            PrefixRecommendedValue = "≥",
            Result = qcResult.ValidPlateControlReplicates[(assay, pcType)],
            DescriptionShort = "Too few valid " + localizedSampleControlString + " replicates",
            Status = Status.Failed,
        };
    }

    /// <summary>
    /// Same rounding as the sample-control CV row, but reading the plate-control CV and threshold
    /// for the normalizer type.
    /// </summary>
    private static QcCriterion QcAssayCvPc(this QcResult qcResult, Assay assay, NormalizerType pcType)
    {
        var localizedSampleControlString = SampleTypes.FromNormalizerType(pcType, qcResult.Panel.ProductType)
            .GetDisplayName();
        return new QcCriterion
        {
            DescriptionShort = "%CV above threshold for " + localizedSampleControlString,
            Name = assay.DisplayName ?? "",
            Recommended = Math.Round(qcResult.PlateControlCvThreshold[(assay, pcType)], 2),
            Result = Math.Round(qcResult.PlateControlCv[(assay, pcType)], 2),
            Status = Status.Warning,
        };
    }
}
