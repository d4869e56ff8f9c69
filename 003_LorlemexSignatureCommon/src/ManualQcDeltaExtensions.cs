/*
 * Chooses the audit action recorded for a manual QC change by combining what was done (fail or
 * clear) with the level it was done at (assay, sample or datapoint), giving six possible actions.
 */
using System;
using Lorlemex.Signature.Common.DataModel;

namespace Lorlemex.Signature.Common
{
	public static class ManualQcDeltaExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Convert <see cref="ManualQcDelta"/> to <see cref="AuditAction"/>
		/// </summary>
		/// <param name="delta">The value to convert</param>
		/// <returns><see cref="AuditAction"/> equivalent of <see cref="ManualQcDelta"/></returns>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public static AuditAction ToAuditAction(this ManualQcDelta delta)
		{
			// The operation is matched first and the runtime type second. Any other operation,
			// such as Warn, or any delta type outside the three listed, throws
			// ArgumentOutOfRangeException naming both.
			return delta.Operation switch
			{
				ManualQcOperation.Fail => delta switch
				{
					DeltaAssay _ => AuditAction.ManualFailedAssay,
					DeltaSample _ => AuditAction.ManualFailedSample,
					DeltaDataPoint _ => AuditAction.ManualFailedDatapoint,
					_ => throw new ArgumentOutOfRangeException($"{delta.Operation} for type {delta.GetType()} is not a valid {typeof(AuditAction)}.")
				},
				ManualQcOperation.Clear => delta switch
				{
					DeltaAssay _ => AuditAction.ManualUnFailedAssay,
					DeltaSample _ => AuditAction.ManualUnFailedSample,
					DeltaDataPoint _ => AuditAction.ManualUnFailedDatapoint,
					_ => throw new ArgumentOutOfRangeException($"{delta.Operation} for type {delta.GetType()} is not a valid {typeof(AuditAction)}.")
				},
				_ => throw new ArgumentOutOfRangeException($"{delta.Operation} for type {delta.GetType()} is not a valid {typeof(AuditAction)}.")
			};
		}

		#endregion Methods 
	}
}
