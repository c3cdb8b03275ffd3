/*
 * Calendar whose arithmetic all goes to an inner GregorianCalendar. Methods that take a year and
 * era first convert them with ToGregorianYear. Era lookups go through GetEraInfo, and the
 * supported range either keeps the fixed defaults or is derived from the supplied eras, ignoring
 * entries with era id 0.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	internal class JapaneseCalendar : EraCalendarBase
	{
		private const int MaxEraYear = 99;

		private System.Globalization.Calendar _innerCalendar;

		public JapaneseCalendar()
			: this(null)
		{
		}

		/// <summary>
		/// Field initializers run before the constructor body, so these defaults remain when no era
		/// array is given (the parameterless constructor passes null).
		/// </summary>
		private System.DateTime _maxSupportedDateTime = new System.DateTime(2088, 1, 1).AddTicks(-1);

		private System.DateTime _minSupportedDateTime = new System.DateTime(1868, 9, 8);

		internal JapaneseCalendar(EraInfo[] eras)
			: base(eras)
		{
			_innerCalendar = new System.Globalization.GregorianCalendar();

			if (eras != null)
			{
				System.DateTime maxDate = System.DateTime.MinValue;
				System.DateTime minDate = System.DateTime.MaxValue;

				// Only era ids other than 0 widen the range. If no such entry exists, the bounds
				// fall back to the full DateTime range.
				foreach (EraInfo item in eras)
				{
					if (item.EraId != 0)
					{
						if (item.StartDate < minDate)
						{
							minDate = item.StartDate;
						}

						if (item.EndDate > maxDate)
						{
							maxDate = item.EndDate;
						}
					}
				}

				_maxSupportedDateTime = maxDate == System.DateTime.MinValue ? System.DateTime.MaxValue : maxDate;
				_minSupportedDateTime = minDate == System.DateTime.MaxValue ? System.DateTime.MinValue : minDate;
			}
		}

		internal override EraInfo[] JapaneseEras
		{
			get
			{
				return EraTable;
			}
		}

		public System.Globalization.Calendar InnerCalendar
		{
			get
			{
				return _innerCalendar;
			}
		}

		public override int TwoDigitYearMax
		{
			get
			{
				return InnerCalendar.TwoDigitYearMax;
			}

			set
			{
				InnerCalendar.TwoDigitYearMax = value;
			}
		}

		internal virtual int EraDigitCount
		{
			get
			{
				return 3;
			}
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public override System.DateTime MaxSupportedDateTime
		{
			get
			{
				return _maxSupportedDateTime;
			}
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public override System.DateTime MinSupportedDateTime
		{
			get
			{
				return _minSupportedDateTime;
			}
		}

		public override System.DateTime AddMonths(System.DateTime time, int months)
		{
			return InnerCalendar.AddMonths(time, months);
		}

		public override System.DateTime AddYears(System.DateTime time, int years)
		{
			return InnerCalendar.AddYears(time, years);
		}

		public override int GetDayOfMonth(System.DateTime time)
		{
			return InnerCalendar.GetDayOfMonth(time);
		}

		public override System.DayOfWeek GetDayOfWeek(System.DateTime time)
		{
			return InnerCalendar.GetDayOfWeek(time);
		}

		public override int GetDayOfYear(System.DateTime time)
		{
			return InnerCalendar.GetDayOfYear(time);
		}

		public override int GetDaysInMonth(int year, int month, int era)
		{
			// Converts the era-relative year to Gregorian before asking the inner calendar; the
			// other year-and-era overloads below do the same.
			return InnerCalendar.GetDaysInMonth(ToGregorianYear(year, era), month);
		}

		public override int GetDaysInYear(int year, int era)
		{
			return InnerCalendar.GetDaysInYear(ToGregorianYear(year, era));
		}

		public override int GetEra(System.DateTime time)
		{
			EraInfo eraInfo = GetEraInfo(time);
			if (eraInfo != null)
			{
				return eraInfo.EraId;
			}

			// Returns -1 when the date matches no era.
			return -1;
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public override int GetLeapMonth(int year, int era)
		{
			return InnerCalendar.GetLeapMonth(ToGregorianYear(year, era));
		}

		public override int GetMonth(System.DateTime time)
		{
			return InnerCalendar.GetMonth(time);
		}

		public override int GetMonthsInYear(int year, int era)
		{
			return InnerCalendar.GetMonthsInYear(ToGregorianYear(year, era));
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public override int GetWeekOfYear(System.DateTime time, System.Globalization.CalendarWeekRule rule, System.DayOfWeek firstDayOfWeek)
		{
			return InnerCalendar.GetWeekOfYear(time, rule, firstDayOfWeek);
		}

		public override int GetYear(System.DateTime time)
		{
			EraInfo eraInfo = GetEraInfo(time);
			if (eraInfo != null && eraInfo.EraId != 0)
			{
				// Example: with an era whose start year is 100, a date in year 102 gives era year
				// 3. Era id 0 and unmatched dates both give -1.
				return time.Year - eraInfo.StartDate.Year + 1;
			}

			return -1;
		}

		public override bool IsLeapDay(int year, int month, int day, int era)
		{
			return InnerCalendar.IsLeapDay(ToGregorianYear(year, era), month, day);
		}

		public override bool IsLeapMonth(int year, int month, int era)
		{
			return InnerCalendar.IsLeapMonth(ToGregorianYear(year, era), month);
		}

		public override bool IsLeapYear(int year, int era)
		{
			return InnerCalendar.IsLeapYear(ToGregorianYear(year, era));
		}

		public override System.DateTime ToDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int era)
		{
			return InnerCalendar.ToDateTime(ToGregorianYear(year, era), month, day, hour, minute, second, millisecond);
		}

		internal static JapaneseCalendar Instance = new JapaneseCalendar();

		/// <summary>
		/// Each end is one tick before the next entry's start, so the ranges are contiguous without
		/// overlap; entries with id 0 bracket the numbered eras on both sides.
		/// </summary>
		internal static readonly EraInfo[] EraTable = new EraInfo[]
		{
			new EraInfo(0, System.DateTime.MinValue, new System.DateTime(1868, 9, 8).AddTicks(-1), "公元", "公", "A.D.", "A"),
			new EraInfo(1, new System.DateTime(1868, 9, 8), new System.DateTime(1912, 7, 30).AddTicks(-1), "明治", "明", "Meiji", "M"),
			new EraInfo(2, new System.DateTime(1912, 7, 30), new System.DateTime(1926, 12, 25).AddTicks(-1), "大正", "大", "Taisho", "T"),
			new EraInfo(3, new System.DateTime(1926, 12, 25), new System.DateTime(1989, 1, 8).AddTicks(-1), "昭和", "昭", "Showa", "S"),
			new EraInfo(4, new System.DateTime(1989, 1, 8), new System.DateTime(2019, 5, 1).AddTicks(-1), "平成", "平", "Heisei", "H"),
			new EraInfo(5, new System.DateTime(2019, 5, 1), new System.DateTime(2118, 1, 1).AddTicks(-1), "令和", "令", "Reiwa", "R"),
			new EraInfo(0, new System.DateTime(2118, 1, 1), System.DateTime.MaxValue, "公元", "公", "A.D.", "A")
		};
	}
}
