/*
 * Turns a QC criterion into the QcResultInfo row shown in the sample QC view, formatting its
 * result and recommended values by the criterion's Type and adding optional prefix and postfix
 * text.
 */
using Lorlemex.Signature.Desktop.Models;
using System;
using System.Globalization;
using Lorlemex.Signature.Core;

namespace Lorlemex.Signature.Desktop.QCViewConverters.SampleQc
{
    public static class Converter
    {
        /// <summary>
        /// An empty prefix or postfix adds no space, and Trim strips the edges. For example, a
        /// double result of 3.14159 with postfix "%" gives "3.14 %". A status other than Failed,
        /// Warning or Pass leaves all three flags false.
        /// </summary>
        public static QcResultInfo ToQcResultInfo(this QcCriterion qcCriterion)
        {
            return new QcResultInfo()
            {
                QcResultHeader = qcCriterion.Name,
                QcResultName = qcCriterion.DescriptionShort,
                Result = (FormattedResult(qcCriterion) + (string.IsNullOrEmpty(qcCriterion.PostfixResult) ? "" : " " + qcCriterion.PostfixResult)).Trim(),
                Recommended = ((string.IsNullOrEmpty(qcCriterion.PrefixRecommendedValue) ? "" : qcCriterion.PrefixRecommendedValue + " ") + FormattedRecommended(qcCriterion) + (string.IsNullOrEmpty(qcCriterion.PostfixRecommendedValue) ? "" : " " + qcCriterion.PostfixRecommendedValue)).Trim(),
                Failed = qcCriterion.Status == Status.Failed,
                Warned = qcCriterion.Status == Status.Warning,
                Pass = qcCriterion.Status == Status.Pass,
            };
        }

        private static string FormattedResult(QcCriterion qcCriterion)
        {
            // Int criteria round with format "0". Double criteria get two invariant-culture
            // decimals, with NaN spelled out. Any other Type falls back to the invariant default.
            if (qcCriterion.Type == typeof(int))
            {
                return qcCriterion.Result.ToString("0");
            }

            if (qcCriterion.Type == typeof(double))
            {
                return double.IsNaN(qcCriterion.Result) ? "NaN" : qcCriterion.Result.ToString("F2", CultureInfo.InvariantCulture);
            }

            return qcCriterion.Result.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Applies the same Type-based rules as FormattedResult to the recommended value.
        /// </summary>
        private static string FormattedRecommended(QcCriterion qcCriterion)
        {
            if (qcCriterion.Type == typeof(int))
            {
                return qcCriterion.Recommended.ToString("0");
            }

            if (qcCriterion.Type == typeof(double))
            {
                return double.IsNaN(qcCriterion.Recommended) ? "NaN" : qcCriterion.Recommended.ToString("F2", CultureInfo.InvariantCulture);
            }

            return qcCriterion.Recommended.ToString(CultureInfo.InvariantCulture);
        }
    }
}
