using System;
using System.Globalization;

namespace DevComponents.WPF.Controls
{
	public static class StringExtensions
	{
        /// <summary>
        /// Returns false for null or empty text; with integer set, only surrounding whitespace and
        /// a leading sign are allowed, so "1.5" or "1,000" fail.
        /// </summary>
        public static bool IsNumber(this string str, bool integer = false)
        {
            if (string.IsNullOrEmpty(str))
                return false;

            // NumberStyles.Any also admits currency symbols, thousands separators, exponents and
            // parentheses for the current UI culture.
            NumberStyles styles = integer ? (NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign) : NumberStyles.Any;
            double number;
            // The value is always parsed as a double, even in integer mode, so a string like
            // "99999999999999999999" still counts as a number.
            return double.TryParse(str, styles, CultureInfo.CurrentUICulture, out number);
        }

		/// <summary>
		/// Determines whether the specified string is a number.  Float, integer, etc.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns>
		/// 	<c>true</c> if the specified STR is number; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsNumber(this string str, Type numberType)
		{
			if (string.IsNullOrEmpty(str))
				return false;

			if (numberType == null)
				return IsNumber(str, false);

			TypeCode typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(numberType) ?? numberType);
			switch (typeCode)
			{
				// The integral types and Single parse with the current culture and default styles,
				// while Decimal and Double use NumberStyles.Any and the UI culture, so "1,000"
				// passes as a double but not as an int.
				case TypeCode.Byte:
					byte byteValue;
					return byte.TryParse(str, out byteValue);

				case TypeCode.Decimal:
					decimal decimalValue;
					return decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentUICulture, out decimalValue);

				case TypeCode.Double:
					double doubleValue;
					return double.TryParse(str, NumberStyles.Any, CultureInfo.CurrentUICulture, out doubleValue);

				case TypeCode.Int16:
					short shortValue;
					return short.TryParse(str, out shortValue);

				case TypeCode.Int32:
					int intValue;
					return int.TryParse(str, out intValue);

				case TypeCode.Int64:
					long longValue;
					return long.TryParse(str, out longValue);

				case TypeCode.SByte:
					sbyte sbyteValue;
					return sbyte.TryParse(str, out sbyteValue);

				case TypeCode.Single:
					float floatValue;
					return float.TryParse(str, out floatValue);

				case TypeCode.UInt16:
					ushort ushortValue;
					return ushort.TryParse(str, out ushortValue);

				case TypeCode.UInt32:
					uint uintValue;
					return uint.TryParse(str, out uintValue);

				case TypeCode.UInt64:
					ulong ulongValue;
					return ulong.TryParse(str, out ulongValue);

				default:
					throw new ArgumentException(string.Format("{0} is not a valid number type.", numberType));
			}
		}

		/// <summary>
		/// Converts a string to a number.
		/// </summary>
		/// <typeparam name="T">The type of number, such as int or double.</typeparam>
		/// <param name="str">The string to convert to a number.</param>
		/// <returns>A number or 0 if the string could not be converted.</returns>
		public static T ToNumber<T>(this string str)
		{
			object obj = ToNumber(str, typeof(T));
			if (obj is T value)
				return value;
			return default(T);
		}

		/// <summary>
		/// Converts a string to a number with the specified number type.
		/// </summary>
		/// <param name="str">The string to convert to a number.</param>
		/// <param name="numberType">A type of number, such as typeof(double) or typeof(int).</param>
		/// <returns>A number, 0 for empty text, or null if the string could not be converted.</returns>
		public static object ToNumber(this string str, Type numberType)
		{
			// if an empty string we just say 0 because 0 is empty for a number (sort of)
			if (string.IsNullOrWhiteSpace(str))
				return Convert.ChangeType(0, numberType == null ? typeof(double) : Nullable.GetUnderlyingType(numberType) ?? numberType, CultureInfo.InvariantCulture);

			// assume double
			if (numberType == null)
				numberType = typeof(double);

			TypeCode typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(numberType) ?? numberType);
			switch (typeCode)
			{
				case TypeCode.Byte:
					byte byteValue;
					if (byte.TryParse(str, out byteValue))
						return byteValue;
					break;

				case TypeCode.Decimal:
					decimal decimalValue;
					if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentUICulture, out decimalValue))
						return decimalValue;
					break;

				case TypeCode.Double:
					double doubleValue;
					if (double.TryParse(str, NumberStyles.Any, CultureInfo.CurrentUICulture, out doubleValue))
						return doubleValue;
					break;

				case TypeCode.Int16:
					short shortValue;
					if (short.TryParse(str, out shortValue))
						return shortValue;
					break;

				case TypeCode.Int32:
					int intValue;
					if (int.TryParse(str, out intValue))
						return intValue;
					break;

				case TypeCode.Int64:
					long longValue;
					if (long.TryParse(str, out longValue))
						return longValue;
					break;

				case TypeCode.SByte:
					sbyte sbyteValue;
					if (sbyte.TryParse(str, out sbyteValue))
						return sbyteValue;
					break;

				case TypeCode.Single:
					float singleValue;
					if (float.TryParse(str, out singleValue))
						return singleValue;
					break;

				case TypeCode.UInt16:
					ushort ushortValue;
					if (ushort.TryParse(str, out ushortValue))
						return ushortValue;
					break;

				case TypeCode.UInt32:
					uint uintValue;
					if (uint.TryParse(str, out uintValue))
						return uintValue;
					break;

				case TypeCode.UInt64:
					ulong ulongValue;
					if (ulong.TryParse(str, out ulongValue))
						return ulongValue;
					break;

				default:
					throw new ArgumentException(string.Format("{0} is not a valid number type.", numberType));
			}

			// Reached only when the matching TryParse failed.
			return null;
		}
	}
}
