namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Gives the name of the normalization method as shown for a given product.
	/// </summary>
	public static class NormalizationMethodExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Get readable name for this method.
		/// </summary>
		/// <param name="normalizationMethod">The normalization method to convert</param>
		/// <param name="productType">The product type for this run</param>
		/// <returns>Readable name for this normalization method</returns>
		public static string ToPanelSpecificName(this NormalizationMethod normalizationMethod, ProductType productType)
		{
			// Any method other than IntensityNormalized is named after the product's plate
			// control, e.g. "IPC Normalized" for Target96 and "Calibrator Normalized" for all
			// others, including None and FlexFootprint, which never throw here.
			return normalizationMethod == NormalizationMethod.IntensityNormalized
				? "Intensity Normalized (v.3)"
				: productType switch
				{
					ProductType.Target96 => "IPC Normalized",
					_ => "Calibrator Normalized",
				};
		}
		#endregion Methods 
	}
}
