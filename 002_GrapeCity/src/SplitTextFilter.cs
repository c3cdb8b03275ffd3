/*
 * Splits a format at its single unescaped '^' into an include part and an exclude part, and builds
 * a LiteralTextFilter for each through CreateFilter. Accepts refuses any character the exclude
 * filter matches, then defers to the include filter if there is one, and otherwise accepts. The
 * Format setter rebuilds both filters; if ApplyFormat throws, it puts the old ones back and keeps
 * the old string.
 */
using System;
using System.Text;
using System.Globalization;
using GrapeCity.Windows.Text.Filters;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 文字列にフィルタを適用するためのクラスです。
/// </summary>
internal class SplitTextFilter : CharacterFilter
{
	#region フィールド
	
	private string _format = string.Empty;	// フォーマット
	private LiteralTextFilter _includeFilter;
	private LiteralTextFilter _excludeFilter;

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
			if (Format != value)
			{
				LiteralTextFilter oldIncludeFilter = FilterInclude;
				LiteralTextFilter oldExcludeFilter = FilterExclude;
				try
				{
					// Both are cleared first because ApplyFormat assigns only the halves the new
					// format has.
					FilterInclude = null;
					FilterExclude = null;
					ApplyFormat(value);
				}
				catch
				{
					FilterInclude = oldIncludeFilter;
					FilterExclude = oldExcludeFilter;
					throw;
				}
				_format = value;
			}
		}
	}


	/// <summary>
	/// フィルタ（含む）を取得•設定します。
	/// </summary>
	private LiteralTextFilter FilterInclude
	{
		get 
		{
			return _includeFilter;
		}
		set 
		{
			_includeFilter = value;
		}
	}


	/// <summary>
	/// フィルタ（除く）を取得•設定します。
	/// </summary>
	private LiteralTextFilter FilterExclude
	{
		get 
		{
			return _excludeFilter;
		}
		set 
		{
			_excludeFilter = value;
		}
	}


	/// <summary>
	/// 含むフィルタかどうかを取得します。
	/// </summary>
	private bool IsIncludeFilter
	{
		get 
		{
			return this.FilterInclude != null;
		}
	}


	/// <summary>
	/// 除くフィルタかどうかを取得します。
	/// </summary>
	private bool IsExcludeFilter
	{
		get 
		{
			return this.FilterExclude != null;
		}
	}


	#endregion // プロパティ


	#region フィルタ処理

	/// <summary>
	///  フィルタでチェックします。
	/// </summary>
	public override bool Accepts(char ch)
	{
	    // Tab, CR and LF skip both halves and follow this filter's own Include.
	    if (ch == '\t' || ch == '\r' || ch == '\n') return this.Include;
		
		if(IsExcludeFilter && this.FilterExclude.Accepts(ch))	//除く文字列にマッチしたのでフィルタを通過しない
		{
			return false;
		}

		if(IsIncludeFilter)
		{				
			return this.FilterInclude.Accepts(ch);
		}

		// Reached only without an include filter, so this is true: a character the exclude half
		// does not match passes.
		return !(IsExcludeFilter && IsIncludeFilter);
	}	


	protected virtual void ApplyFormat(string format)
	{ 
	    if (string.IsNullOrEmpty(format))
		{
			// The include filter built from an empty or null format allows every class, so every
			// character passes.
			this.FilterInclude = this.CreateFilter(format);
			return;
		}

		//Only not input. "^"
		if (format == "^")
		{
			// The exclude filter for "^" gets Include cleared and all classes, so it matches every
			// character and this filter refuses all but tab, CR and LF.
			this.FilterExclude = this.CreateFilter(format);
			return;
		}

		string include = string.Empty;
		string exclude = string.Empty;
		// Example: "9a^\^Ｋ" yields include "9a" and exclude "^\^Ｋ"; the exclude filter then takes
		// '^' as a literal and 'Ｋ' as full-width katakana.
		SplitFormat(format, ref include, ref exclude);

		if (!string.IsNullOrEmpty(exclude))	// Exclude chars	
		{
			this.FilterExclude = this.CreateFilter(exclude);
			
			// With "^x" the include part is empty, so no include filter is built, and everything
			// the exclude half does not match passes.
			if (!string.IsNullOrEmpty(include))
			{
				this.FilterInclude = this.CreateFilter(include);
			}
		}
		else							
		{										//Include chars
			this.FilterInclude = this.CreateFilter(include);
		}
	}
	

	/// <summary>
	/// Split format.
	/// </summary>
	/// <param name="format">format string.</param>
	private static void SplitFormat(string format, ref string include, ref string exclude)
	{
		if (string.IsNullOrEmpty(format))
		{
			return;
		}

		int notCount = 0;
		StringBuilder sb1 = new StringBuilder();
		StringBuilder sb2 = new StringBuilder();
		for (int i = 0; i < format.Length; i++)
		{
			char ch = format[i];
			if (ch == '\\')
			{
				// Escape pairs are copied whole and still escaped, so LiteralTextFilter resolves
				// them later and an escaped '^' never becomes the split point.
				if (i != format.Length-1)
				{
					if (notCount == 0)
					{
						sb1.Append(ch);
						sb1.Append(format[i+1]);
					}
					else
					{
						sb2.Append(ch);
						sb2.Append(format[i+1]);
					}
					i++;
				}
				else
				{
					throw new ArgumentException(SR.GetString(CultureInfo.CurrentUICulture,"Exception.TextFilter.Format.Invalid"));
				}					
			}
			else if (ch == '^')
			{
				notCount++;
				if (notCount > 1)
				{
					throw new ArgumentException(SR.GetString(CultureInfo.CurrentUICulture,
						"Exception.TextFilter.Format.DuplicatedChar", new object[] {'^'}));
				}
			}
			else
			{
				if (notCount == 0)
				{
					sb1.Append(ch);
				}
				else
				{
					sb2.Append(ch);
				}
			}
		}

		if (notCount == 1)
		{
			// The exclude part gets a leading '^' so that its TextFilter runs with Include
			// cleared.
			sb2.Insert(0, '^');
		}
		include = sb1.ToString();
		exclude = sb2.ToString();
	}


	/// <summary>
	/// initialize <see cref="LiteralTextFilter"/> class instance. .
	/// </summary>
	/// <param name="format">format</param>
	/// <returns>Initialized instance.</returns>
	protected virtual LiteralTextFilter CreateFilter(string format)
	{ 
		LiteralTextFilter extendedFilter = new LiteralTextFilter();
		extendedFilter.Format = format;
		return extendedFilter;
	}


	#endregion // メソッド

	/// <summary>
	/// <para><see cref="SplitTextFilter"/> クラスの新しいインスタンスを初期化します。 </para>
	/// </summary>
	public SplitTextFilter() : base()
	{ 
		// This default filter allows every class, so a new instance accepts every character until
		// a non-empty Format is set.
		_includeFilter = new LiteralTextFilter();
	}
}
