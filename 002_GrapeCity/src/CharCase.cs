using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Character kind tests and width, case and kana conversions used by the filters and the
/// converted character sets.
/// </summary>
internal static class CharCase
{
    // Full-width forms of the half-width characters U+FF61..U+FF9F, in order.
    private const string HalfKanaToFull =
        "\u3002\u300C\u300D\u3001\u30FB\u30F2" +
        "\u30A1\u30A3\u30A5\u30A7\u30A9\u30E3\u30E5\u30E7\u30C3\u30FC" +
        "\u30A2\u30A4\u30A6\u30A8\u30AA\u30AB\u30AD\u30AF\u30B1\u30B3" +
        "\u30B5\u30B7\u30B9\u30BB\u30BD\u30BF\u30C1\u30C4\u30C6\u30C8" +
        "\u30CA\u30CB\u30CC\u30CD\u30CE\u30CF\u30D2\u30D5\u30D8\u30DB" +
        "\u30DE\u30DF\u30E0\u30E1\u30E2\u30E4\u30E6\u30E8" +
        "\u30E9\u30EA\u30EB\u30EC\u30ED\u30EF\u30F3\u309B\u309C";

    // Small kana and the large kana they belong to, pairwise.
    private const string SmallKana =
        "\u3041\u3043\u3045\u3047\u3049\u3063\u3083\u3085\u3087\u308E" +
        "\u30A1\u30A3\u30A5\u30A7\u30A9\u30C3\u30E3\u30E5\u30E7\u30EE\u30F5\u30F6" +
        "\uFF67\uFF68\uFF69\uFF6A\uFF6B\uFF6C\uFF6D\uFF6E\uFF6F";
    private const string LargeKana =
        "\u3042\u3044\u3046\u3048\u304A\u3064\u3084\u3086\u3088\u308F" +
        "\u30A2\u30A4\u30A6\u30A8\u30AA\u30C4\u30E4\u30E6\u30E8\u30EF\u30AB\u30B1" +
        "\uFF71\uFF72\uFF73\uFF74\uFF75\uFF94\uFF95\uFF96\uFF82";

    private static readonly Dictionary<char, char[]> FullToHalfKana = BuildFullToHalf();

    private static Dictionary<char, char[]> BuildFullToHalf()
    {
        Dictionary<char, char[]> map = new Dictionary<char, char[]>();
        for (int i = 0; i < HalfKanaToFull.Length; i++)
        {
            char half = (char)(0xFF61 + i);
            char full = HalfKanaToFull[i];
            if (!map.ContainsKey(full))
            {
                map[full] = new char[] { half };
            }
            if (CanTakeVoicedMark(full))
            {
                map[(char)(full + 1)] = new char[] { half, '\uFF9E' };
            }
            if (CanTakeSemiVoicedMark(full))
            {
                map[(char)(full + 2)] = new char[] { half, '\uFF9F' };
            }
        }
        map['\u30F4'] = new char[] { '\uFF73', '\uFF9E' };
        return map;
    }

    // カ..ト and ハ..ホ have a voiced form at the next code point.
    private static bool CanTakeVoicedMark(char fullKatakana)
    {
        return "\u30AB\u30AD\u30AF\u30B1\u30B3\u30B5\u30B7\u30B9\u30BB\u30BD\u30BF\u30C1\u30C4\u30C6\u30C8".IndexOf(fullKatakana) >= 0
            || CanTakeSemiVoicedMark(fullKatakana);
    }

    // ハ ヒ フ ヘ ホ have a semi-voiced form two code points on.
    private static bool CanTakeSemiVoicedMark(char fullKatakana)
    {
        return fullKatakana >= '\u30CF' && fullKatakana <= '\u30DB' && (fullKatakana - '\u30CF') % 3 == 0;
    }

    #region Kinds

    public static bool IsUpperAlphabet(char ch)
    {
        return (ch >= 'A' && ch <= 'Z') || (ch >= '\uFF21' && ch <= '\uFF3A');
    }

    public static bool IsLowerAlphabet(char ch)
    {
        return (ch >= 'a' && ch <= 'z') || (ch >= '\uFF41' && ch <= '\uFF5A');
    }

    public static bool IsNumber(char ch)
    {
        return (ch >= '0' && ch <= '9') || (ch >= '\uFF10' && ch <= '\uFF19');
    }

    public static bool IsHiragana(char ch)
    {
        return (ch >= '\u3041' && ch <= '\u3096') || (ch >= '\u309B' && ch <= '\u309E') || ch == '\u30FC';
    }

