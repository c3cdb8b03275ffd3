/*
 * Maps between calendar dates and fiscal years, naming each fiscal year by the calendar year in
 * which it begins. The first fiscal month must be 1 to 12; any other value throws
 * ArgumentOutOfRangeException. Results are clamped to the supported date range, and the era-based
 * methods throw when the date has no era.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	internal class FiscalCalendar : FiscalCalendarBase
	{
		public FiscalCalendar()
			: base()
		{
		}

		public virtual int GetFiscalYear(int firstFiscalMonth, System.DateTime date)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			// Example with first fiscal month 4: month 2 of year Y belongs to fiscal year Y-1,
			// while months 4 through 12 belong to Y.
			if (date.Month >= firstFiscalMonth)
			{
				return date.Year;
			}

			if (date.Year >= MinSupportedDateTime.Year)
			{
				return date.Year - 1;
			}

			// A date whose year is below the minimum supported year returns the minimum year.
			return MinSupportedDateTime.Year;
		}

		public virtual int GetAdjustedFiscalYear(int year, int firstFiscalMonth, int month)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			// Inverse mapping: with first fiscal month 4, month 2 of fiscal year Y falls in
			// calendar year Y+1. The result is capped at the maximum supported year.
			if (month >= firstFiscalMonth)
			{
				return year;
			}

			if (year < MaxSupportedDateTime.Year)
			{
				return year + 1;
			}

			return MaxSupportedDateTime.Year;
		}

		public virtual int GetFiscalYearFromEraEnd(int firstFiscalMonth, System.DateTime date)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			EraInfo eraInfo = GetEraInfo(date);
			if (eraInfo == null)
			{
				throw new System.ArgumentOutOfRangeException("dateTime");
			}

			// An era that ends before the first fiscal month ends within the fiscal year that
			// began in the previous calendar year.
			if (eraInfo.EndDate.Month < firstFiscalMonth)
			{
				return eraInfo.EndDate.Year - 1;
			}

			return eraInfo.EndDate.Year;
		}

		public virtual int GetFiscalYearFromEraStart(int firstFiscalMonth, System.DateTime date)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			EraInfo eraInfo = GetEraInfo(date);
			if (eraInfo == null)
			{
				throw new System.ArgumentOutOfRangeException("dateTime");
			}

			// The same rule applied to the era's start date.
			if (eraInfo.StartDate.Month < firstFiscalMonth)
			{
				return eraInfo.StartDate.Year - 1;
			}

			return eraInfo.StartDate.Year;
		}
	}
}
