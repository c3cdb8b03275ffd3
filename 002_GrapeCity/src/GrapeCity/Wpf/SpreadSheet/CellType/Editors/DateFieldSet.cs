/*
 * Turns a date format pattern into an ordered list of date fields, held in a DateFieldCollection.
 * DateFormatInfo.Grammar tokenises the pattern. Literal tokens are gathered in a buffer and
 * flushed as one DateLiteralField when a field token or the end of the pattern arrives, and every
 * other token goes to CreateField. A FormatException from either step is rethrown as
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The input format of a date-time control: the fields the date is typed in.
    /// </summary>
    public class DateFieldSet
    {
        private readonly DateFieldCollection _fields;

        public DateFieldSet()
        {
            // Fields hands this collection out directly, so callers can add or remove fields after
            // construction.
            _fields = new DateFieldCollection();
        }

        /// <summary>
        /// Builds the fields from a date format pattern ("yyyy/MM/dd", "ggge/M/d HH:mm", ...);
        /// runs of literal text become one literal field each. Parts that cannot be typed (the
        /// weekday, the A.D. mark) or an unreadable pattern throw ArgumentException.
        /// </summary>
        public DateFieldSet(string pattern)
            : this()
        {
            // The whole list is built before the loop, so when parsing throws, no field has been
            // added; otherwise fields keep pattern order.
            foreach (DateField field in ParsePattern(pattern))
            {
                _fields.Add(field);
            }
        }

        public DateFieldCollection Fields
        {
            get { return _fields; }
        }

        internal FieldCollection FieldsInternal
        {
            get { return _fields; }
        }

        public bool HasFields
        {
            // True for any field, including a pattern of only literal text, which still yields one
            // literal field.
            get { return _fields.Count > 0; }
        }

        private static List<DateField> ParsePattern(string pattern)
        {
            List<DateField> fields = new List<DateField>();
            // A null or empty pattern gives no fields and no exception.
            if (string.IsNullOrEmpty(pattern))
            {
                return fields;
            }
            try
            {
                StringBuilder literal = new StringBuilder();
                PatternTokenizer.TokenList tokens = DateFormatInfo.Grammar.Parse(pattern);
                for (int i = 0; i < tokens.Count; i++)
                {
                    object kind = tokens[i].Kind;
                    if (kind == PatternTokenizer.LiteralKind)
                    {
                        // Literal tokens are gathered rather than added, so adjacent separators
                        // and quoted text become one field: "yyyy/ MM" gives year, the literal "/
                        // ", then month.
                        literal.Append(tokens[i].Text);
                        continue;
                    }
                    if (literal.Length != 0)
                    {
                        fields.Add(new DateLiteralField(literal.ToString()));
                        // The buffer is cleared before the next field so literals on either side
                        // of a field stay apart: "HH:mm:ss" gives hour, ":", minute, ":", second.
                        literal.Length = 0;
                    }
                    fields.Add(CreateField(kind, pattern));
                }
                // A literal at the end of the pattern has no following field to flush it, so it is
                // added here.
                if (literal.Length != 0)
                {
                    fields.Add(new DateLiteralField(literal.ToString()));
                }
            }
            catch (FormatException ex)
            {
                // The message is kept, and the FormatException becomes the inner exception.
                throw new ArgumentException(ex.Message, ex);
            }
            return fields;
        }

        private static DateField CreateField(object kind, string pattern)
        {
            // Each plain token kind and its padded counterpart map to the same field, so the
            // padding written in the pattern is not passed on.
            if (kind == DateFormatInfo.TokenKind.LongYear || kind == DateFormatInfo.TokenKind.PaddedLongYear)
            {
                return new DateYearField(YearDigitType.FourDigitYear);
            }
            if (kind == DateFormatInfo.TokenKind.ShortYear || kind == DateFormatInfo.TokenKind.PaddedShortYear)
            {
                return new DateYearField(YearDigitType.TwoDigitYear);
            }
            if (kind == DateFormatInfo.TokenKind.Month || kind == DateFormatInfo.TokenKind.PaddedMonth)
            {
                return new DateMonthField(MonthPattern.Number);
            }
            if (kind == DateFormatInfo.TokenKind.AbbreviatedMonthName)
            {
                return new DateMonthField(MonthPattern.AbbreviatedMonthName);
            }
            if (kind == DateFormatInfo.TokenKind.MonthName)
            {
                return new DateMonthField(MonthPattern.MonthName);
            }
            if (kind == DateFormatInfo.TokenKind.Day || kind == DateFormatInfo.TokenKind.PaddedDay)
            {
                return new DateDayField();
            }
            if (kind == DateFormatInfo.TokenKind.Hour || kind == DateFormatInfo.TokenKind.PaddedHour)
            {
                return new DateHourField(false);
            }
            if (kind == DateFormatInfo.TokenKind.ShortHour || kind == DateFormatInfo.TokenKind.PaddedShortHour)
            {
                return new DateHourField(true);
            }
            if (kind == DateFormatInfo.TokenKind.Minute || kind == DateFormatInfo.TokenKind.PaddedMinute)
            {
                return new DateMinuteField();
            }
            if (kind == DateFormatInfo.TokenKind.Second || kind == DateFormatInfo.TokenKind.PaddedSecond)
            {
                return new DateSecondField();
            }
            // Both AM/PM token kinds give the same DateAmPmField, whose list always offers the
            // culture's full designators.
            if (kind == DateFormatInfo.TokenKind.AbbreviatedAmPm || kind == DateFormatInfo.TokenKind.AmPm)
            {
                return new DateAmPmField();
            }
            if (kind == DateFormatInfo.TokenKind.EraSymbol)
            {
                return new DateEraField(EraPattern.Symbol);
            }
            if (kind == DateFormatInfo.TokenKind.AbbreviatedEraName)
            {
                return new DateEraField(EraPattern.AbbreviatedEraName);
            }
            if (kind == DateFormatInfo.TokenKind.EraName)
            {
                return new DateEraField(EraPattern.EraName);
            }
            // All four era-year kinds, with or without the first-year form, give one
            // DateEraYearField.
            if (kind == DateFormatInfo.TokenKind.EraYear || kind == DateFormatInfo.TokenKind.PaddedEraYear
                || kind == DateFormatInfo.TokenKind.EraYearWithFirstYear || kind == DateFormatInfo.TokenKind.PaddedEraYearWithFirstYear)
            {
                return new DateEraYearField();
            }
            // Any token kind not matched above ends here, and ParsePattern rethrows it as
            // ArgumentException with the same message.
            throw new FormatException(SR.GetString("FormatException.ValueIsNotVaild", "Format", pattern));
        }
    }
}
