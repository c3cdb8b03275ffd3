/*
 * Extends the Japanese calendar with fiscal-year rules, where a fiscal year starts in a given
 * first month (1 to 12) and may straddle an era change. The methods map dates to fiscal eras and
 * fiscal era years and back to Gregorian years, count the fiscal years in an era, and give the
 * earliest and latest fiscal dates. Each method that validates the month throws
 * ArgumentOutOfRangeException for months outside 1..12, and also throws when no era matches.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	internal class JapaneseFiscalCalendar : JapaneseCalendar
	{
		public JapaneseFiscalCalendar()
			: base()
		{
		}

		public virtual int GetEraFiscalYear(int firstFiscalMonth, System.DateTime date)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			EraInfo eraInfo = GetEraInfo(date);
			if (eraInfo != null)
			{
				if (date.Year == eraInfo.StartDate.Year)
				{
					// A date in the era's start year, before the first fiscal month, from an era
					// that began before that month, still belongs to the fiscal year of the
					// previous era. If that previous era would be id 0, -1 is returned.
					if (eraInfo.StartDate.Month < firstFiscalMonth && date.Month < firstFiscalMonth)
					{
						if (eraInfo.EraId - 1 != 0)
						{
							return eraInfo.EraId - 1;
						}

						return -1;
					}
				}

				return eraInfo.EraId;
			}

			throw new System.ArgumentOutOfRangeException();
		}

		public virtual int GetFiscalYearForDate(int firstFiscalMonth, System.DateTime date)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			EraInfo eraInfo = GetEraInfo(date);
			if (eraInfo != null)
			{
				if (date.Year == eraInfo.StartDate.Year)
				{
					if (eraInfo.StartDate.Month < firstFiscalMonth)
					{
						// In that straddling case the date counts as the last fiscal year of the
						// previous era (its year count minus 1); from the first fiscal month on,
						// it counts as fiscal year 1 of the new era.
						if (date.Month < firstFiscalMonth)
						{
							return GetYearsInEra(eraInfo.EraId - 1) - 1;
						}
						else
						{
							return 1;
						}
					}
				}

				int year = GetYear(date);
				// Otherwise the era year is lowered by one before the first fiscal month; for
				// example, with first fiscal month 4, month 2 of era year 5 is fiscal year 4.
				if (date.Month < firstFiscalMonth)
				{
					return year - 1;
				}
				else
				{
					return year;
				}
			}

			throw new System.ArgumentOutOfRangeException();
		}

		public virtual int GetFiscalYearAdjusted(int firstFiscalMonth, int month, int year, int era)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			EraInfo eraInfo = GetEraInfo(era);

			if (eraInfo != null)
			{
				if (eraInfo.EndDate.Year == year)
				{
					// When the year equals the era's end year and both the end month and the given
					// month come before the first fiscal month, the result is year 1 of the next
					// era.
					if (eraInfo.EndDate.Month < firstFiscalMonth && month < firstFiscalMonth)
					{
						return ToGregorianYear(1, era + 1);
					}
				}

				// Months before the first fiscal month belong to the following era year; for
				// example, with first fiscal month 4, month 2 of fiscal year 3 maps to the
				// Gregorian year of era year 4.
				if (month < firstFiscalMonth)
				{
					return ToGregorianYear(year + 1, era);
				}
				else
				{
					return ToGregorianYear(year, era);
				}
			}

			throw new System.ArgumentOutOfRangeException();
		}

		public virtual int GetMonthFiscalYear(int firstFiscalMonth, int era)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			EraInfo eraInfo = GetEraInfo(era);
			if (eraInfo != null)
			{
				// An era that ends before the first fiscal month has one fewer fiscal year than
				// calendar years.
				if (eraInfo.EndDate.Month < firstFiscalMonth)
				{
					return GetYearsInEra(era) - 1;
				}
				else
				{
					return GetYearsInEra(era);
				}
			}

			throw new System.ArgumentOutOfRangeException();
		}

		public virtual int GetFiscalYearIncrement(int firstFiscalMonth, int era)
		{
			return 1;
		}

		public virtual System.DateTime GetLatestFiscalDate(int firstFiscalMonth)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			return MaxSupportedDateTime;
		}

		public virtual System.DateTime GetEarliestFiscalDate(int firstFiscalMonth)
		{
			if (firstFiscalMonth < 1 || firstFiscalMonth > 12)
			{
				throw new System.ArgumentOutOfRangeException("firstFiscalMonth", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "firstFiscalMonth", firstFiscalMonth.ToString(), 1, 12 }));
			}

			// Example: first fiscal month 4 gives the minimum supported date plus three months.
			return MinSupportedDateTime.AddMonths(firstFiscalMonth - 1);
		}
	}
}
