/*
 * Extends TextFilter with literal characters. Any format character that is not a class letter,
 * '\', '^' or a space, and any character escaped with '\', goes into LiteralChars and is accepted
 * before any other test. ExtractLiterals removes them from the format before TextFilter parses the
 * rest; if only literals, optionally with '^', were given, _negatedClass makes Accepts admit
 * nothing else. Example: "xA" accepts 'x' and half-width upper case, while "xy" accepts only 'x'
 * and 'y'.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Windows.Text.Filters;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class LiteralTextFilter : TextFilter
{
	private List<char> _extendedChars;	// フォーマットで指定された文字リスト
	private bool _negatedClass;				// リストで指定された文字のみを入力するなら true
	/// <summary>
	/// These are the letters TextFilter understands, so _IsLiteralChar treats them as class
	/// letters, not literals. The list is static and shared by all instances, and SpaceTextFilter
	/// adds 'S' and 'Ｓ' to it.
	/// </summary>
	protected static List<char> SpecialChars = new List<char>( new char[]{
																	  'Ａ', 'A', 
																	  'ａ', 'a', 
																	  'Ｋ', 'K', 
																	  '９', '9', 
																	  '＃', '#', 
																      '＠', '@', 
																	  'Ｂ', 'B', 
																	  'Ｘ', 'X', 
																	  'Ｊ', 'Ｚ', 'H',
																	  'Ｎ', 'N', 
																	  'Ｇ', 'Ｔ'
																  });	// ＜デフォルトのエスケープ＞

	#region プロパティ

	public List<char> LiteralChars
	{
		get
		{
			if (_extendedChars == null)
			{
				this._extendedChars = new List<char>();
			}
			return _extendedChars;
		}
	}

	
	#endregion


	protected override void ApplyFormat(string format)
	{
		this._negatedClass = false;
		string newFormat = ExtractLiterals(format);

		// With literals only, or literals plus '^', TextFilter.ApplyFormat is skipped, so its
		// flags keep their earlier values and only LiteralChars decide.
		if (this.LiteralChars.Count != 0)
		{
			if (String.IsNullOrEmpty(newFormat) || newFormat == '^'.ToString())
			{
				this._negatedClass = true;
				return;
			}
		}
		
		base.ApplyFormat(newFormat);
	}


	public override bool Accepts(char ch)
	{
		if (this.LiteralChars.Contains(ch))
			return true;

		if (this._negatedClass)	// 指定された文字だけを入力するなら
			return false;
					
		return base.Accepts(ch);
	}


	/// <summary>
	/// フォーマット文字列を整形する。
	/// </summary>
	/// <summary>
	/// 	<para>フォーマット文字列を整形する。
	/// 	 '\' の付いた文字が、拡張文字リストに定義された文字だった場合、
	/// 	 その文字を単体で返し、そうでないなら、'\' を除去したものを返す。</para>
	/// </summary>
	/// <param name="format">フォーマット文字列。</param>
	/// <returns>エスケープ規則が適用された文字列。</returns>		
	protected virtual string ExtractLiterals(string format)
	{			
		if (String.IsNullOrEmpty(format))
		{
			return format;
		}

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < format.Length; i++)
		{
			char ch = format[i];
			if (ch == '\\')
			{
				if (i == format.Length-1)
				{
					throw new ArgumentException(SR.GetString(CultureInfo.CurrentUICulture, "Exception.TextFilter.Format.Invalid"));
				}
				// A character that is a literal anyway, or either kind of space, may not be escaped
				// and throws. An escaped format letter, '\' or '^' becomes a literal.
				if (_IsLiteralChar(format[i+1]) 
					|| (format[i+1] == (char)0x3000 || format[i+1] == ' '))	//'\' でエスケープできない文字は拡張文字とはみなさない。
				{
					throw new ArgumentException(SR.GetString(CultureInfo.CurrentUICulture, "Exception.TextFilter.Format.Invalid")); 
				}

				// Duplicates are skipped; the escaped character is consumed by the i++ below.
				if(!this.LiteralChars.Contains(format[i+1]))
				{
					this.LiteralChars.Add(format[i+1]);
				}
				i++;					
			}
			else if (_IsLiteralChar(ch))
			{
				if(!this.LiteralChars.Contains(ch))
				{
					this.LiteralChars.Add(ch);
				}
			}
			else
			{
				sb.Append(ch);
			}
		}
		
		return sb.ToString();
	}
	

	private static bool _IsLiteralChar(char ch)
	{
		// Backslash, caret and both spaces are never literals; an unescaped one stays in the
		// format for TextFilter or a subclass to handle.
		if (ch == '\\' || ch == '^' || ch == ' ' || ch == (char)0x3000)
		{
			return false;
		}
		
		for (int i = 0; i < SpecialChars.Count; i++)
		{
			if (ch == SpecialChars[i])
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// <see cref="LiteralTextFilter"/> クラスのインスタンスを初期化します。 
	/// </summary>
	public LiteralTextFilter()
	{ 
	}
}
