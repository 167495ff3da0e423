using System;                   // DateTime,StringSplitOptions
using System.Globalization;     // CultureInfo,NumberStyles

namespace Library
	{

	// ************************************************************************
	// <summary>Month of a credit card's expiration: normalize, format, parse</summary>
	// ************************************************************************

	public static class CreditCardDate
		{

		//
		// Interface
		//

		/// <summary>
		/// The first day of the month that value falls in, at 00:00.
		/// </summary>
		public static DateTime Normalize(DateTime value)
			{ return new DateTime(value.Year, value.Month, 1); }

		public static DateTime Normalize(int year, int month)
			{ return new DateTime(year, month, 1); }

		/// <summary>
		/// MM/YY, as printed on the card, whatever the culture.
		/// </summary>
		public static string ToString(DateTime value)
			{ return string.Format(CultureInfo.InvariantCulture, "{0:00}/{1:00}", value.Month, value.Year % 100); }

		/// <summary>
		/// Parses loosely typed text: "3/27", "03-2027", " 3 . 27 " or "0327". Text that is no valid
		/// expiry within minYear..maxYear gives new DateTime(0).
		/// </summary>
		public static DateTime Parse(string text, int minYear, int maxYear)
			{
			string[] parts = text.Split(new char[] { '/', '-', '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string mm;
			string yy;

			if(parts.Length == 2) {
				mm = parts[0];
				yy = parts[1];
				}
			else if(parts.Length == 1 && parts[0].Length == 4) {
				mm = parts[0].Substring(0, 2);
				yy = parts[0].Substring(2, 2);
				}
			else {
				return new DateTime(0);
				}

			int month;
			int year;
			if(mm.Length > 2 || int.TryParse(mm, NumberStyles.None, CultureInfo.InvariantCulture, out month) == false) return new DateTime(0);
			if((yy.Length != 2 && yy.Length != 4) || int.TryParse(yy, NumberStyles.None, CultureInfo.InvariantCulture, out year) == false) return new DateTime(0);

			// A two-digit year is the first year from minYear on that ends in those digits.
			if(yy.Length == 2) {
				year += minYear - minYear % 100;
				if(year < minYear) year += 100;
				}

			if(month < 1 || month > 12 || year < minYear || year > maxYear) return new DateTime(0);
			return Normalize(year, month);
			}
		}
	}
