/*
 * Statistical helpers for assay data: an inverse of the four-parameter logistic curve, median and
 * accuracy of concentrations, sample standard deviation, and one-way ANOVA. PlateAnova and Anova
 * group passing values from valid customer samples by plate, by well row or by well column, drop
 * empty groups and pass the groups to Anova(List<List<double>>). That method gets the F statistic
 * and degrees of freedom from Fstat and turns them into an upper-tail p-value through QF, PF,
 * BetaInc, BetaIncCf and LogGamma.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core;

public class Statistics
{
    private const double EPSILON = 1e-10;

    /// <summary>
    /// The inner Pow evaluates C·(((A−D)/(y−D))−1)^(1/B) in log10 space, and that result is then
    /// used as an exponent of 10 and divided by 1000. When the ratio minus one is not positive,
    /// Log10 yields NaN or negative infinity.
    /// </summary>
    public static double Calculate4Pl(double npxValue, Assay assay)
    {
        var unCorrectedConcentration =
            Math.Pow(10,
                Math.Pow(10,
                    Math.Log10((assay.ParameterA - assay.ParameterD) / (npxValue - assay.ParameterD) - 1) / assay.ParameterB +
                    Math.Log10(assay.ParameterC))) / 1000;
       
        return unCorrectedConcentration;
    }

    public static double MedianConcentration(IEnumerable<DataPoint> dataPoints)
    {
        // An empty sequence gives NaN here, rather than the 0 that Median returns for no values.
        return !dataPoints.Any() ? double.NaN : dataPoints.Select(dp => dp.QuantifiedValue).Median();
    }

    public static double Accuracy(double mean, double targetValue)
    {
        // Returns the signed percent deviation: a mean of 110 against a target of 100 gives 10,
        // and a mean of 95 gives -5.
        return ((mean - targetValue) / targetValue) * 100;
    }

    public static double PlateAnova(IEnumerable<Plate> plates, Assay assay, DisplayType displayType)
    {
        var data = new List<List<double>>();
        var j = 0;

        foreach (var plate in plates)
        {
            // There is one group per plate, indexed by j, so groups line up with plates until
            // empty ones are removed below.
            data.Add([]);
            var allSamples = plate.Samples.Where(sample => sample.Type == SampleType.Sample && sample.IsValid);
            foreach (var sample in allSamples)
            {
                var sampleDataPoint = sample.DataPointForAssay(assay.LorlemexId);

                if (sampleDataPoint.CtQcStatus == CtQcStatus.Pass)
                {
                    data[j].AddIfNotNaN(DatapointExtention.GetAnovaValue(sampleDataPoint, displayType, plate));
                }
            }

            j++;
        }

        // Empty groups must be removed, because Fstat gives up on any empty group and Anova would
        // then return 0.0 instead of a p-value.
        data = data
            .Where(list => list.Count > 0)
            .ToList();

        if (data.Count == 0) // No valid data
        {
            return double.NaN;
        }

        var anovaResult = Anova(data);

        return anovaResult;
    }

    public static double Anova(IEnumerable<Plate> plates, Assay assay, AnovaType anovaType, DisplayType displayType)
    {
        var dataSet = new List<List<double>>();
        if (anovaType == AnovaType.Row)
        {
            // Groups are indexed by the 1-based well row minus one, so every row must lie between
            // 1 and WellIndex.Rows. Data from all plates is pooled into the same row groups.
            for (var i = 1; i <= WellIndex.Rows; i++)
            {
                dataSet.Add([]); // A-H (8 rows)
            }

            foreach (var plate in plates)
            {
                // Load data
                var allSamples = plate.Samples.Where(sample => sample.Type == SampleType.Sample && sample.IsValid);
                foreach (var sample in allSamples)
                {
                    var row = sample.WellIndex.Row;
                    var sampleDataPoint = sample.DataPointForAssay(assay.LorlemexId);

                    if (sampleDataPoint.CtQcStatus == CtQcStatus.Pass)
                    {
                        dataSet[row - 1].AddIfNotNaN(DatapointExtention.GetAnovaValue(sampleDataPoint, displayType, plate));
                    }
                }
            }
        }
        else if (anovaType == AnovaType.Column)
        {
            for (var i = 1; i <= WellIndex.Columns; i++)
            {
                dataSet.Add([]); // 1-12 (12 columns)
            }

            foreach (var plate in plates)
            {
                var allSamples = plate.Samples.Where(sample => sample.Type == SampleType.Sample && sample.IsValid);
                foreach (var sample in allSamples)
                {
                    // Values are pooled the same way by 1-based column. An anovaType other than
                    // Row or Column leaves dataSet empty, and the method returns NaN.
                    var column = sample.WellIndex.Column;
                    var sampleDataPoint = sample.DataPointForAssay(assay.LorlemexId);

                    if (sampleDataPoint.CtQcStatus == CtQcStatus.Pass)
                    {
                        dataSet[column - 1].AddIfNotNaN(DatapointExtention.GetAnovaValue(sampleDataPoint, displayType, plate));
                    }
                }
            }
        }

        dataSet = dataSet
            .Where(list => list.Count > 0)
            .ToList();

        if (dataSet.Count == 0) // No valid data
        {
            return double.NaN;
        }

        var anovaResult = Anova(dataSet);

        return anovaResult;
    }

    public static double StdDev(double[] values)
    {
        var valArr = values;

        if (valArr.Count() < 2)
            return double.NaN;

        var average = valArr.Average();
        var sumOfSquaresOfDifferences =
            valArr.Sum(val => Math.Pow(val - average, 2));
        // Divides by n−1: [2,4,4,4,5,5,7,9] has mean 5 and squared deviations summing to 32, so
        // the result is sqrt(32/7) ≈ 2.14.
        var sd = Math.Sqrt(sumOfSquaresOfDifferences / (valArr.Count() - 1));
        return sd;
    }

    public static double Anova(List<List<double>> data)
    {
        // A small p-value means the group means differ. 0.0 is also returned when Fstat finds no
        // groups or an empty one.
        var anovaResult = Fstat(data, out var df);
        if (df == null) return 0.0d;
        return QF(df[0], df[1], anovaResult);
    }

    /// <summary>
    /// Example: groups [1,2,3] and [4,5,6] have means 2 and 5 and a grand mean of 3.5. The between
    /// sum is 3·1.5²·2 = 13.5 over 1 df and the within sum is 4 over 4 df, so F = 13.5 with df
    /// (1,4).
    /// </summary>
    private static double Fstat(List<List<double>> data, out int[] df)
    {
        var k = data.Count;
        if (k == 0)
        {
            df = null;
            return 0.0;
        }

        var ns = new int[k];
        var nt = 0;
        for (var i = 0; i < k; ++i)
        {
            ns[i] = data[i].Count;
            nt += data[i].Count;
            if (data[i].Count == 0)
            {
                df = null;
                return 0.0;
            }
        }

        var xbarsArr = new double[k];
        var xbar = 0.0;
        for (var i = 0; i < k; ++i)
        {
            for (var j = 0; j < data[i].Count; ++j)
            {
                xbarsArr[i] += data[i][j];
                xbar += data[i][j];
            }

            xbarsArr[i] /= ns[i];
        }

        xbar /= nt;
        var ssbn = 0.0;
        for (var i = 0; i < k; ++i)
        {
            ssbn += ns[i] * (xbarsArr[i] - xbar) * (xbarsArr[i] - xbar);
        }

        // With a single group, k−1 is 0 and ssbn is 0, so msb and F become NaN.
        var msb = ssbn / (k - 1);
        var ssew = 0.0;
        for (var i = 0; i < k; ++i)
        {
            for (var j = 0; j < data[i].Count; ++j)
            {
                ssew += (data[i][j] - xbarsArr[i]) * (data[i][j] - xbarsArr[i]);
            }
        }

        // When every value equals its group mean, msw is 0 and is raised to EPSILON, which gives a
        // very large F instead of a division by zero.
        var msw = ssew / (nt - k);

        // Avoids dividing by zero
        msw = Math.Max(msw, EPSILON);
        df = new int[2];
        df[0] = k - 1; // Degrees of freedom between
        df[1] = nt - k; // Degrees of freedom within

        // Returns F statistic
        var anovaResult = msb / msw;

        return anovaResult;
    }
    
    private static double LogGamma(double z)
    {
        double[] COEFF =
        {
            1.000000000190015, 76.18009172947146, -86.50532032941678, 24.01409824083091,
            -1.231739572450155, 0.001208650973866179, -0.000005395239384953
        };
        double LOGROOT2PI = 0.9189385332046728;
        // Below 0.5 the reflection formula maps z to 1−z, so the series is only evaluated for
        // arguments of at least 0.5.
        if (z < 0.5)
        {
            return Math.Log(Math.PI / Math.Sin(Math.PI * z)) - LogGamma(1.0 - z);
        }
        else
        {
            var x = z - 1.0;
            var tmp = x + 5.5;
            var ser = COEFF[0];
            for (var i = 1; i < COEFF.Length; i++)
            {
                ser += COEFF[i] / (x + i);
            }

            return LOGROOT2PI + Math.Log(ser) - tmp + Math.Log(tmp) * (x + 0.5);
        }
    }

    /// <summary>
    /// Computes the regularized incomplete beta I_x(a,b): the prefactor x^a(1−x)^b/B(a,b) is formed
    /// from log-gammas and then multiplied by a continued fraction.
    /// </summary>
    private static double BetaInc(double a, double b, double x)
    {
        double beta;
        if (x == 0.0 || x == 1.0)
        {
            beta = 0.0;
        }
        else
        {
            beta = Math.Exp(LogGamma(a + b) - LogGamma(a) - LogGamma(b) + a * Math.Log(x) + b * Math.Log(1 - x));
        }

        // The continued fraction converges quickly only below (a+1)/(a+b+2); above that point the
        // symmetry I_x(a,b) = 1 − I_{1−x}(b,a) is used. At x = 0 the result is 0 and at x = 1 it
        // is 1, because the prefactor is set to 0.
        if (x < ((a + 1) / (a + b + 2)))
        {
            var cf = BetaIncCf(a, b, x);
            if (!double.IsNaN(cf))
            {
                return (beta * cf / a);
            }
            else
            {
                return double.NaN;
            }
        }
        else
        {
            var cf = BetaIncCf(b, a, 1 - x);
            if (!double.IsNaN(cf))
            {
                return 1 - (beta * cf / b);
            }
            else
            {
                return double.NaN;
            }
        }
    }

    /// <summary>
    /// Evaluates the continued fraction by the modified Lentz method, with an even and an odd term
    /// per iteration; fpmin keeps c and d away from zero.
    /// </summary>
    private static double BetaIncCf(double a, double b, double x)
    {
        var MAX_ITERATES = 100;
        var EPS = 0.0000003;
        var fpmin = 1e-30;
        int m;
        double m2;
        double aa, c, d, del, h, qab, qam, qap;
        qab = a + b;
        qap = a + 1.0;
        qam = a - 1.0;
        c = 1.0;
        d = 1.0 - qab * x / qap;
        if (Math.Abs(d) < fpmin)
        {
            d = fpmin;
        }

        d = 1.0 / d;
        h = d;
        for (m = 1; m <= MAX_ITERATES; m++)
        {
            m2 = 2 * m;
            aa = m * (b - m) * x / ((qam + m2) * (a + m2));
            d = 1.0 + aa * d;
            if (Math.Abs(d) < fpmin)
            {
                d = fpmin;
            }

            c = 1.0 + aa / c;
            if (Math.Abs(c) < fpmin)
            {
                c = fpmin;
            }

            d = 1.0 / d;
            h *= d * c;
            aa = -(a + m) * (qab + m) * x / ((a + m2) * (qap + m2));

            d = 1.0 + aa * d;
            if (Math.Abs(d) < fpmin)
            {
                d = fpmin;
            }

            c = 1.0 + aa / c;
            if (Math.Abs(c) < fpmin)
            {
                c = fpmin;
            }

            d = 1.0 / d;
            del = d * c;
            h *= del;
            // The loop stops when the latest factor del is within EPS of 1.
            if (Math.Abs(del - 1.0) < EPS)
            {
                break;
            }
        }

        // m exceeds MAX_ITERATES only when the loop ran out without converging, and that case is
        // reported as NaN.
        if (m > MAX_ITERATES)
        {
            return double.NaN;
        }
        else
        {
            return h;
        }
    }

    /// <summary>
    /// This is the CDF of the F distribution with a and b degrees of freedom: P(F ≤ x) =
    /// I_{ax/(ax+b)}(a/2, b/2).
    /// </summary>
    private static double PF(double a, double b, double x)
    {
        var f = (a * x) / (a * x + b);
        return BetaInc(a / 2, b / 2, f);
    }
    
    /// <summary>
    /// The upper tail 1 − CDF is the ANOVA p-value: F = 13.5 with df (1,4) gives about 0.02, which
    /// Metrics counts as below 0.05.
    /// </summary>
    private static double QF(double a, double b, double x)
    {
        var p = PF(a, b, x);
        if (!double.IsNaN(p))
        {
            return 1.0 - p;
        }
        else
        {
            return double.NaN;
        }
    }
}
