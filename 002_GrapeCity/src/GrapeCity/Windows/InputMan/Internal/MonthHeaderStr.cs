/*
 * Turns a year and month into header text from a pattern. ParseFormat splits the pattern into
 * literal text and runs of the keyword letters y, M, g and e, with a backslash copying the next
 * character literally. CreateItems cuts each run into items of at most 4 letters for y and M, 3
 * for g and 2 for e. GetText renders each item with the Japanese calendar names from
 * CalendarProvider. Era parts appear only when the year and month are valid and an era is found.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Collections;
using System.Text;

namespace GrapeCity.Windows.InputMan.Internal
{
	[Serializable]
	internal class MonthHeaderStr
	{
		[Serializable]
		private enum ItemType
		{
			Literal,
			Era,
			EraYear,
			Year,
			Month
		}

		/// <summary>
		/// Holds one parsed piece of the pattern: literal text, or a keyword type with its letter
		/// count in Length.
		/// </summary>
		[Serializable]
		private class HeaderItem
		{
			private ItemType _type;

			private string _text;

			private int _length;

			public ItemType Type => _type;

			public string Text => _text;

			public int Length => _length;

			public HeaderItem(ItemType type, string text, int length)
			{
				_type = type;
				_text = text;
				_length = length;
			}

			public HeaderItem(ItemType type, string text)
				: this(type, text, text.Length)
			{
			}

			public HeaderItem(ItemType type, int length)
				: this(type, "", length)
			{
			}
		}

		private static char[] _keywords = new char[5]
		{
			'y',
			'M',
			'g',
			'e',
			'\\'
		};

		/// <summary>
		/// For example, 'y' with count 6 gives Year items of length 4 and 2. An unknown keyword
		/// yields an empty array.
		/// </summary>
		private static object[] CreateItems(char keyword, int count)
		{
			ArrayList arrayList = new ArrayList();
			switch (keyword)
			{
			case 'y':
				for (int i = 0; i < count / 4; i++)
				{
					arrayList.Add(new HeaderItem(ItemType.Year, 4));
				}
				if (count % 4 > 0)
				{
					arrayList.Add(new HeaderItem(ItemType.Year, count % 4));
				}
				break;
			case 'M':
				for (int i = 0; i < count / 4; i++)
				{
					arrayList.Add(new HeaderItem(ItemType.Month, 4));
				}
				if (count % 4 > 0)
				{
					arrayList.Add(new HeaderItem(ItemType.Month, count % 4));
				}
				break;
			case 'g':
				for (int i = 0; i < count / 3; i++)
				{
					arrayList.Add(new HeaderItem(ItemType.Era, 3));
				}
				if (count % 3 > 0)
				{
					arrayList.Add(new HeaderItem(ItemType.Era, count % 3));
				}
				break;
			case 'e':
				for (int i = 0; i < count / 2; i++)
				{
					arrayList.Add(new HeaderItem(ItemType.EraYear, 2));
				}
				if (count % 2 > 0)
				{
					arrayList.Add(new HeaderItem(ItemType.EraYear, count % 2));
				}
				break;
			}
			return arrayList.ToArray();
		}

		private static ArrayList ParseFormat(string format)
		{
			ArrayList arrayList = new ArrayList();
			if (string.IsNullOrEmpty(format))
			{
				return arrayList;
			}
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
				// A run ends when a different character arrives. Pending literal text is flushed
				// only when a keyword or backslash starts, so consecutive literal characters
				// become one item.
				if (num > 0 && currentKeyword != ch)
				{
					arrayList.AddRange(CreateItems(currentKeyword, num));
					num = 0;
				}
				else if (num == 0 && text.Length > 0 && ch.ToString().IndexOfAny(_keywords) != -1)
				{
					arrayList.Add(new HeaderItem(ItemType.Literal, text));
					text = "";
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
			// Flushes whatever run or literal text is still pending at the end of the pattern.
			if (num > 0)
			{
				arrayList.AddRange(CreateItems(currentKeyword, num));
			}
			else if (text.Length > 0)
			{
				arrayList.Add(new HeaderItem(ItemType.Literal, text));
			}
			return arrayList;
		}

		public static string GetText(int year, int month, string format)
		{
			ArrayList arrayList = ParseFormat(format);
			if (arrayList == null || arrayList.Count == 0)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			bool flag = false;
			DateTime dateTime = DateTime.Today;
			// An invalid year or month hides era output and makes era years fall back to the plain
			// year. The era lookup then uses today's date.
			if (1 > year || year > 9999 || month < 1 || month > 12)
			{
				flag = true;
			}
			else
			{
				dateTime = new DateTime(year, month, DateTime.DaysInMonth(year, month));
			}
			if (arrayList.Count > 0)
			{
				CalendarNames calendarNames = CalendarProvider.JapaneseCalendarNames;
				EraInfo eraInfo = calendarNames.Calendar.GetEraInfo(dateTime);
				for (int i = 0; i < arrayList.Count; i++)
				{
					HeaderItem headerItem = (HeaderItem)arrayList[i];
					switch (headerItem.Type)
					{
					case ItemType.Era:
						if (!flag && eraInfo != null && calendarNames.Calendar.GetYear(dateTime) >= 0)
						{
							// The letter count picks the name form: 1 gives RomanName, 2 gives
							// ShortName and 3 gives EraName.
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
					case ItemType.EraYear:
						if (!flag && eraInfo != null && calendarNames.Calendar.GetYear(dateTime) >= 0)
						{
							// Pads the era year to the run length, so "ee" with era year 5 gives
							// "05".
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
					case ItemType.Month:
						// A month outside 1 to 12 is printed as a number.
						if (headerItem.Length <= 2 || month < 1 || month > 12)
						{
							stringBuilder.AppendFormat("{0:d" + headerItem.Length.ToString() + "}", month);
						}
						else if (headerItem.Length == 3)
						{
							// Name arrays are indexed from 0, so month 1 reads element 0.
							stringBuilder.Append(calendarNames.AbbreviatedMonthGenitiveNames[month - 1]);
						}
						else
						{
							stringBuilder.Append(calendarNames.MonthNames[month - 1]);
						}
						break;
					case ItemType.Year:
						// One or two letters show year % 100, so year 1234 with "yy" gives "34".
						// Three letters show the full year unpadded, and four pad it to four
						// digits.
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
						// Literal items are copied as parsed, with escape backslashes already
						// removed.
						stringBuilder.Append(headerItem.Text);
						break;
					}
				}
			}
			return stringBuilder.ToString();
		}
	}
}
