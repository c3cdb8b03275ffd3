/*
 * Parses a format of class letters such as 'A', 'ａ', '９' or 'Ｚ' into the CharType bit set
 * _allowTypes, then answers for each character whether it falls in one of the listed classes.
 * Setting Format runs ApplyFormat before storing the string, so a format rejected with
 * ArgumentException leaves _format unchanged. A leading '^' clears Include. Within Accepts, only
 * tab, CR, LF and the two kana branches look at Include; everything else is a plain match result.
 * Accepts first decides full or half width through CharCase.IsDBCSChar, then walks that width's
 * classes in a fixed order and takes the first class whose flag is set and whose test fits.
 */
using System;
using System.Text;
using System.Globalization;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Windows.Text.Filters
{ 
	/// <summary>
	/// 文字種類を指定するフィルタです。
	/// </summary>
    [Serializable]
    internal class TextFilter : CharacterFilter
    { 
        #region フィールド

        /// <summary>
        /// Kept in step with _allowTypes: the setter stores the string only after ApplyFormat has
        /// parsed it.
        /// </summary>
        private string _format = string.Empty;
        /// <summary>
        /// All until a format is parsed, so a fresh filter accepts every character.
        /// </summary>
        private CharType _allowTypes = CharType.All;

        #endregion // フィールド

        #region プロパティ

        public string Format
        {
            get 
            {
                return _format;
            }
            set
            {
                // Comparing with the stored string first means that setting the same format again,
                // including the initial empty string, does not re-run ApplyFormat or reset
                // Include.
                if (this.Format != value)
                {
                    //↓↓↓ 新フォーマットを検証 ↓↓↓
                    this.ApplyFormat(value);
                    _format = value;
                }
            }
        }


        public bool AllowDBCS
        {
            get
            {
                // With Include set, some full-width flag must be present; after '^' the answer
                // flips. Every DBCS_ value carries the bit 0x80000000, which DBCS_All shares, so
                // any of them counts. Example: "A" gives 0x40000005, which ANDed with DBCS_All is
                // 0, so AllowDBCS is false, while "^A" makes it true.
                return ((_allowTypes & CharType.DBCS_All) != 0) == this.Include;
            }
        }


        public bool AllowSBCS
        {
            get
            {
                // Same rule for half width: every SBCS_ value and Upper_SBCS_Katakana carry the
                // bit 0x40000000, which SBCS_All shares.
                return ((_allowTypes & CharType.SBCS_All) != 0) == this.Include;
            }
        }

        #endregion // プロパティ


        #region コンストラクタ

        public TextFilter() : base()
        { 
        }

        #endregion // コンストラクタ


        #region メソッド

        /// <summary>
        /// Empty or null means all characters, and "^" alone means all characters with Include
        /// cleared. Otherwise each character ORs in one class, '^' is allowed only at index 0, and
        /// any other character throws ArgumentException.
        /// </summary>
        protected virtual void ApplyFormat(string format)
        { 
            //Excel2003では、指定した文字列が無効な場合に、フィルタを変更しないで
            //処置を終了します。
            this.Include = true;
            // Kept so that an unknown class letter can put the previous flags back before
            // throwing.
            CharType oldAllowTypes = this._allowTypes;

            // Start from no flags so that the letters below build the set from scratch.
            this._allowTypes = (CharType)0L;			

            if (format == null || format.Length == 0)
            { 
                this._allowTypes = CharType.All;
                return;
            }			

            if (format == "^")
            { 
                this.Include = false;
                this._allowTypes = CharType.All;						
                return;
            }			

            for (int i = 0; i < format.Length; i++)
            { 
                // Example: "^Ａ９" clears Include at index 0, then ORs 0x80000006 and 0x80000180
                // into 0x80000186.
                switch(format[i])
                { 
                    case '^':
                        if (i == 0)
                        { 
                            this.Include = false;
                        }
                        else
                        { 
                            throw new ArgumentException(SR.GetString(CultureInfo.CurrentUICulture,
                                "Exception.TextFilter.Format.Invalid"));
                        }						
                        break;

                    case 'Ａ':
                        this._allowTypes |= CharType.DBCS_UpperAlphabet;
                        break;

                    case 'A':
                        this._allowTypes |= CharType.SBCS_UpperAlphabet;
                        break;

                    case 'ａ':
                        this._allowTypes |= CharType.DBCS_LowerAlphabet;
                        break;
					
                    case 'a':
                        this._allowTypes |= CharType.SBCS_LowerAlphabet;
                        break;

                    case 'Ｋ':
                        this._allowTypes |= CharType.DBCS_Katakana;
                        break;

                    case 'K':
                        this._allowTypes |= CharType.SBCS_Katakana;
                        break;

                    case '９':
                        this._allowTypes |= CharType.DBCS_Number;
                        break;

                    case '9':
                        this._allowTypes |= CharType.SBCS_Number;
                        break;

                    case '＃':
                        this._allowTypes |= CharType.DBCS_NumberSymbol;
                        break;

                    case '#':
                        this._allowTypes |= CharType.SBCS_NumberSymbol;
                        break;

                    case '＠':
                        this._allowTypes |= CharType.DBCS_Symbol;
                        break;

                    case '@':
                        this._allowTypes |= CharType.SBCS_Symbol;
                        break;

                    case 'Ｂ':
                        this._allowTypes |= CharType.DBCS_Binary;
                        break;

                    case 'B':
                        this._allowTypes |= CharType.SBCS_Binary;
                        break;

                    case 'Ｘ':
                        this._allowTypes |= CharType.DBCS_Hexadecimal;
                        break;

                    case 'X':
                        this._allowTypes |= CharType.SBCS_Hexadecimal;
                        break;

                    case 'Ｊ':
                        this._allowTypes |= CharType.DBCS_Hiragana;
                        break;

                    // 'Ｚ' and 'H' set whole widths; "ＺH" together equals All (0xC6000000), which
                    // makes Accepts return true for every character.
                    case 'Ｚ':
                        this._allowTypes |= CharType.DBCS_All;
                        break;

                    case 'H':
                        this._allowTypes |= CharType.SBCS_All;
                        break;

                    case 'N':
                        this._allowTypes |= CharType.Upper_SBCS_Katakana;
                        break;

                    case 'Ｎ':
                        this._allowTypes |= CharType.Upper_DBCS_Katakana;
                        break;

                    case 'Ｇ':
                        this._allowTypes |= CharType.Upper_DBCS_Hiragana;
                        break;

                    // 'Ｔ' adds only the Surrogate bit, with no width bit, so "Ｔ" alone refuses
                    // every non-surrogate character apart from tab, CR and LF.
                    case 'Ｔ':
                        this._allowTypes |= CharType.Surrogate;
                        break;
                    default:
                        this._allowTypes = oldAllowTypes;
                        throw new ArgumentException(SR.GetString(CultureInfo.CurrentUICulture,
                            "Exception.TextFilter.Format.Invalid"));
                }
            }
        }


        public override bool Accepts(char ch)
        {
            // Tabs and line breaks skip the classes and return Include, whatever the format lists.
            if (ch == '\t' || ch == '\r' || ch == '\n') return this.Include;
			
            bool ret = false;

            // With every class allowed, the answer is true even after '^', so "^" alone matches
            // every character other than tab, CR and LF.
            if (_allowTypes == CharType.All) return true;

            // Either half of a surrogate pair passes when 'Ｔ' was given, before any width test.
            if (Char.IsSurrogate(ch) && (_allowTypes & CharType.Surrogate) == CharType.Surrogate)
            {
                return true;
            }

            //DBCS文字
            if ( _IsDBCSChar(ch) )
            { 
                // A character whose width bit is absent fails at once; for example, "A"
                // (0x40000005) lacks 0x80000000, so any full-width character is refused.
                if ((_allowTypes & CharType.DBCS) != CharType.DBCS)
                { 
                    return false;
                }

                // Each test checks that all bits of the class value are present. Each DBCS_ and
                // SBCS_ value owns a bit that no other class uses (0x2 for DBCS_UpperAlphabet, 0x1
                // for SBCS_UpperAlphabet, and so on). So "A" plus "ａ" (0xC0000035) ANDed with
                // 0x80000006 gives 0x80000004, and the full-width upper-case test fails.
                if ((_allowTypes & CharType.DBCS_All) == CharType.DBCS_All)
                { 		
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_LowerAlphabet) == CharType.DBCS_LowerAlphabet && _IsDBCSLowerAlphabet(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_UpperAlphabet) == CharType.DBCS_UpperAlphabet && _IsDBCSUpperAlphabet(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_Number) == CharType.DBCS_Number && IsNumber(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_Binary) == CharType.DBCS_Binary && IsBinary(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_Hexadecimal) == CharType.DBCS_Hexadecimal && IsHexadecimal(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_Symbol) == CharType.DBCS_Symbol && IsSymbol(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_NumberSymbol) == CharType.DBCS_NumberSymbol && IsNumberSymbol(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.DBCS_Katakana) == CharType.DBCS_Katakana && _IsDBCSKatakana(ch))
                { 
                    // After '^', a character that CharCase counts as both katakana and hiragana
                    // matches only when 'Ｊ' is also listed, so "^Ｋ" alone does not catch it.
                    if (this.Include)
                    {
                        ret = true;
                    }
                    else
                    {
                        //use if the character is special japanese character.
                        bool isHiraganaCharNotValid = _IsDBCSHiragana(ch);
                        if (!isHiraganaCharNotValid)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = (_allowTypes & CharType.DBCS_Hiragana) == CharType.DBCS_Hiragana;
                        }
                    }
                }
                else if ((_allowTypes & CharType.DBCS_Hiragana) == CharType.DBCS_Hiragana && _IsDBCSHiragana(ch))
                { 
                    // Mirror of the katakana case: after '^', a character that is also katakana
                    // matches only when 'Ｋ' is listed too. Because of the else-if chain, a
                    // katakana character never reaches this branch when 'Ｋ' was set.
                    if (this.Include)
                    {
                        ret = true;
                    }
                    else
                    {
                        //use if the character is special japanese character.
                        bool isHiraganaCharNotValid = _IsDBCSKatakana(ch);
                        if (!isHiraganaCharNotValid)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = (_allowTypes & CharType.DBCS_Katakana) == CharType.DBCS_Katakana;
                        }
                    }
                }
                else if ((_allowTypes & CharType.Upper_DBCS_Katakana) == CharType.Upper_DBCS_Katakana 
                    && _IsDBCSKatakana(ch) && _IsUpper_DBCSKatakana(ch))
                {
                    // Reached for 'Ｎ' with a katakana character that CharCase.IsSmallKana does not
                    // flag.
                    ret = true;
                }
                else if ((_allowTypes & CharType.Upper_DBCS_Hiragana) == CharType.Upper_DBCS_Hiragana
                    && _IsDBCSHiragana(ch) && _IsUpper_DBCSKatakana(ch))
                {
                    // 'Ｇ' uses the same small-kana test for hiragana, through
                    // _IsUpper_DBCSKatakana.
                    ret = true;
                } 
            }
			
            // SBCS chars
            else
            { 
                // Half-width side: same pattern with the SBCS bit and the SBCS_ values. The
                // alphabet and katakana tests are the same CharCase calls as above, because the
                // width was already decided by _IsDBCSChar.
                if ((_allowTypes & CharType.SBCS) != CharType.SBCS)
                { 
                    return false;
                }

                if ((_allowTypes & CharType.SBCS_All) == CharType.SBCS_All)
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_LowerAlphabet) == CharType.SBCS_LowerAlphabet && _IsDBCSLowerAlphabet(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_UpperAlphabet) == CharType.SBCS_UpperAlphabet && _IsDBCSUpperAlphabet(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_Number) == CharType.SBCS_Number && IsNumber(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_Binary) == CharType.SBCS_Binary && IsBinary(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_Hexadecimal) == CharType.SBCS_Hexadecimal && IsHexadecimal(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_Symbol) == CharType.SBCS_Symbol && IsSymbol(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_NumberSymbol) == CharType.SBCS_NumberSymbol && IsNumberSymbol(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.SBCS_Katakana) == CharType.SBCS_Katakana && _IsDBCSKatakana(ch))
                { 
                    ret = true;
                }
                else if ((_allowTypes & CharType.Upper_SBCS_Katakana) == CharType.Upper_SBCS_Katakana 
                    && _IsDBCSKatakana(ch) && _IsUpper_DBCSKatakana(ch))
                {
                    // 'N' keeps half-width katakana characters that CharCase.IsSmallKana does not
                    // flag.
                    ret = true;
                }
            }
			
            // False when no listed class fits; outside the kana cases above, Include does not
            // change this result.
            return ret;
        }


        private bool _IsDBCSUpperAlphabet(char ch)
        { 
            return CharCase.IsUpperAlphabet(ch);
        }


        private bool _IsDBCSLowerAlphabet(char ch)
        { 
            return CharCase.IsLowerAlphabet(ch);
        }


        private bool IsNumber(char ch)
        { 
            return CharCase.IsNumber(ch);    		
        }


        /// <summary>
        /// Full-width characters pass through CharCase.DBCSToSBCS first and are then compared with
        /// the half-width '0' and '1'.
        /// </summary>
        private bool IsBinary(char ch)
        { 
            ch = (_IsDBCSChar(ch)) ? CharCase.DBCSToSBCS(ch) : ch;

            return ch == '0' || ch == '1';
        }


        /// <summary>
        /// Same folding, then a to f in either case, or anything CharCase.IsNumber accepts.
        /// </summary>
        private bool IsHexadecimal(char ch)
        { 
            ch = (_IsDBCSChar(ch)) ? CharCase.DBCSToSBCS(ch) : ch;

            return ch == 'A' || ch == 'B' || ch == 'C' || ch == 'D' || ch == 'E' || ch == 'F'
                || ch == 'a' || ch == 'b' || ch == 'c' || ch == 'd' || ch == 'e' || ch == 'f'
                || CharCase.IsNumber(ch);
        }


        /// <summary>
        /// Uses the .NET Unicode categories, so any symbol or punctuation character counts,
        /// whatever its width.
        /// </summary>
        private bool IsSymbol(char ch)
        { 
            return Char.IsSymbol(ch) || Char.IsPunctuation(ch);
        }


        /// <summary>
        /// Same folding, then digits or one of + - $ % \ , and the period.
        /// </summary>
        private bool IsNumberSymbol(char ch)
        { 
            ch = (_IsDBCSChar(ch)) ? CharCase.DBCSToSBCS(ch) : ch;

            return CharCase.IsNumber(ch) || ch == '+' || ch == '-' || ch == '$' || ch == '%'
                || ch == '\\' || ch == ',' || ch == '.';
        }


        private bool _IsDBCSKatakana(char ch)
        { 
            return CharCase.IsKatakana(ch);
        }


        private bool _IsDBCSHiragana(char ch)
        { 
            return CharCase.IsHiragana(ch);
        }


        private bool _IsDBCSChar(char ch)
        { 
            return CharCase.IsDBCSChar(ch);
        }


        private bool _IsSBCSChar(char ch)
        { 
            return !CharCase.IsDBCSChar(ch);
        }


        /// <summary>
        /// True for every character that CharCase.IsSmallKana rejects, not only katakana; callers
        /// test the kana class separately.
        /// </summary>
        private bool _IsUpper_DBCSKatakana(char ch)
        { 
            return !CharCase.IsSmallKana(ch);
        }

        #endregion // メソッド

        #region 基本定義


        /// <summary>
        /// Each class has a base bit b. The full-width value adds the bit just below b plus
        /// 0x80000000, and the half-width value adds the bit two below b plus 0x40000000. Example:
        /// UpperAlphabet 0x4 gives 0x80000006 and 0x40000005. ApplyFormat never sets a base bit on
        /// its own.
        /// </summary>
        [Serializable]
        	[Flags]
        private enum CharType : ulong
        { 
            UpperAlphabet		= 0x000004L,	// 英字(大文字)
            DBCS_UpperAlphabet 	= 0x80000006,	// 全角英字(大文字)
            SBCS_UpperAlphabet 	= 0x40000005,	// 半角英字(大文字)

            LowerAlphabet		= 0x000020L,	// 英字(小文字)
            DBCS_LowerAlphabet	= 0x80000030,	// 全角英字(小文字)
            SBCS_LowerAlphabet 	= 0x40000028,	// 半角英字(小文字)

            Number				= 0x000100L,    // 数字
            DBCS_Number			= 0x80000180,	// 全角数字
            SBCS_Number			= 0x40000140,	// 半角数字

            Binary				= 0x000800L,    // 2進数
            DBCS_Binary			= 0x80000C00,	// 全角2進数
            SBCS_Binary			= 0x40000A00,	// 半角2進数

            Hexadecimal			= 0x004000L,    // 16進数
            DBCS_Hexadecimal	= 0x80006000,	// 全角16進数
            SBCS_Hexadecimal	= 0x40005000,	// 半角16進数

            Symbol				= 0x020000L,	// 記号
            DBCS_Symbol			= 0x80030000,	// 全角記号
            SBCS_Symbol			= 0x40028000,	// 半角記号

            NumberSymbol		= 0x100000L,	// Number symbols
            DBCS_NumberSymbol	= 0x80180000,	// Full-width number symbols
            SBCS_NumberSymbol	= 0x40140000,	// Half-width number symbols

            Katakana            = 0x800000L,
            DBCS_Katakana		= 0x80C00000,	// 全角カタカナ
            SBCS_Katakana		= 0x40A00000,	// 半角カタカナ
            DBCS_Hiragana		= 0x81000000,	// 全角ひらがな
            Upper_SBCS_Katakana		=0x48000000,	// 大文字半角カタカナ
            Upper_DBCS_Katakana		=0x90000000,	// 大文字全角カタカナ
            Upper_DBCS_Hiragana		=0xA0000000,	// 大文字全角ひらがな

            /// <summary>
            /// Exactly DBCS_All | SBCS_All; the shortcut in Accepts needs the value to equal All,
            /// which holds for the initial value, an empty format, "^", or "ＺH" with no other
            /// letter.
            /// </summary>
            All					= 0xC6000000L,	// すべて
            DBCS_All			= 0x84000000,	// 全角文字
            SBCS_All			= 0x42000000,	// 半角文字

            DBCS				= 0x80000000,	// 全角
            SBCS				= 0x40000000,	// 半角

            /// <summary>
            /// Lies above 32 bits, which is why the enum is ulong; it carries no width bit.
            /// </summary>
            Surrogate           = 0x100000000L, //UCS-4文字
        }
		
        #endregion //基本定義


    }


}
