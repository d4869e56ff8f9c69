/*
 * Turns a datapoint's QC failure value into report sentences, one per set failure bit, in the
 * order instrument, value 999, manual. An optional free-text reason is appended only to the
 * manual-failure sentence.
 */
using System.Collections.Generic;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	public static class DataPointQcFailExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Generate the list of report texts to describe a warning
		/// </summary>
		/// <returns>List of (readable) description texts</returns>
		public static IList<string> ToDisplayTexts(this DataPointQcFail fail, string? manualFailReason = null)
		{
			var texts = new List<string>();
			if ((fail & DataPointQcFail.QcDataPointInstrumentFail) == DataPointQcFail.QcDataPointInstrumentFail)
				texts.Add("Failed by instrument");
			if ((fail & DataPointQcFail.QcDataPointValue999) == DataPointQcFail.QcDataPointValue999)
				texts.Add("Ct value is 999");
			if ((fail & DataPointQcFail.QcDataPointManualFail) == DataPointQcFail.QcDataPointManualFail)
			{
				var text = "Manually failed";
				// With the reason "wrong well" the entry becomes Manually failed: 'wrong well'; a
				// null reason leaves just "Manually failed".
				if (manualFailReason != null)
					text += ": '" + manualFailReason + "'";
				texts.Add(text);
			}

			return texts;
		}

		#endregion Methods 
	}
}
