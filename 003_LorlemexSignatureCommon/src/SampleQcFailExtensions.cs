using System.Collections.Generic;
using System.Numerics;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Sample-level QC failure texts and a count of failures.
	/// </summary>
	public static class SampleQcFailExtensions
	{
		#region Methods (2) 

		// Public Methods (2) 

		/// <summary>
		/// Generate the list of report texts to describe a warning
		/// </summary>
		/// <returns>List of (readable) description texts</returns>
		public static IList<string> ToDisplayTexts(this SampleQcFail fail, string? manualFailReason = null)
		{
			var texts = new List<string>();

			if ((fail & SampleQcFail.QcSampleExtNa) == SampleQcFail.QcSampleExtNa)
				texts.Add("Extension Control data not available");
			if ((fail & SampleQcFail.QcSampleLineInChip) == SampleQcFail.QcSampleLineInChip)
				texts.Add("Too many failed datapoints in Sample (line in chip)");
			if ((fail & SampleQcFail.QcSampleManualFail) == SampleQcFail.QcSampleManualFail)
			{
				var text = "Manually failed";
				// A null reason leaves plain "Manually failed"; an empty reason still adds empty
				// quotes.
				if (manualFailReason != null)
					text += ": '" + manualFailReason + "'";

				texts.Add(text);
			}

			return texts;
		}

		/// <summary>
		/// How many QC failures are in this <see cref="SampleQcFail"/>.
		/// </summary>
		/// <returns>How many of the included flags are actual failures.</returns>
		public static int FailCount(this SampleQcFail warn)
		{
			// Counts set bits while clearing bit 0, so that bit never counts as a failure; e.g.
			// bits 0, 1 and 3 give 2.
			return BitOperations.PopCount((ulong)warn & ~1UL);
		}

		#endregion Methods 
	}
}
