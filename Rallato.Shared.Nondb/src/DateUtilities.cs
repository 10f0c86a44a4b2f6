using System;
using System.Globalization;

namespace Rallato.Shared.Nondb
{
	public class DateUtilities
	{
		public DateUtilities() { }

		/// <summary>
		/// Returns a string containing just the date in the current culture's short date pattern,
		/// or an empty string if the year is outside the supported range.
		/// </summary>
		/// <param name="date"> Date to convert to string </param>
		/// <returns></returns>
		public static string DateToString(DateTime date)
		{
			return DateUtilities.DateToString(date, null);			
		}

		public static string DateToString(DateTime date, string format)
		{
			string szTmp=string.Empty;
			
			// Dates outside the supported range return string.Empty to the caller.
			if (DateTime.MaxValue.Year / 2 < date.Year || 1800 > date.Year )
			{
				szTmp = string.Empty; // Record is bad
			}
			else
			{
				if( format == null)
				{	   
					szTmp = date.ToString(
						System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern,
						System.Globalization.DateTimeFormatInfo.CurrentInfo);
				}
				else
				{   // Use day-first order for this region even when a custom month-first format is passed.
					if (Rallato.Common.BussinessRegionGetter.BusinessRuleRegion == Rallato.Common.EBusinessRuleRegion.DutchBelgian)
					{
						if (format == "MM/dd/yyyy") 
						    format = "dd/MM/yyyy";	
						else if (format == "MM/dd/yy")
						    format = "dd/MM/yy";
					}
					szTmp = date.ToString(
						format,	System.Globalization.DateTimeFormatInfo.CurrentInfo);
				}
			}
			return szTmp;
		}

		public static string TimeSpanToString(TimeSpan tSpan)
		{
			string ampm="am";

			int hours=tSpan.Hours;
			if (hours < 1)
				hours=12;
			if (hours>12)
				hours-=12; 
			if (tSpan.Hours>11)
				ampm="pm";

			string minutes=string.Empty;
			if (tSpan.Minutes<10)
				minutes="0";  //add Leading Zero
			minutes+=tSpan.Minutes.ToString();

			return string.Format("{0}:{1}{2}",hours,minutes,ampm);
		}

		public static void DateTimeDifference(DateTime d1, DateTime d2, out int years, out int months, out int days)
		{
			//ensure that the later timedate is after the earlier
			if (d1 < d2)
			{
				DateTime temp = d2;
				d2 = d1;
				d1 = temp;				
			}
			
			//perform whole calculation in months
			//this is less complex than doing individual day\year calculation
			months = 12 * (d1.Year - d2.Year) + (d1.Month - d2.Month);					   

			//then there is the day\month crossover problem, 
			//where we arrive at a month earlier than target date
			if (d1.Day < d2.Day)
			{
				months--;
				days = (d1.Date - d2.Date.AddMonths(months)).Days;
			}
			else
			{            
				//or an accurate month, but less than a whole month
				days = d1.Day - d2.Day;
			}
			years = months / 12;
			months -= years * 12;
		}

		public static string ConvertTo2DigitDate(string oneDigitDate) 
		{
			string convertedDate = oneDigitDate;
			try 
			{ 					
				convertedDate = DateUtilities.DateToString(DateTime.Parse(oneDigitDate));
			} 
			catch (Exception ex1) 
			{ 
				Console.WriteLine(ex1.Message);
			}
			return convertedDate;

		}
		/// <summary>
		/// This will return a string containing date in this format
		///		- DateSomething - (Today's Date) -
		///	For Example:
		///		- Thu - Jul 20, 2006 -
		///	Could be modified to take date in and out, different types of datelines, etc...
		/// </summary>
		public static string GetSmallDateline()
		{
			// For example: "- Thu - Jul 20, 2006 -"
			string format = "- {0} - {1} -";
			DateTime date = DateTime.Now;
			return string.Format(format, date.ToString("ddd"), date.ToString("MMM d, yyyy"));
		}

		// Use this class method to create a SQL-type date string in the yyyy-M-d format.
		// 
		// The SqlParameter classes would be handy for this kind of thing, but you have to know something about
		// SQL DbType coding to use them.
		public static string GetSQLDateString(DateTime date)
		{
			string format = "yyyy-M-d";
			return "{ d '" + date.ToString(format) + "' }";
		}
	}
}
