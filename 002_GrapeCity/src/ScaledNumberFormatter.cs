using System;

/// <summary>
/// Formats decimal values with a pattern of the form "digits[digits:suffix]".
/// </summary>
internal class ScaledNumberFormatter
{
	#region Const
	internal const char ZeroDigit = '0';
	internal const char HashDigit = '#';
	internal const char DotChar = '.';
	internal const char CommaChar = ',';

	internal const string HashPlaceholders = "############################";

	internal const int MaxPatternLength = 28;

	public const char OpenBracket = '[';
	public const char CloseBracket = ']';
	public const char ColonChar = ':';
	#endregion Const

	#region Field
	/// <summary>
	/// Format pattern of the numeric part.
	/// </summary>
	private string pvintData = string.Empty;

	private string decimalValue = DotChar.ToString();
	private string thousandValue = CommaChar.ToString();

	private int CustomDecimalPointIndex = -1;

	/// <summary>
	/// Text appended after the formatted value.
	/// </summary>
	private string pvstrRangeName = string.Empty;

	private bool isValidFormat = false;
	private int[] decimalCharIndex;

	#endregion Field


	#region Construct func.
	public ScaledNumberFormatter(string strFromat)
	{
		this.isValidFormat = ParsePattern(strFromat);
	}
	#endregion Construct func.

	#region Property.
	/// <summary>
	/// Indicate either current format info is valid.
	/// </summary>
	public bool IsValid
	{
		get { return this.isValidFormat; }
	}

	public string DecimalPoint
	{
		get { return this.decimalValue; }
		set { this.decimalValue = value; }
	}

	public string GroupSeparator
	{
		get { return this.thousandValue; }
		set { this.thousandValue = value; }
	}

	internal string Suffix
	{
		get { return this.pvstrRangeName; }
	}
	#endregion Property.

	#region Protected method.
	/// <summary>
	/// Valid the pvstrFormat.
	/// </summary>
	/// <param name="strFormat">formating string</param>
	/// <returns>valid / not valid</returns>
	protected bool ParsePattern(string strFormat)
	{
		#region Statement 1.
		if (strFormat == null || strFormat.Length == 0)
		{
			return false;
		}
		#endregion Statement 1.

		#region Statement 2.
		int leftMarkIndex = strFormat.IndexOf(OpenBracket);
		int rightMarkIndex = strFormat.LastIndexOf(CloseBracket);
		// Only the first colon counts, so any later colon becomes part of the suffix.
		int colonIndex = strFormat.IndexOf(ColonChar);
		// The pattern must have a '[', end with its only ']', and have a colon inside the brackets
		// with at least one character between '[' and the colon.
		if (leftMarkIndex == -1)
		{
			return false;
		}
		else if (rightMarkIndex != strFormat.Length - 1)
		{
			return false;
		}
		else if (colonIndex == -1)
		{
			return false;
		}
		else if ((colonIndex <= leftMarkIndex) || (colonIndex >= rightMarkIndex))
		{
			return false;
		}
		else if (strFormat.IndexOf(CloseBracket) != rightMarkIndex)
		{
			return false;
		}
		else if (colonIndex - leftMarkIndex <= 1)
		{
			return false;
		}
		#endregion Statement 2.

		#region Statement 3.
		// Everything before the colon with the '[' removed, so the digits outside and inside the
		// brackets are checked as one number pattern.
		string strRangeName = strFormat.Substring(0, colonIndex);
		strRangeName = strRangeName.Replace(OpenBracket.ToString(), string.Empty);

		// Return false if the range name is not valid.
		if (IsValidRangeName(strRangeName) == false)
		{
			return false;
		}
		#endregion Statement 3.

		#region Statement 4.
		// Must run before pvintData is rebuilt below, because it works on the original pattern.
		Parser(strFormat, leftMarkIndex, colonIndex);
		// Set the suffix part.
		this.pvstrRangeName =
			strFormat.Substring(colonIndex + 1, rightMarkIndex - colonIndex - 1);

		// Set the pvintData part and remove the group separators.
		this.pvintData = strFormat.Substring(0, leftMarkIndex);
		int pointPos = this.pvintData.IndexOf(DotChar);
		string leftData = string.Empty;
		if (pointPos == -1)
		{
			leftData = this.pvintData;
		}
		else
		{
			leftData = this.pvintData.Substring(0, pointPos);
		}

		System.Collections.Generic.List<int> intIndex = new System.Collections.Generic.List<int>();
		// Stores each comma's distance from the right end of the integer part. For "#,###,##0" the
		// distances are 3 and 7. AddDecimalString inserts separators in this order, so the later
		// distance already counts the first inserted separator: "1234567" becomes "1234,567" and
		// then "1,234,567".
		for (int i = leftData.Length - 1; i >= 0; i--)
		{
			if (leftData[i] == CommaChar)
			{
				intIndex.Add(leftData.Length - 1 - i);
			}
		}

		this.decimalCharIndex = new int[intIndex.Count];
		intIndex.CopyTo(this.decimalCharIndex);

		leftData = leftData.Replace(CommaChar.ToString(), string.Empty);
		this.pvintData = this.pvintData.Replace(CommaChar.ToString(), string.Empty);

		// Pad the integer part with '#'.
		for (int i = 0; i < HashPlaceholders.Length - leftData.Length; i++)
		{
			this.pvintData = HashDigit + this.pvintData;
		}
		#endregion Statement 4.

		return true;
	}

