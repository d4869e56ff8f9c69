namespace Lorlemex.Signature.Desktop.QCViewConverters
{
	using System;
	using System.Linq;

	public class ScaleFactor
	{
		public static double CalculateScaleFactor(double[] values, double median)
		{
			// Sorts the caller's array in place.
			Array.Sort(values);
			// Index of the 15th percentile, mirrored at the top end below; e.g. 20 values give
			// index 3 and index 16.
			int q1 = (int)(values.Length * 0.15);
			// Only reached for an empty array, where q1 is 0; the mirrored index would otherwise
			// be -1.
			if (q1 >= values.Length)
			{
				//aActual scalefactor should'nt matter in this case. It should default to 0.5 in this case
				//but we can just return because it shouldnt be shown anyway.
				return 0.5;
			}
			double q1CordDelta = Math.Abs(median - values[q1]);
			double q3CordDelta = Math.Abs(median - values[values.Length - q1 - 1]);

			// Calculate what the iqr dist for the samples want to be as a fixed ratio

			double iqrDist = Math.Max(q1CordDelta, q3CordDelta);

			// Widens the spread by half the distance to the extreme on whichever side is wider.
			// The + 1 below keeps the factor at most 1 and avoids division by zero.
			if (q3CordDelta > q1CordDelta)
			{
				iqrDist += Math.Abs((median - values.Max()) / 2);
			}
			else
			{
				iqrDist += Math.Abs((median - values.Min()) / 2);
			}

			return (1 / (iqrDist + 1));
		}

		public static double CalculatePlateDataScaleFactor(double[] values, double median)
		{
			Array.Sort(values);
			int q1 = (int)(values.Length * 0.15);
			if (q1 >= values.Length)
			{
				//aActual scalefactor should'nt matter in this case. It should default to 0.5 in this case
				//but we can just return because it shouldnt be shown anyway.
				return 0.5;
			}

			double q1CordDelta = Math.Abs(median - values[q1]);
			double q3CordDelta = Math.Abs(median - values[values.Length - q1 - 1]);

			// Calculate what the iqr dist for the samples want to be as a fixed ratio
			double iqrDist = Math.Max(q1CordDelta, q3CordDelta);

			//this should solve the "an average is unfair" for plates that have an "outlier". =)
			iqrDist += 2.0;

			// Never true after adding 2, so the factor is at most 0.5.
			if (iqrDist == 0)
			{
				//odd case where we have max == median == min hmmm...
				iqrDist = 1;
			}
			return 1 / iqrDist;
		}
	}
}
