using System.Globalization;

namespace Lorlemex.Signature.Common
{
	public static class DateTimeExtensions
	{
		#region Methods (5) 

		// Public Methods (5) 

		/// <summary>
		/// Get the date as string forma.
		/// </summary>
		/// <returns>Date string with format "dd MMMM yyyy HH:mm:ss"</returns>
		public static string ToDisplayValue(this System.DateTime time)
		{
			// Converts to local time first, so a Utc input shifts by the machine's offset; an
			// Unspecified kind is treated as UTC by ToLocalTime. Invariant culture keeps month
			// names in English, e.g. "05 March 2024 14:07:09".
			return time.ToLocalTime().ToString("dd MMMM yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Get the date as string forma.
		/// </summary>
		/// <returns>Date string with format "dd MMMM yyyy"</returns>
		public static string ToDisplayDate(this System.DateTime time)
		{
			return time.ToLocalTime().ToString("dd MMMM yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Get the date as string format.
		/// </summary>
		/// <returns>Date string with format "yyyy-MM-dd"</returns>
		public static string ToFileDate(this System.DateTime time)
		{
			// Sortable and free of characters that file names reject, e.g. "2024-03-05".
			return time.ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Get the date as string format.
		/// </summary>
		/// <returns>Date string with short date format</returns>
		public static string ToShortDate(this System.DateTime time)
		{
			// Unlike the other methods, this uses the current culture's short date pattern, so the
			// output varies by machine settings.
			return time.ToLocalTime().ToShortDateString();
		}

		/// <summary>
		/// Get the time as string forma.
		/// </summary>
		/// <returns>Time string with format "HH:mm:ss"</returns>
		public static string ToDisplayTime(this System.DateTime time)
		{
			return time.ToLocalTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture);
		}

		#endregion Methods 
	}
}
