/*
 * Turns a date/time format string into an ordered array of DateDisplayField objects, one per
 * format element. A single standard format character becomes one system-format field. Any other
 * format goes through DateFormatInfo.Grammar, and each token kind is mapped to a field type. Runs
 * of literal tokens between them are folded into literal fields. The class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal abstract class DateFormatParser
{
    /// <summary>
    /// Returns null for a null or empty format. Otherwise it returns a non-empty array of fields in
    /// token order, or throws ArgumentException. Every FormatException or other failure raised
    /// inside, including from the grammar's parser, is rewrapped with the same message.
    /// </summary>
    public static DateDisplayField[] ParseDateFormat(string format)
    {
        if (string.IsNullOrEmpty(format))
        {
            return null;
        }

        try
        {
            List<DateDisplayField> fields = new List<DateDisplayField>();
            // A single character found in StandardFormatChars skips the tokenizer and becomes one
            // system-format field holding the whole format. Any other one-character format is
            // tokenized like a longer one.
            if (format.Length == 1 && (DateFormatInfo.StandardFormatChars).IndexOf(format[0]) != -1)
            {
                fields.Add((DateDisplayField)(new DateSystemFormatDisplayField(format)));
                return fields.ToArray();
            }
            // Collects the text of consecutive literal tokens so that a run of them yields one
            // literal field.
            StringBuilder literal = new StringBuilder();
            PatternTokenizer.TokenList tokens = DateFormatInfo.Grammar.Parse(format);
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Kind == (PatternTokenizer.LiteralKind))
                {
                    literal.Append(tokens[i].Text);
                    continue;
                }
                // A non-literal token ends the current literal run, so the builder is flushed into
                // a field first. This keeps each literal before the field it precedes. For tokens
                // Literal("a"), Literal("b"), LongYear, the result is a literal field "ab"
                // followed by a four-digit year field.
                if (literal.Length != 0)
                {
                    fields.Add((DateDisplayField)(new DateLiteralDisplayField(literal.ToString())));
                    literal.Remove(0, literal.Length);
                }
                //Year
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.ShortYear)))
                {
                    // For the year kinds, the first argument marks the padded form. The digit type
                    // separates the short kinds (two-digit) from the long kinds (four-digit).
                    fields.Add((DateDisplayField)(new DateYearDisplayField(false, YearDigitType.TwoDigitYear)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedShortYear)))
                {
                    fields.Add((DateDisplayField)(new DateYearDisplayField(true, YearDigitType.TwoDigitYear)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.LongYear)))
                {
                    fields.Add((DateDisplayField)(new DateYearDisplayField(false, YearDigitType.FourDigitYear)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedLongYear)))
                {
                    fields.Add((DateDisplayField)(new DateYearDisplayField(true, YearDigitType.FourDigitYear)));
                    continue;
                }
                //Month
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.Month)))
                {
                    // Only the numeric month kinds have an unpadded and padded pair. Both name
                    // kinds pass false for padding.
                    fields.Add((DateDisplayField)(new DateMonthDisplayField(false, MonthPattern.Number)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedMonth)))
                {
                    fields.Add((DateDisplayField)(new DateMonthDisplayField(true, MonthPattern.Number)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.AbbreviatedMonthName)))
                {
                    fields.Add((DateDisplayField)(new DateMonthDisplayField(false, MonthPattern.AbbreviatedMonthName)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.MonthName)))
                {
                    fields.Add((DateDisplayField)(new DateMonthDisplayField(false, MonthPattern.MonthName)));
                    continue;
                }
                //Week
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.AbbreviatedWeekdayName)))
                {
                    // Weekday fields take only a name pattern, with no padding flag.
                    fields.Add((DateDisplayField)(new DateWeekdayDisplayField(WeekdayPattern.AbbreviatedWeekdayName)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.WeekdayName)))
                {
                    fields.Add((DateDisplayField)(new DateWeekdayDisplayField(WeekdayPattern.WeekdayName)));
                    continue;
                }
                //Day
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.Day)))
                {
                    fields.Add((DateDisplayField)(new DateDayDisplayField(false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedDay)))
                {
                    fields.Add((DateDisplayField)(new DateDayDisplayField(true)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.Hour)))
                {
                    // Hour and PaddedHour use the hour field with false as the second argument.
                    // The short-hour kinds use a separate field type in Hour0As12 mode.
                    fields.Add((DateDisplayField)(new DateHourDisplayField(false, false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedHour)))
                {
                    fields.Add((DateDisplayField)(new DateHourDisplayField(true, false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.ShortHour)))
                {
                    fields.Add((DateDisplayField)(new DateShortHourDisplayField(false, Hour12Mode.Hour0As12)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedShortHour)))
                {
                    fields.Add((DateDisplayField)(new DateShortHourDisplayField(true, Hour12Mode.Hour0As12)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.Minute)))
                {
                    fields.Add((DateDisplayField)(new DateMinuteDisplayField(false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedMinute)))
                {
                    fields.Add((DateDisplayField)(new DateMinuteDisplayField(true)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.Second)))
                {
                    fields.Add((DateDisplayField)(new DateSecondDisplayField(false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedSecond)))
                {
                    fields.Add((DateDisplayField)(new DateSecondDisplayField(true)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.AbbreviatedAmPm)))
                {
                    fields.Add((DateDisplayField)(new DateAmPmDisplayField(AmPmPattern.AbbreviatedAmPmDesignator)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.AmPm)))
                {
                    fields.Add((DateDisplayField)(new DateAmPmDisplayField(AmPmPattern.AmPmDesignator)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.EraSymbol)))
                {
                    fields.Add((DateDisplayField)(new DateEraDisplayField(EraPattern.Symbol)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.AbbreviatedEraName)))
                {
                    fields.Add((DateDisplayField)(new DateEraDisplayField(EraPattern.AbbreviatedEraName)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.EraName)))
                {
                    fields.Add((DateDisplayField)(new DateEraDisplayField(EraPattern.EraName)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.EraYear)))
                {
                    // Era-year fields take a padding flag and then whether the kind is a
                    // WithFirstYear variant. The four kinds cover every combination of the two
                    // flags.
                    fields.Add((DateDisplayField)(new DateEraYearDisplayField(false, false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedEraYear)))
                {
                    fields.Add((DateDisplayField)(new DateEraYearDisplayField(true, false)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.EraYearWithFirstYear)))
                {
                    fields.Add((DateDisplayField)(new DateEraYearDisplayField(false, true)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.PaddedEraYearWithFirstYear)))
                {
                    fields.Add((DateDisplayField)(new DateEraYearDisplayField(true, true)));
                    continue;
                }
                if ((tokens[i].Kind == (DateFormatInfo.TokenKind.AnnoDomini)))
                {
                    fields.Add((DateDisplayField)(new DateADDisplayField()));
                    continue;
                }
                // Any token kind not matched above rejects the whole format instead of being
                // skipped.
                throw new FormatException(SR.GetString("FormatException.ValueIsNotVaild", "Format", format));
            }
            // Flushes a literal run at the end of the format, which the loop alone would leave
            // unwritten.
            if (literal.Length != 0)
            {
                fields.Add((DateDisplayField)(new DateLiteralDisplayField(literal.ToString())));
                literal.Remove(0, literal.Length);
            }
            // Reached when the grammar returns no tokens at all.
            if (fields.Count == 0)
            {
                throw new FormatException(SR.GetString("FormatException.ValueIsNotVaild", "Format", format));
            }
            return fields.ToArray();
        }
        catch (Exception ex)
        {
            // Callers see only ArgumentException for a bad format, with the original exception
            // kept as InnerException.
            throw new ArgumentException(ex.Message, ex);
        }
    }
}
