/*
 * A mutable date and time with fractional seconds, starting at 1/1/1900 00:00:00. Each setter
 * ignores out-of-range values, so the field keeps its previous value. subtract moves the time back
 * through DateTime ticks and writes the fields directly; ToString prints them with a trailing
 * CRLF.
 */
using System;

namespace DRCommDispatcherTiger
{
	public class TimeStamp
	{
		protected int day;
		protected int month;
		protected int year;
		protected int hour;
		protected int minutes;
		protected decimal seconds;


		public TimeStamp()
		{
			day = 1;
			month = 1;
			year = 1900;
			hour = 0;
			minutes = 0;
			seconds = 0.0m;
		}


		public int Day 
		{
			get
			{
				return day;
			}
			set
			{
				// Any month accepts 1 to 31, so 31/2 can be stored; subtract's DateTime
				// constructor would then throw.
				if (value > 0 && value <=31)
				{
					day = value;
				}
				else
				{
					// Invalid day
				}
			}
		}
	

		public int Month 
		{
			get
			{
				return month;
			}
			set
			{
				if (value > 0 && value <= 12)
				{
					month = value;
				}
				else
				{
					// Invalid month
				}
			}
		}

	
		public int Year 
		{
			get
			{
				return year;
			}
			set
			{
				if (value >= 1900 && value <= 9999)
				{
					year = value;
				}
				else
				{
					// Invalid year
				}
			}
		}
	

		public int Hour 
		{
			get
			{
				return hour;
			}
			set
			{
				if (value >= 0 && value <= 23)
				{
					hour = value;
				}
				else
				{
					// Invalid hour
				}
			}
		}
	

		public int Minutes 
		{
			get
			{
				return minutes;
			}
			set
			{
				if (value >= 0 && value <= 59)
				{
					minutes = value;
				}
				else
				{
					// Invalid minutes
				}
			}
		}
	

		public decimal Seconds 
		{
			get
			{
				return seconds;
			}
			set
			{
				// Values above 59.999999 are rejected, for example 59.9999995.
				if (value >= 0 && value <= (decimal) (59.999999))
				{
					seconds = value;
				}
				else
				{
					// Invalid seconds
				}
			}
		}

		public void subtract(decimal s)
		{
				// Seconds are left out here and added as ticks (10,000,000 per second) so the
				// fraction survives.
				DateTime d = new DateTime(Year, Month, Day, Hour, Minutes, 0);

				DateTime e;

				long y = d.Ticks;

				y += (long) (seconds * 10000000);
				y -= (long) (s * 10000000);

				// Worked example: 12.5 s minus 0.75 s gives remainder 7,500,000, so seconds
				// becomes 11 + 0.75 = 11.75.
				long z = (y % 10000000);

				e = new DateTime(y);

				seconds = e.Second + (decimal) z / 10000000;

				minutes = e.Minute;

				hour = e.Hour;

				day = e.Day;

				month = e.Month;

				year = e.Year;
		}

		public TimeStamp Clone()
		{
			TimeStamp b = new TimeStamp();

			b.Day = this.Day;

			b.Month = this.Month;

			b.Year = this.Year;

			b.Hour = this.Hour;

			b.Minutes = this.Minutes;

			b.Seconds = this.Seconds;

			return b;
		}


		public override string ToString()
		{
			string s;

			// Day, month and year are unpadded, e.g. "5/3/2001,07:04:09.500000".
			s = day + "/" + month + "/" + year + "," + hour.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00.000000") + "\r\n";
			
			return s;
		}


	}
}
