/*
 * Turns a run-level QC warning value into report sentences, using the same product-based control
 * naming as the assay-level warnings. Each known bit is tested in a fixed order and contributes
 * one sentence, so a value with no recognised bits gives an empty list.
 */
using System;
using System.Collections.Generic;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	public static class RunQcWarnExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Generate the list of report texts to describe a warning
		/// </summary>
		/// <param name="warn">The warnings to generate display text for</param>
		/// <param name="type">To know the product type to tailor output text (i.e. change the name of the sample control)</param>
		/// <returns>List of (readable) description texts</returns>
		public static IList<string> ToDisplayTexts(this RunQcWarn warn, ProductType type)
		{
			// Only the first sample control text and the first plate control text take these
			// names; the Sample Control 2-4 and Calibrator B/C texts are fixed strings.
			string SampleControlName, PlateControlName;
			switch (type)
			{
				case ProductType.Focus:
					SampleControlName = "Sample Control 1";
					PlateControlName = "Calibrator A";
					break;
				case ProductType.Target96:
					SampleControlName = "Sample Control";
					PlateControlName = "Interplate Control";
					break;
				case ProductType.Target48:
				case ProductType.Flex:
					SampleControlName = "Sample Control";
					PlateControlName = "Calibrator";
					break;
				// Unlisted product types, including FlexFootprint and None, throw before any bit
				// is read.
				default:
					throw new ArgumentException($"Unknown product type: {type}");
			}

			var texts = new List<string>();
			// The first six checks cover run-wide variability and pass-rate warnings whose wording
			// does not depend on the product.
			if ((warn & RunQcWarn.QcRunMadIncSamples) == RunQcWarn.QcRunMadIncSamples)
				texts.Add("Variability in incubation control for samples is above threshold");
			if ((warn & RunQcWarn.QcRunMadDetSamples) == RunQcWarn.QcRunMadDetSamples)
				texts.Add("Variability in detection control for samples is above threshold");
			if ((warn & RunQcWarn.QcRunMadIncCtrlStrip) == RunQcWarn.QcRunMadIncCtrlStrip)
				texts.Add("Variability in incubation control for external controls is above threshold");
			if ((warn & RunQcWarn.QcRunMadDetCtrlStrip) == RunQcWarn.QcRunMadDetCtrlStrip)
				texts.Add("Variability in detection control for external controls is above threshold");
			if ((warn & RunQcWarn.QcRunFlaggedSamples) == RunQcWarn.QcRunFlaggedSamples)
				texts.Add("Too few samples passed QC");
			if ((warn & RunQcWarn.QcRunFlaggedAssays) == RunQcWarn.QcRunFlaggedAssays)
				texts.Add("Too few assays passed QC");
			if ((warn & RunQcWarn.QcRunValidRepSc1) == RunQcWarn.QcRunValidRepSc1)
				texts.Add(string.Format("Too few {0} passed QC", SampleControlName));
			if ((warn & RunQcWarn.QcRunValidRepSc2) == RunQcWarn.QcRunValidRepSc2)
				texts.Add("Too few Sample Control 2 passed QC");
			if ((warn & RunQcWarn.QcRunValidRepSc3) == RunQcWarn.QcRunValidRepSc3)
				texts.Add("Too few Sample Control 3 passed QC");
			if ((warn & RunQcWarn.QcRunValidRepSc4) == RunQcWarn.QcRunValidRepSc4)
				texts.Add("Too few Sample Control 4 passed QC");
			// Example: Focus with this bit set gives 'Too few Calibrator A passed QC', Target96
			// gives 'Too few Interplate Control passed QC', and Target48 and Flex give 'Too few
			// Calibrator passed QC'.
			if ((warn & RunQcWarn.QcRunValidRepPcA) == RunQcWarn.QcRunValidRepPcA)
				texts.Add(string.Format("Too few {0} passed QC", PlateControlName));
			if ((warn & RunQcWarn.QcRunValidRepPcB) == RunQcWarn.QcRunValidRepPcB)
				texts.Add("Too few Calibrator B passed QC");
			if ((warn & RunQcWarn.QcRunValidRepPcC) == RunQcWarn.QcRunValidRepPcC)
				texts.Add("Too few Calibrator C passed QC");
			if ((warn & RunQcWarn.QcRunValidRepNc) == RunQcWarn.QcRunValidRepNc)
				texts.Add("Too few Negative Control passed QC");

			// Several set bits produce several entries; for example, QcRunFlaggedSamples plus
			// QcRunFlaggedAssays yields both pass-rate sentences in that order.
			return texts;
		}

		#endregion Methods 
	}
}
