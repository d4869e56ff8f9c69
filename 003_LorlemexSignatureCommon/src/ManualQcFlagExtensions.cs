using System;
using System.ComponentModel;
using Lorlemex.Signature.Common.DataModel;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Maps the stored manual flag onto the operation applied to it.
	/// </summary>
	public static class ManualQcFlagExtensions
	{
		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>
		/// Convert to <see cref="ManualQcOperation"/>
		/// </summary>
		/// <returns><see cref="ManualQcOperation"/> equivalent of <see cref="ManualQcFlag"/></returns>
		/// <exception cref="InvalidEnumArgumentException">Invalid ManualQcFlag</exception>
		public static ManualQcOperation ToManualQcOperation(this ManualQcFlag flag)
		{
			// Only Fail and Warn map; every other flag value throws.
			return flag switch
			{
				ManualQcFlag.Fail => ManualQcOperation.Fail,
				ManualQcFlag.Warn => ManualQcOperation.Warn,
				_ => throw new InvalidEnumArgumentException($"{flag} is not a valid {typeof(ManualQcOperation)}.")
			};
		}

		#endregion Methods 
	}
}
