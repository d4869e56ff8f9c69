using System.Collections.Generic;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Helpers for collecting numeric results.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// Add value, as long as it isn't <see cref="double.IsNaN(double)"/>.
		/// </summary>
		public static void AddIfNotNaN(this List<double> list, double item)
		{
			// NaN fails every comparison, so keeping it out stops later sorts and min/max over the
			// list from giving misleading results.
			if (!double.IsNaN(item))
				list.Add(item);
		}
	}
}
