/*
 * Turns an assay's combined QC warning value into the readable lines shown in reports. The product
 * type is first resolved into two control names. Each known warning bit is then tested in a fixed
 * order, and one sentence is appended for each bit that is set, so the output order follows the
 * checks and not the numeric flag values.
 */
using System;
using System.Collections.Generic;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	public static class AssayQcWarnExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Generate the list of report texts to describe a warning
		/// </summary>
		/// <param name="warn">The warnings to generate display text for</param>
		/// <param name="type">To know the product type to tailor output text (e.g. change the name of the sample control)</param>
		/// <returns>List of (readable) description texts</returns>
		public static IList<string> ToDisplayTexts(this AssayQcWarn warn, ProductType type)
		{
			// Only four texts depend on these names: the three first-sample-control texts use
			// SampleControlName, and the intra-plate CV text for plate control A uses
			// PlateControlName. The other control names are written literally.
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
				// Any product type not listed, such as FlexFootprint or None, throws here before
				// any flag is examined, so the caller gets an exception rather than a partial
				// list.
				default:
					throw new ArgumentException($"Unknown product type: {type}");
			}

			// A warning value with none of the tested bits set returns an empty list, never null.
			var texts = new List<string>();
			// Each test requires every bit of the named flag to be present in warn, so a value
			// carrying several warnings yields one text per warning.
			if ((warn & AssayQcWarn.QcAssayValidRepSc1) == AssayQcWarn.QcAssayValidRepSc1)
				texts.Add(string.Format("Too few passed datapoints for {0}", SampleControlName));
			if ((warn & AssayQcWarn.QcAssayValidRepSc2) == AssayQcWarn.QcAssayValidRepSc2)
				texts.Add("Too few passed datapoints for Sample Control 2");
			if ((warn & AssayQcWarn.QcAssayValidRepSc3) == AssayQcWarn.QcAssayValidRepSc3)
				texts.Add("Too few passed datapoints for Sample Control 3");
			if ((warn & AssayQcWarn.QcAssayValidRepSc4) == AssayQcWarn.QcAssayValidRepSc4)
				texts.Add("Too few passed datapoints for Sample Control 4");
			if ((warn & AssayQcWarn.QcAssayValidRepNc) == AssayQcWarn.QcAssayValidRepNc)
				texts.Add("Too few passed datapoints for Negative Control");

			if ((warn & AssayQcWarn.QcAssayAccuracySc1) == AssayQcWarn.QcAssayAccuracySc1)
				texts.Add(string.Format("{0} median too far from expected value", SampleControlName));
			if ((warn & AssayQcWarn.QcAssayAccuracySc2) == AssayQcWarn.QcAssayAccuracySc2)
				texts.Add("Sample Control 2 median too far from expected value");
			if ((warn & AssayQcWarn.QcAssayAccuracySc3) == AssayQcWarn.QcAssayAccuracySc3)
				texts.Add("Sample Control 3 median too far from expected value");
			if ((warn & AssayQcWarn.QcAssayAccuracySc4) == AssayQcWarn.QcAssayAccuracySc4)
				texts.Add("Sample Control 4 median too far from expected value");
			if ((warn & AssayQcWarn.QcAssayCvSc1) == AssayQcWarn.QcAssayCvSc1)
				texts.Add(string.Format("Intra-plate CV of {0} higher than expected", SampleControlName));
			if ((warn & AssayQcWarn.QcAssayCvSc2) == AssayQcWarn.QcAssayCvSc2)
				texts.Add("Intra-plate CV of Sample Control 2 higher than expected");
			if ((warn & AssayQcWarn.QcAssayCvSc3) == AssayQcWarn.QcAssayCvSc3)
				texts.Add("Intra-plate CV of Sample Control 3 higher than expected");
			if ((warn & AssayQcWarn.QcAssayCvSc4) == AssayQcWarn.QcAssayCvSc4)
				texts.Add("Intra-plate CV of Sample Control 4 higher than expected");

			if ((warn & AssayQcWarn.QcAssayAccuracyPcA) == AssayQcWarn.QcAssayAccuracyPcA)
				texts.Add("Calibrator A median too far from expected value");
			if ((warn & AssayQcWarn.QcAssayAccuracyPcB) == AssayQcWarn.QcAssayAccuracyPcB)
				texts.Add("Calibrator B median too far from expected value");
			if ((warn & AssayQcWarn.QcAssayAccuracyPcC) == AssayQcWarn.QcAssayAccuracyPcC)
				texts.Add("Calibrator C median too far from expected value");

			// Example: for Target96 with this bit set the text reads 'Intra-plate CV of Interplate
			// Control higher than expected'; for Focus it names 'Calibrator A' instead.
			if ((warn & AssayQcWarn.QcAssayCvPcA) == AssayQcWarn.QcAssayCvPcA)
				texts.Add(string.Format("Intra-plate CV of {0} higher than expected", PlateControlName));
			if ((warn & AssayQcWarn.QcAssayCvPcB) == AssayQcWarn.QcAssayCvPcB)
				texts.Add("Intra-plate CV of Calibrator B higher than expected");
			if ((warn & AssayQcWarn.QcAssayCvPcC) == AssayQcWarn.QcAssayCvPcC)
				texts.Add("Intra-plate CV of Calibrator C higher than expected");

			if ((warn & AssayQcWarn.QcAssayManualWarn) == AssayQcWarn.QcAssayManualWarn)
				texts.Add("Manually set warning");

			// The list is newly built on each call, so the caller may modify it.
			return texts;
		}

		#endregion Methods 
	}
}
