using System;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Converts a single DataPointQcFail value into a short reason.
	/// </summary>
	public static class DataTypesExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Get the DataPointQcFail converted into a readable string.
		/// </summary>
		/// <returns>Readable string based on DataPointQcFail value</returns>
		public static string ToFailedReason(this DataPointQcFail status) => status switch
		{
			DataPointQcFail.Pass => "Pass",
			DataPointQcFail.Na => "NA",
			DataPointQcFail.QcDataPointInstrumentFail => "Failed by instrument",
			DataPointQcFail.QcDataPointManualFail => "Failed by user",
			DataPointQcFail.QcDataPointValue999 => "Failed by value",
			_ => throw new ArgumentOutOfRangeException(),
		};
		#endregion Methods 
	}
}
