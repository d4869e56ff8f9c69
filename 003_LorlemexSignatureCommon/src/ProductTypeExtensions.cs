using System;
using System.Collections.Generic;
using System.ComponentModel;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Per-product names, limits, control sample types and normalization options.
	/// </summary>
	public static class ProductTypeExtensions
	{
		/// <param name="productType">The product type to convert</param>
		/// <returns>string name for this product type.</returns>
		/// <exception cref="InvalidEnumArgumentException">Invalid ProductType</exception>
		/// <exception cref="NotImplementedException">FlexFootprint is not supported currently.</exception>
		public static string ToTypeName(this ProductType productType)
		{
			// FlexFootprint throws NotImplementedException and None throws
			// InvalidEnumArgumentException, so callers must handle both exceptions.
			return productType switch
			{
				ProductType.Target96 => "TARGET96",
				ProductType.Target48 => "TARGET48",
				ProductType.Focus => "FOCUS",
				ProductType.Flex => "FLEX",
				ProductType.FlexFootprint => throw new NotImplementedException(),
				_ => throw new InvalidEnumArgumentException($"'{productType}' is not a valid {nameof(ProductType)}.")
			};
		}

		/// <summary>
		/// Maximum number of assays for the product: Target96 96, Target48 and Flex 48, Focus 24.
		/// Throws for FlexFootprint and None.
		/// </summary>
		public static int GetMaxAssayCount(this ProductType productType)
		{
			return productType switch
			{
				ProductType.Target96 => 96,
				ProductType.Target48 => 48,
				ProductType.Focus => 24,
				ProductType.Flex => 48,
				ProductType.FlexFootprint => throw new NotImplementedException(),
				_ => throw new InvalidEnumArgumentException($"'{productType}' is not a valid {nameof(ProductType)}.")
			};
		}

		/// <param name="productType">The product type to get display value for.</param>
		/// <returns>Readable string description for the ProductType.</returns>
		/// <exception cref="ArgumentException">productType is invalid.</exception>
		public static string GetDisplayText(this ProductType productType)
		{
			// The only product lookup here that accepts None and FlexFootprint; any other
			// undefined value throws ArgumentException.
			return productType switch
			{
				ProductType.Target96 => "Lorlemex® Target 96",
				ProductType.Target48 => "Lorlemex® Target 48",
				ProductType.Focus => "Lorlemex® Focus",
				ProductType.Flex => "Lorlemex® Flex",
				ProductType.FlexFootprint => "Lorlemex® FlexFootprint",
				ProductType.None => "None",
				_ => throw new ArgumentException($"Invalid product type: {productType}"),
			};
		}

		/// <returns>SampleType.Control for Target96 and Target48, SampleType.ControlX for Focus</returns>
		/// <exception cref="InvalidEnumArgumentException">Invalid ProductType</exception>
		public static IEnumerable<SampleType> AllValidSampleControls(this ProductType productType)
		{
			// Focus has four sample controls; every other supported product has the single Control
			// type. A new array is returned on each call.
			return productType switch
			{
				ProductType.Target96 => new[] { SampleType.Control },
				ProductType.Target48 => new[] { SampleType.Control },
				ProductType.Focus => new[] { SampleType.Control1, SampleType.Control2, SampleType.Control3, SampleType.Control4 },
				ProductType.Flex => new[] { SampleType.Control },
				ProductType.FlexFootprint => throw new NotImplementedException(),
				_ => throw new InvalidEnumArgumentException($"'{productType}' is not a valid {nameof(ProductType)}.")
			};
		}

		/// <returns>SampleType.Ipc for Target96, SampleType.Calibrator for Target48, SampleType.CalibratorX for Focus</returns>
		/// <exception cref="InvalidEnumArgumentException">Invalid ProductType</exception>
		public static IEnumerable<SampleType> AllValidPlateControls(this ProductType productType)
		{
			// Target96 uses Ipc, Focus uses three calibrators, and Target48 and Flex use one
			// Calibrator.
			return productType switch
			{
				ProductType.Target96 => new[] { SampleType.Ipc },
				ProductType.Target48 => new[] { SampleType.Calibrator },
				ProductType.Focus => new[] { SampleType.CalibratorA, SampleType.CalibratorB, SampleType.CalibratorC },
				ProductType.Flex => new[] { SampleType.Calibrator },
				ProductType.FlexFootprint => throw new NotImplementedException(),
				_ => throw new InvalidEnumArgumentException($"'{productType}' is not a valid {nameof(ProductType)}.")
			};
		}

		/// <summary>
		/// Get the default normalization method for a product type.
		/// Currently defaults to <see cref="NormalizationMethod.IntensityNormalized"/> for <see cref="ProductType.Target96"/>
		/// and <see cref="NormalizationMethod.PlateControlNormalized"/> for everything else.
		/// </summary>
		/// <param name="productType">The product type to get the default normalization method for</param>
		public static NormalizationMethod GetDefaultNormalizationMethod(this ProductType productType)
		{
			// Unlike the lookups above, the default arm never throws, so None and FlexFootprint
			// get PlateControlNormalized.
			return productType switch
			{
				ProductType.Target96 => NormalizationMethod.IntensityNormalized,
				_ => NormalizationMethod.PlateControlNormalized
			};
		}

		/// <summary>
		/// Get the normalization methods valid for a <see cref="ProductType"/>.
		/// </summary>
		/// <remarks>
		/// Intensity normalization is only available for Target96.
		/// </remarks>
		/// <param name="productType">The product type to get all valid normalization methods for.</param>
		public static List<NormalizationMethod> GetValidNormalizationMethods(this ProductType productType)
		{
			// Always returns a new list, so callers may modify it. PlateControlNormalized is
			// listed first for every product.
			return productType switch
			{
				ProductType.Target96 => new List<NormalizationMethod> { NormalizationMethod.PlateControlNormalized, NormalizationMethod.IntensityNormalized },
				_ => new List<NormalizationMethod> { NormalizationMethod.PlateControlNormalized }
			};
		}
	}
}
