/*
 * Summary statistics over double sequences: a median that sorts a copy, quartiles taken as the
 * median of the lower or upper half of the sorted values, and a sample standard deviation.
 * Quartile relies on Median for its middle case and for both halves.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Lorlemex.Signature.Core;

public static class ListExtensions
{
    public static double Median(this IEnumerable<double> list)
    {
        // Copying to an array lets the sort run without reordering the caller's sequence;
        // [3,1,2,4] sorts to [1,2,3,4] and gives (2+3)/2 = 2.5.
        var input = list.ToArray();
        Array.Sort(input);
        var count = input.Length;
        switch (count)
        {
            case 0:
                return 0;
            case var _ when count % 2 == 0:
            {
                // count is even, average two middle elements
                var a = input[(count / 2) - 1];
                var b = input[count / 2];
                return ((a + b) / 2.0);
            }
            default:
                // count is odd, return the middle element
                return input[count / 2];
        }
    }

    public static double Quartile(this IList<double> list, int quartile)
    {
        if (quartile <= 0)
            return list.Min();
        if (quartile >= 4)
            return list.Max();
        if (quartile == 2)
            return list.Median();

        var input = list.ToArray();
        var count = input.Length;
        var i = 0;
        Array.Sort(input);
        if (count == 0)
            return 0;

        // For odd counts the halves leave out the middle element: with 7 values quartile 1 is the
        // median of the first 3 and quartile 3 the median of the last 3 (skip 4). With 6 values
        // each half has 3.
        switch (quartile)
        {
            case 1 when count % 2 == 0:
                i = (count) / 2;
                return Median(input.Take(i).ToArray());
            case 1:
                i = (count - 1) / 2;
                return Median(input.Take(i).ToArray());
            case 3 when count % 2 == 0:
                i = (count) / 2;
                return Median(input.Skip(i).Take(i).ToArray());
            case 3:
                i = (count - 1) / 2;
                return Median(input.Skip(i + 1).Take(i).ToArray());
        }

        return 0;
    }

    public static double StdDev(this IList<double> list)
    {
        // Entries equal to -999 are dropped before the n−1 sample formula is applied; fewer than
        // two remaining values gives NaN.
        var values = list.Where(val => val != -999).ToList();

        if (values.Count < 2)
            return double.NaN;

        var average = values.Average();
        var sumOfSquaresOfDifferences =
            values.Sum(val => Math.Pow(val - average, 2));

        var sd = Math.Sqrt(sumOfSquaresOfDifferences / (values.Count - 1));
        return sd;
    }
}
