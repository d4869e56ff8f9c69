using System.Collections.Generic;
using System.Numerics;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Sample-level QC warning texts and a count of warnings.
	/// </summary>
	public static class SampleQcWarnExtensions
	{
		#region Methods (2) 

		// Public Methods (2) 

		/// <summary>
		/// Generate the list of report texts to describe a warning
		/// </summary>
		/// <returns>List of (readable) description texts</returns>
		public static IList<string> ToDisplayTexts(this SampleQcWarn warn)
		{
			var texts = new List<string>();

			if ((warn & SampleQcWarn.QcSampleAbsDevDet) == SampleQcWarn.QcSampleAbsDevDet)
				texts.Add("Detection Control too far from median value");
			if ((warn & SampleQcWarn.QcSampleAbsDevInc) == SampleQcWarn.QcSampleAbsDevInc)
				texts.Add("Incubation Control 1 too far from median value");
			if ((warn & SampleQcWarn.QcSampleManualWarn) == SampleQcWarn.QcSampleManualWarn)
				texts.Add("Manually set warning");

			return texts;
		}

		/// <summary>
		/// How many QC warnings are in this <see cref="SampleQcWarn"/>.
		/// </summary>
		/// <returns>How many of the included flags are actual warnings.</returns>
		public static int WarnCount(this SampleQcWarn warn)
		{
			// Bit 0 is masked off before counting, so a value with only that bit set counts as 0
			// warnings.
			return BitOperations.PopCount((ulong)warn & ~1UL);
		}

		#endregion Methods 
	}
}
