/*
 * Turns a year and month into header text from a pattern. Which letters count as keywords depends
 * on the calendar mode. When mode is its zero value, y, M, g, e and backslash are keywords.
 * Otherwise isMonthMode picks only M and backslash, or y, g, e and backslash. Any other character,
 * including a letter left out of the set, is copied as literal text. Items are rendered with the
 * Japanese calendar names from CalendarProvider.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Collections;

namespace GrapeCity.Windows.InputMan.Internal
{
	[Serializable]
	internal class YearHeaderStr
	{
		private enum YearItemType
		{
			Literal,
			Era,
			EraYear,
			Year,
			Month
		}

		/// <summary>
		/// Holds one parsed pattern piece: literal text, or a keyword type with its letter count.
		/// </summary>
		private class YearFormatItem
		{
			private YearItemType _type;

			private string _text;

			private int _length;

			public YearItemType Type => _type;

			public string Text => _text;

			public int Length => _length;

			public YearFormatItem(YearItemType type, string text, int length)
			{
				_type = type;
				_text = text;
				_length = length;
			}

			public YearFormatItem(YearItemType type, string text)
				: this(type, text, text.Length)
			{
			}

			public YearFormatItem(YearItemType type, int length)
				: this(type, "", length)
			{
			}
		}

		private static char[] _monthDayKeywords = new char[5]
		{
			'y',
			'M',
			'g',
			'e',
			'\\'
		};

		private static char[] _yearKeywords = new char[4]
		{
			'y',
			'g',
			'e',
			'\\'
		};

		private static char[] _monthKeywords = new char[2]
		{
			'M',
			'\\'
		};

		/// <summary>
		/// Splits a run of one keyword into items of at most 4 letters for y and M, 3 for g and 2
		/// for e. For example, 'g' with count 4 gives lengths 3 and 1.
		/// </summary>
		private static object[] CreateItems(char keyword, int count)
		{
			ArrayList arrayList = new ArrayList();
			switch (keyword)
			{
			case 'y':
				for (int j = 0; j < count / 4; j++)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Year, 4));
				}
				if (count % 4 > 0)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Year, count % 4));
				}
				break;
			case 'M':
				for (int i = 0; i < count / 4; i++)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Month, 4));
				}
				if (count % 4 > 0)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Month, count % 4));
				}
				break;
			case 'g':
				for (int k = 0; k < count / 3; k++)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Era, 3));
				}
				if (count % 3 > 0)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Era, count % 3));
				}
				break;
			case 'e':
				for (int l = 0; l < count / 2; l++)
				{
					arrayList.Add(new YearFormatItem(YearItemType.EraYear, 2));
				}
				if (count % 2 > 0)
				{
					arrayList.Add(new YearFormatItem(YearItemType.EraYear, count % 2));
				}
				break;
			}
			return arrayList.ToArray();
		}

		private static ArrayList ParseFormat(string format, CalendarMode mode, bool isMonthMode)
		{
			ArrayList arrayList = new ArrayList();
			if (string.IsNullOrEmpty(format))
			{
				return arrayList;
			}
			// For example, with a non-zero mode and isMonthMode set, "yyyy" is not a keyword run
			// and comes out as literal text.
			char[] keywords = ((mode != 0) ? (isMonthMode ? _monthKeywords : _yearKeywords) : _monthDayKeywords);
			char currentKeyword = '\0';
			int num = 0;
			bool flag = false;
			string text = "";
			for (int i = 0; i < format.Length; i++)
			{
				char ch = format[i];
				if (flag)
				{
					flag = false;
					text += ch;
					continue;
				}
				// A run ends at the first different character, which then starts its own run or
				// joins the literal text.
				if (num > 0 && currentKeyword != ch)
				{
					arrayList.AddRange(CreateItems(currentKeyword, num));
					num = 0;
				}
				else if (num == 0 && text.Length > 0 && ch.ToString().IndexOfAny(keywords) != -1)
				{
					arrayList.Add(new YearFormatItem(YearItemType.Literal, text));
					text = "";
				}
				// Characters outside this mode's keyword set go straight to the literal text.
				if (ch.ToString().IndexOfAny(keywords) == -1)
				{
					text += ch;
					continue;
				}
				switch (ch)
				{
				case 'M':
				case 'e':
				case 'g':
				case 'y':
					if (num == 0)
					{
						currentKeyword = ch;
					}
					num++;
					break;
				case '\\':
					flag = true;
					break;
				default:
					text += ch;
					break;
				}
			}
			// Flushes the run or literal text still pending at the end of the pattern.
			if (num > 0)
			{
				arrayList.AddRange(CreateItems(currentKeyword, num));
			}
			else if (text.Length > 0)
			{
				arrayList.Add(new YearFormatItem(YearItemType.Literal, text));
			}
			return arrayList;
		}

		public static string GetText(int year, int month, string format, CalendarMode mode, bool isMonthMode)
		{
			ArrayList arrayList = ParseFormat(format, mode, isMonthMode);
			if (arrayList == null || arrayList.Count == 0)
			{
				return string.Empty;
			}
			DateTime dateTime = DateTime.Today;
			bool flag = false;
			// A year outside 1 to 9999 or a month outside 1 to 12 leaves era parts out and makes
			// era years fall back to the plain year. Today's date then serves only the era lookup.
			if (1 > year || year > 9999 || month < 1 || month > 12)
			{
				flag = true;
			}
			else
			{
				dateTime = new DateTime(year, month, DateTime.DaysInMonth(year, month));
			}
			CalendarNames calendarNames = CalendarProvider.JapaneseCalendarNames;
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			if (arrayList.Count > 0)
			{
				CalendarNames calendar = CalendarProvider.JapaneseCalendarNames;
				EraInfo eraInfo = calendar.Calendar.GetEraInfo(dateTime);
				for (int i = 0; i < arrayList.Count; i++)
				{
					YearFormatItem headerItem = (YearFormatItem)arrayList[i];
					switch (headerItem.Type)
					{
					case YearItemType.Era:
						if (!flag && eraInfo != null && calendarNames.Calendar.GetYear(dateTime) >= 0)
						{
							// One letter gives RomanName, two give ShortName and three give
							// EraName.
							if (headerItem.Length == 1)
							{
								stringBuilder.Append(eraInfo.RomanName);
							}
							else if (headerItem.Length == 2)
							{
								stringBuilder.Append(eraInfo.ShortName);
							}
							else
							{
								stringBuilder.Append(eraInfo.EraName);
							}
						}
						break;
					case YearItemType.EraYear:
						if (!flag && eraInfo != null && calendarNames.Calendar.GetYear(dateTime) >= 0)
						{
							stringBuilder.AppendFormat("{0:d" + headerItem.Length.ToString() + "}", calendarNames.Calendar.GetYear(dateTime));
						}
						else if (headerItem.Length == 1)
						{
							stringBuilder.Append(year.ToString());
						}
						else
						{
							stringBuilder.AppendFormat("{0:d4}", year);
						}
						break;
					case YearItemType.Month:
						// One or two letters print the month number padded to that width. Longer
						// runs print the plain number for a month outside 1 to 12. Otherwise three
						// letters give the abbreviated genitive name and four the full name.
						if (headerItem.Length <= 2)
						{
							stringBuilder.AppendFormat("{0:d" + headerItem.Length.ToString() + "}", month);
						}
						else if (month < 1 || month > 12)
						{
							stringBuilder.Append(month.ToString());
						}
						else if (headerItem.Length == 3)
						{
							stringBuilder.Append(calendar.AbbreviatedMonthGenitiveNames[month - 1]);
						}
						else
						{
							stringBuilder.Append(calendar.MonthNames[month - 1]);
						}
						break;
					case YearItemType.Year:
						// One or two letters print year % 100 padded, so 1234 gives "34". Three
						// print the full year, and four pad it to four digits.
						if (headerItem.Length <= 2)
						{
							stringBuilder.AppendFormat("{0:d" + headerItem.Length.ToString() + "}", year % 100);
						}
						else if (headerItem.Length == 3)
						{
							stringBuilder.Append(year.ToString());
						}
						else
						{
							stringBuilder.AppendFormat("{0:d" + headerItem.Length.ToString() + "}", year);
						}
						break;
					default:
						stringBuilder.Append(headerItem.Text);
						break;
					}
				}
			}
			return stringBuilder.ToString();
		}
	}
}
