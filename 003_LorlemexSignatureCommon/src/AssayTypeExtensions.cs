/*
 * Maps each assay type to the lowercase snake_case name used for it as text; any value outside the
 * six listed members throws InvalidEnumArgumentException instead of yielding a fallback name.
 */
using System.ComponentModel;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	public static class AssayTypeExtensions
	{
		/// <param name="assayType">The assayType to convert</param>
		/// <returns>string name for this assayType.</returns>
		/// <exception cref="InvalidEnumArgumentException">Invalid AssayType</exception>
		public static string ToTypeName(this AssayType assayType)
		{
			return assayType switch
			{
				AssayType.Assay => "assay",
				AssayType.IncCtrl => "inc_ctrl",
				AssayType.IncCtrl1 => "inc_ctrl_1",
				AssayType.IncCtrl2 => "inc_ctrl_2",
				AssayType.ExtCtrl => "ext_ctrl",
				AssayType.DetCtrl => "det_ctrl",
				_ => throw new InvalidEnumArgumentException($"'{assayType}' is not a valid {nameof(AssayType)}.")
			};
		}
	}
}