	/// <summary>
	/// Parser a string into string-format and range-name.
	/// </summary>
	/// <param name="strFormat">format</param>
	/// <param name="leftMarkIndex">the index of left-info-mark("[") of the formating</param>
	/// <param name="colonIndex">the index of colon(":") of the formating</param>
	private void Parser(string strFormat, int leftMarkIndex, int colonIndex)
	{
		#region Search decimal position.
		int decIndex = strFormat.IndexOf(DotChar/*'.'*/, 0, colonIndex);
		if (decIndex != -1)
		{
			// Gives the power of ten to scale by. For "0[000:K]" it is 5-1-1 = 3, so 12345 is
			// divided by 1000. For "0.0[0:K]" it is 1-3+1 = -1, which takes the other branch in
			// Format.
			this.CustomDecimalPointIndex = decIndex < leftMarkIndex ? decIndex - leftMarkIndex + 1 : decIndex - leftMarkIndex - 1;

			if (decIndex > leftMarkIndex)
			{
				// Commas inside the brackets are not digits, so they are subtracted from the
				// count.
				string tempStr = strFormat.Substring(leftMarkIndex + 1, decIndex - leftMarkIndex);
				int i = 0;
				for (int j = 0; j < tempStr.Length; j++)
				{
					if (tempStr[j] == CommaChar)
					{
						i++;
					}
				}
				this.CustomDecimalPointIndex -= i;
			}
		}
		else
		{
			this.CustomDecimalPointIndex = colonIndex - leftMarkIndex - 1;
			string tempStr = strFormat.Substring(leftMarkIndex + 1, colonIndex - leftMarkIndex);
			int i = 0;
			for (int j = 0; j < tempStr.Length; j++)
			{
				if (tempStr[j] == CommaChar)
				{
					i++;
				}
			}
			this.CustomDecimalPointIndex -= i;
		}
		#endregion Search decimal position.
	}

	/// <summary>
	/// Add thousual separator.
	/// </summary>
	/// <param name="decimalString"></param>
	/// <returns></returns>
	private string AddDecimalString(string decimalString)
	{
		decimalString = decimalString == null ? string.Empty : decimalString;

		// A '\0' separator is treated as having no separator.
		this.GroupSeparator = this.GroupSeparator == '\0'.ToString() ? string.Empty : this.GroupSeparator;

		if (string.IsNullOrEmpty(this.GroupSeparator))
		{
			return decimalString;
		}
		for (int i = 0; i < this.decimalCharIndex.Length; i++)
		{
			// Stops when the next separator would land at or before the first character.
			if (this.decimalCharIndex[i] >= decimalString.Length)
			{
				break;
			}
			decimalString = decimalString.Insert(decimalString.Length - this.decimalCharIndex[i], this.GroupSeparator);
		}
		return decimalString;
	}

	/// <summary>
	/// Check for a valid array range name.
	/// </summary>
	/// <param name="strRangeName">the range name</param>
	/// <returns>true if the string is valid RangeName, false otherwise</returns>
	private bool IsValidRangeName(string strRangeName)
	{
		// Error Case: if the length of numeric part is greater than MaxPatternLength.
		if (strRangeName.Replace(CommaChar.ToString(), string.Empty).Replace(DotChar.ToString(), string.Empty).Length > MaxPatternLength)
		{
			return false;
		}

		int pointPos = strRangeName.IndexOf('.');
		// A pattern that ends in a point has no fraction digits and is rejected.
		if (pointPos == strRangeName.Length - 1)
		{
			return false;
		}

		bool flag = false;
		if (pointPos == -1)
		{
			flag = IsValidIntegerPart(strRangeName);
		}
		else
		{
			flag = IsValidIntegerPart(strRangeName.Substring(0, pointPos));
			flag &= IsValidFractionPart(strRangeName.Substring(pointPos + 1));
		}
		return flag;
	}