    /// <summary>
    /// Full-width katakana (with the prolonged sound mark and the sound marks, which hiragana
    /// shares) or half-width katakana.
    /// </summary>
    public static bool IsKatakana(char ch)
    {
        return (ch >= '\u30A1' && ch <= '\u30FA') || (ch >= '\u30FC' && ch <= '\u30FE')
            || ch == '\u309B' || ch == '\u309C' || IsHalfWidthKatakana(ch);
    }

    public static bool IsHalfWidthKatakana(char ch)
    {
        return ch >= '\uFF66' && ch <= '\uFF9F';
    }

    public static bool IsSoundMark(char ch)
    {
        return ch == '\uFF9E' || ch == '\uFF9F' || ch == '\u309B' || ch == '\u309C';
    }

    public static bool IsSmallKana(char ch)
    {
        return SmallKana.IndexOf(ch) >= 0;
    }

    /// <summary>
    /// Half-width are ASCII, the half-width katakana block, '¥' and '‾'; all else is full-width.
    /// </summary>
    public static bool IsDBCSChar(char ch)
    {
        return !(ch < '\u0080' || (ch >= '\uFF61' && ch <= '\uFF9F') || ch == '\u00A5' || ch == '\u203E');
    }

    public static bool IsLower(char ch)
    {
        return char.IsLower(ch);
    }

    public static char GetLower(char ch)
    {
        return char.ToLower(ch, CultureInfo.InvariantCulture);
    }

    public static char GetUpper(char ch)
    {
        return char.ToUpper(ch, CultureInfo.InvariantCulture);
    }

    #endregion

    #region Conversions

    /// <summary>
    /// Full-width to half-width for ASCII forms, the ideographic space and katakana; a voiced
    /// katakana gives its base letter only. Other characters come back unchanged.
    /// </summary>
    public static char DBCSToSBCS(char ch)
    {
        if (ch >= '\uFF01' && ch <= '\uFF5E')
        {
            return (char)(ch - 0xFEE0);
        }
        if (ch == '\u3000')
        {
            return ' ';
        }
        char[] half;
        if (FullToHalfKana.TryGetValue(ch, out half))
        {
            return half[0];
        }
        return ch;
    }

    /// <summary>
    /// Half-width to full-width for ASCII, the space and half-width katakana.
    /// </summary>
    public static char SBCSToDBCS(char ch)
    {
        if (ch >= '!' && ch <= '~')
        {
            return (char)(ch + 0xFEE0);
        }
        if (ch == ' ')
        {
            return '\u3000';
        }
        if (ch >= '\uFF61' && ch <= '\uFF9F')
        {
            return HalfKanaToFull[ch - 0xFF61];
        }
        return ch;
    }

    /// <summary>
    /// Half-width katakana (optionally followed by a sound mark) to one full-width katakana;
    /// joined tells whether the sound mark was taken into it.
    /// </summary>
    public static char HalfKanaToFullKatakana(out bool joined, char[] chs)
    {
        joined = false;
        char full = SBCSToDBCS(chs[0]);
        if (chs.Length < 2)
        {
            return full;
        }
        if (chs[1] == '\uFF9E')
        {
            if (full == '\u30A6')
            {
                joined = true;
                return '\u30F4';
            }
            if (CanTakeVoicedMark(full))
            {
                joined = true;
                return (char)(full + 1);
            }
        }
        else if (chs[1] == '\uFF9F' && CanTakeSemiVoicedMark(full))
        {
            joined = true;
            return (char)(full + 2);
        }
        return full;
    }

    /// <summary>
    /// Full-width katakana to half-width, two characters for a voiced one.
    /// </summary>
    public static char[] FullKatakanaToHalf(char ch)
    {
        char[] half;
        if (FullToHalfKana.TryGetValue(ch, out half))
        {
            return (char[])half.Clone();
        }
        return new char[] { ch };
    }

    public static char KatakanaToHiragana(char ch)
    {
        return (ch >= '\u30A1' && ch <= '\u30F6') ? (char)(ch - 0x60) : ch;
    }

    public static char HiraganaToKatakana(char ch)
    {
        return (ch >= '\u3041' && ch <= '\u3096') ? (char)(ch + 0x60) : ch;
    }

    public static bool HasSmallForm(char ch)
    {
        return LargeKana.IndexOf(ch) >= 0;
    }

    public static char ToLargeKana(char ch)
    {
        int index = SmallKana.IndexOf(ch);
        return index >= 0 ? LargeKana[index] : ch;
    }

    public static char ToSmallKana(char ch)
    {
        int index = LargeKana.IndexOf(ch);
        return index >= 0 ? SmallKana[index] : ch;
    }

    #endregion

    #region Used by the converted character sets

    /// <summary>Letter or digit, either width.</summary>
    public static bool IsLetterOrDigit(char ch)
    {
        return IsUpperAlphabet(ch) || IsLowerAlphabet(ch) || IsNumber(ch);
    }

    #endregion
}
