/*
 * Adds space markers to the literal filter: in a format, 'S' stands for the half-width space and
 * 'Ｓ' for the full-width one, while '\S' still gives a literal 'S'. ExtractLiterals lets the base
 * class pull out the literals, strips the markers into _replacedChar, and notes whether only
 * markers or a lone '^' remained. Accepts tests the flagged spaces first. SpaceSplitTextFilter
 * hands this class to SplitTextFilter for both halves.
 */
using System;
using System.Text;

internal class SpaceTextFilter : LiteralTextFilter
{
	static SpaceTextFilter()
	{
		// SpecialChars is a static list declared on LiteralTextFilter, so once this runs, 'S' and
		// 'Ｓ' count as format letters for every LiteralTextFilter, and the base ExtractLiterals
		// leaves them in the format instead of taking them as literals.
		SpecialChars.Add('Ｓ');
		SpecialChars.Add('S');
	}
	
	public override bool Accepts(char ch)
	{
		if (ch == (char)0x3000) 
		{
			if ((_replacedChar &  SpaceFlags.FullWidthSpace) == SpaceFlags.FullWidthSpace)
			{
				return true;
			}
		}
		else if (ch == (char)0x0020) 
		{
			if ((_replacedChar & SpaceFlags.HalfWidthSpace) == SpaceFlags.HalfWidthSpace)
			{
				return true;
			}
		}

		// When only markers remained, nothing but literals passes: format "xS" accepts ' ' and 'x'
		// and refuses 'y'.
		if(this._isDefinedFormat && this._replacedChar != SpaceFlags.None)
		{
			return this.LiteralChars.Contains(ch);
		}
		return base.Accepts(ch);
	}

	protected override string ExtractLiterals(string format)
	{
		this._isDefinedFormat = false;
		this._replacedChar = SpaceFlags.None;

		if (String.IsNullOrEmpty(format))
		{			
			return format;
		}

		format = base.ExtractLiterals(format);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < format.Length; i++)
		{
			char ch = format[i];
			if (ch == (char)0xFF33)
			{
				this._replacedChar |= SpaceFlags.FullWidthSpace;
			}
			else if (ch == (char)0x0053)
			{
				this._replacedChar |= SpaceFlags.HalfWidthSpace;
			}
			else
			{
				sb.Append(ch);
			}
		}
		
		string newFormat = sb.ToString();
		if (newFormat.Length == 0 || newFormat == "^")
		{
			this._isDefinedFormat = true;
		}
		else
		{
			this._isDefinedFormat = false;
		}
		return newFormat;
	}
	
	#region フィールド
	[Flags]
		private enum SpaceFlags
	{
		None = 0,
		HalfWidthSpace = 0x00000001,
		FullWidthSpace = 0x00000010,
		AllSpaces = HalfWidthSpace|FullWidthSpace,
	}

	private SpaceFlags _replacedChar;	// スペースのフラグ
	private bool _isDefinedFormat;		// フォーマットで文字変換を指定するかどうかのフラグ

	#endregion // フィールド
}


internal class SpaceSplitTextFilter : SplitTextFilter
{
	protected override LiteralTextFilter CreateFilter(string format)
	{ 
		SpaceTextFilter extendedFilter = new SpaceTextFilter();
		extendedFilter.Format = format;
		return extendedFilter;
	}
}

/*
#####スペースの置き換え、特置き換え文字の利用#####

置き換え文字として以下の3つを利用する。
 '\' : エスケープ。
 'S' : 半角スペースをSに置き換えてフィルタを判定する。
 'Ｓ': 全角スペースをＳに置き換えてフィルタを判定する。

＜はじめに置き換えが判定され、必要で有れば以降フィルタされます。＞
置き換え文字は、第一優先とし、入力判定前に文字一文字づつ判定し、特定文字を置き換え判定する
置き換えた文字が入力可能かどうかは、置き換え後の文字列のフィルタ条件に従って判定される


フォーマットが"a"の場合、"\S"だけを入力して、残りは半角スペースを入力したい場合、
"aS"とすると、"\S"の"S"と一致しまい、入力できてしまいます。そこで、フォーマットを"aS"とすると、
置き換えが優先にフォーマットされるので、入力できなくなります。この為、置き換えは優先的に行います。
上記は、Excel2003での動作ですので、上記仕様に準拠します。

"\S"入力時 → フィルタしない
"\aS"入力時 → フィルタする
*/