	public string Format(decimal value)
	{
		decimal worth = value;
		string str = string.Empty;

		// Zero or negative means the scale never divides. The absolute value is passed to
		// DecimalRounding.RoundAwayFromZero.
		if (CustomDecimalPointIndex <= 0)
		{
			// no digit at the right of point. round off the digit which is left to point instead of rounding to an integer 
			worth = DecimalRounding.RoundAwayFromZero(worth, System.Math.Abs(this.CustomDecimalPointIndex));
		}
		else
		{
			// have digits right to the point.
			for (int i = 0; i < this.CustomDecimalPointIndex; i++)
			{
				// Divides once per scaled digit. With 3 scaled digits, 12345 becomes 12.345 before
				// it is passed to DecimalRounding.RoundAwayFromZero with 0.
				worth /= new decimal(10);
			}
			worth = DecimalRounding.RoundAwayFromZero(worth, 0);
		}

		int pointPos = pvintData.IndexOf(DotChar/*'.'*/);

		if (worth == decimal.Zero)
		{
			// A zero shown through '#' placeholders only would print as empty text, so "0" is used
			// instead.
			if (pvintData.EndsWith(HashDigit.ToString()/*'#'*/))
			{
				// Remain format if data is '#'
				str = "0";
			}
			else
			{
				str = worth.ToString(pvintData, System.Globalization.CultureInfo.CurrentCulture);
			}
		}
		else
		{
			str = worth.ToString(pvintData, System.Globalization.CultureInfo.CurrentCulture);
		}

		#region InsertSeperator
		int fcharindex = str.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);

		string tempStr = string.Empty;
		if (fcharindex != -1)
		{
			tempStr = str.Substring(0, fcharindex);
		}
		else
		{
			tempStr = str;
		}

		// Separators go into the integer part only. The fraction and anything after it are kept
		// unchanged.
		if (!string.IsNullOrEmpty(tempStr))
		{
			// A leading minus sign is no digit: the separators go between the digits after it.
			string sign = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
			string signPart = worth < decimal.Zero && tempStr.StartsWith(sign) ? sign : string.Empty;
			str = signPart + AddDecimalString(tempStr.Substring(signPart.Length)) + str.Substring(tempStr.Length);
		}

		// A pattern ending in '.' gets no point from ToString, so the point is added here.
		if (pointPos == pvintData.Length - 1)
		{
			str += DecimalPoint;
		}

		// The culture's separator is replaced so that DecimalPoint is always the one shown.
		str = str.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, DecimalPoint);
		#endregion InsertSeperator

		// The suffix is always appended, even to "0".
		return str + pvstrRangeName;
	}

	/// <summary>
	/// Check to see that a string is a valid integer digit string, made of
	/// "#" and "0" placeholders with optional "," separators (eg. "##,###,00").
	/// </summary>
	/// <param name="strDigit">the string to check</param>
	/// <returns>
	/// TRUE if the string is a valid digit string,
	/// FALSE otherwise.
	/// </returns>
	internal bool IsValidIntegerPart(string strDigit)
	{
		// An empty string is valid digit string always.
		if (strDigit == null || strDigit.Length == 0)
		{
			return true;
		}

		int iSharp = 0;          /// holds the count of SHARPs that cantain string
		int i0 = 0;              /// holds the count of ZEROs that cantain string
		int iDigit = 0;          /// holds the count of separators that cantain string
		bool flag = true;       /// holds the state that represent ',' is the last of string 
		for (int i = 0; i < strDigit.Length; i++)
		{
			switch (strDigit[i])
			{
				case HashDigit/*'#'*/:
					// A '#' cannot follow a '0' in the integer part.
					if (i0 != 0)
					{
						return false;
					}
					iSharp++;
					flag = false;
					break;
				case ZeroDigit/*'0'*/:
					i0++;
					flag = false;
					break;
				case CommaChar/*','*/:
					// A comma cannot come first or follow another comma, and line 403 rejects one
					// at the end.
					if (flag)
					{
						return false;
					}
					flag = true;
					iDigit++;
					break;
				default:
					return false;
			}
		}
		if (flag)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Check to see that a string is a valid fraction digit string.
	/// </summary>
	/// <param name="strText">the string to check</param>
	/// <returns>
	/// TRUE if the string is a valid fraction digit string,
	/// FALSE otherwise.
	/// </returns>
	internal bool IsValidFractionPart(string strText)
	{
		// An empty string is valid digit text
		if (strText == null || strText.Length == 0)
		{
			return true;
		}
		int i0 = 0;
		int iSharp = 0;
		for (int i = 0; i < strText.Length; i++)
		{
			switch (strText[i])
			{
				case HashDigit/*'#'*/:
					iSharp++;
					break;
				case ZeroDigit/*'0'*/:
					// In the fraction, '0' must come before any '#'.
					if (iSharp != 0)
					{
						// cannot place '0' after '#'
						return false;
					}
					i0++;
					break;
				default:
					// got an invalid character indicates an error.
					return false;
			}
		}
		return true;
	}
	#endregion
}
