using System;
using System.Collections;
using System.Globalization;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

#region 変換セット基底クラス

/// <summary>
/// <see cref="ElementEnumerator"/>で使用される、変換する文字セットクラスの基底クラス。
/// 変換する文字列が格納される。
/// </summary>
internal abstract class ConvertedCharSet
{
	/// <summary>
	/// 文字列。
	/// </summary>
	public abstract char[] Characters{get;}

	/// <summary>
	/// 比較に用いる文字。
	/// </summary>
	public abstract char Character{get;}

	/// <summary>
	/// <see cref="ConvertedCharSet">変換文字セットクラス</see>の目的の値を順次列挙するための<see cref="ElementEnumerator"/>を返す。
	/// </summary>
	public abstract ElementEnumerator CreateEnumerator();

	/// <summary>
	/// 相等性の比較を行う。
	/// Object.Equalsのオーバーライド。
	/// </summary>
	public override bool Equals(object obj) 
	{
		// Two sets are equal when their comparison characters match, so different width or case
		// forms of one letter count as equal.
		return obj is ConvertedCharSet && this.Character == (obj as ConvertedCharSet).Character;
	}

	/// <summary>
	/// ハッシュコードを求める。
	/// Object.GetHashCodeのオーバーライド。
	/// </summary>
	public override int GetHashCode() 
	{
		// The hash comes from the object reference, not from Character.
		return base.GetHashCode();
	}

	/// <summary>
	/// 相等性の比較（＝＝演算子）。
	/// </summary>
	/// <param name="left">左辺。</param>
	/// <param name="right">右辺。</param>
	public static bool operator ==(ConvertedCharSet left, ConvertedCharSet right)
	{
		// 共に同じインスタンスか（ともにnullを含む）、または値が等しい場合は真
		if(ReferenceEquals(left, right))
			return true;

		// 一方がnullの場合（左右が同じインスタンスを保持していれば上の判定に引っかかるので、
		// 両方がnullならここには来ない）は偽
		if(ReferenceEquals(left, null) || ReferenceEquals(right, null))
			return false;
		
		// 判定に用いる文字が等しいかどうかを返す
		return left.Character == right.Character;
	}

	/// <summary>
	/// 相等性の比較（!＝演算子）。
	/// </summary>
	/// <param name="left">左辺。</param>
	/// <param name="right">右辺。</param>
	public static bool operator !=(ConvertedCharSet left, ConvertedCharSet right)
	{
		return !(left == right);
	}

	/// <summary>
	/// 引数の文字から、変換する文字セットクラスのインスタンスを生成して返す。
	/// </summary>
	/// <param name="ch">文字。</param>
	public static ConvertedCharSet Create(char ch)
	{
		if(CharCase.IsLetterOrDigit(ch))
			return new AlphabetConvertedCharSet(ch);

		if(CharCase.IsKatakana(ch) || CharCase.IsHiragana(ch))
			return new KanaConvertedCharSet(ch);

		return new SingleCharElement(ch);
	}

	/// <summary>
	/// 引数の文字から、変換する文字セットクラスのインスタンスを生成して返す。
	/// </summary>
	/// <param name="ch">文字１。</param>
	/// <param name="nextch">文字２。</param>
	public static ConvertedCharSet Create(char ch, char nextch)
	{
		if(CharCase.IsLetterOrDigit(ch))
			return new AlphabetConvertedCharSet(ch);

		if(CharCase.IsKatakana(ch) || CharCase.IsHiragana(ch))
			return new KanaConvertedCharSet(ch, nextch);

		return new SingleCharElement(ch);
	}

	/// <summary>
	/// 引数の文字列のインデックス位置から、変換する文字セットクラスのインスタンスを生成して返す。
	/// </summary>
	/// <param name="value">文字列。</param>
	/// <param name="index">インデックス位置。</param>
	public static ConvertedCharSet Create(string value, int index)
	{
		// At the last character no following character is available, so the one-character form is
		// used.
		if(value.Length <= index + 1)
			return Create(value[index]);
		else
			return Create(value[index], value[index + 1]);
	}

	/// <summary>
	/// インスタンスを初期化する。
	/// </summary>
	protected ConvertedCharSet(){}
}

#endregion

#region 数文字など

/// <summary>
/// 数字全角半角系。
/// </summary>
internal class AlphabetConvertedCharSet : ConvertedCharSet
{
	private char character;

	/// <summary>
	/// 指定文字で初期化する。
	/// </summary>
	/// <param name="ch">文字。</param>
	public AlphabetConvertedCharSet(char ch)
	{
		if(!CharCase.IsLetterOrDigit(ch))
			throw new ArgumentException(SR.GetString("AlphabetConvertedCharSetEnumerator.AlphabetConvertedCharSet"));
		this.character = ch;
	}

	#region プロパティ

	/// <summary>
	/// 文字列。引数で指定した文字を含んだ文字列を返す。
	/// </summary>
	public override char[] Characters
	{ 
		get{ return new char[]{character}; }
	}

	/// <summary>
	/// 比較に用いる文字。
	/// </summary>
	public override char Character
	{
		get
		{
			// The comparison key is normalized in case and width, so every variant of a letter
			// maps to one character.
			char result = CharCase.IsLower(character) ? char.ToUpper(character, CultureInfo.InvariantCulture) : character;

			return CharCase.IsDBCSChar(result) ? result : CharCase.SBCSToDBCS(result);
		}
	}

	#endregion

	/// <summary>
	/// 順次値を列挙するための<see cref="AlphabetCharSetEnumerator">列挙子</see>を返す。
	/// </summary>
	public override ElementEnumerator CreateEnumerator()
	{
		return new AlphabetCharSetEnumerator(this);
	}

	#region 変換処理用列挙子

	/// <summary>
	/// 変換処理を行う列挙子。
	/// </summary>
	private class AlphabetCharSetEnumerator : ElementEnumerator
	{
		/// <summary>
		/// 指定した<see cref="AlphabetConvertedCharSet">初期文字セットクラス</see>で初期化する。
		/// </summary>
		/// <param name="owner1"><see cref="AlphabetConvertedCharSet">初期文字セットクラス</see>。</param>
		public AlphabetCharSetEnumerator(AlphabetConvertedCharSet owner1)
		{
			if(owner1 == null)
				throw new ArgumentNullException("owner");
			this.owner = owner1;
		}

		#region プロパティ

		/// <summary>
		/// 現在の要素を返す。
		/// </summary>
		public char[] Current
		{
			get
			{
				// Start and End both give null, so Current has a value only after MoveNext has
				// returned true.
				switch(state)
				{
					case ConversionStep.Start:						// 未初期化
					case ConversionStep.End:						// 列挙終了
						return null;
					case ConversionStep.CaseToggled:				// 大文字⇔小文字
						return new char[]{CharCase.IsLower(owner.character) ? char.ToUpper(owner.character, CultureInfo.InvariantCulture) : char.ToLower(owner.character, CultureInfo.InvariantCulture)};
					case ConversionStep.Converted:					// 全角⇔半角
						return new char[]{CharCase.IsDBCSChar(owner.character) ? CharCase.DBCSToSBCS(owner.character) : CharCase.SBCSToDBCS(owner.character)};
					case ConversionStep.CaseToggledConverted:		// 大文字⇔小文字＋全角⇔半角
						char ch = CharCase.IsLower(owner.character) ? char.ToUpper(owner.character, CultureInfo.InvariantCulture) : char.ToLower(owner.character, CultureInfo.InvariantCulture);
						return new char[]{CharCase.IsDBCSChar(ch) ? CharCase.DBCSToSBCS(ch) : CharCase.SBCSToDBCS(ch)};
					default:										// そのほか
						return null;	
				}
			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 列挙子を初期状態に戻す。
		/// </summary>
		public void Reset()
		{
			state = ConversionStep.Start;
		}

		/// <summary>
		/// 列挙子を次の要素に進める。
		/// </summary>
		/// <returns>次が有効ならtrue。</returns>
		public bool MoveNext()
		{
			// 次へ移動する
			state++;

			// 要素がなくなったら無効化する
			if(state >= ConversionStep.End)
			{
				state = ConversionStep.End;
				return false;
			}

			return true;
		}
		#endregion

		#region フィールド

		private AlphabetConvertedCharSet owner;

		/// <summary>
		/// 列挙状態。
		/// </summary>
		private enum ConversionStep
		{
			Start,					// 未初期化
			CaseToggled,			// 大文字⇔小文字
			Converted,				// 全角⇔半角
			CaseToggledConverted,	// 大文字⇔小文字＋全角⇔半角
			End,					// 列挙終了

		}

		private ConversionStep state;

		#endregion
	}

	#endregion
}

#endregion

#region かな

/// <summary>
/// かな全角半角系。
/// </summary>
internal class KanaConvertedCharSet : ConvertedCharSet
{
	private char[] characters;

	/// <summary>
	/// 文字を指定して初期化する。
	/// </summary>
	/// <param name="ch">文字。</param>
	public KanaConvertedCharSet(char ch)
	{
		if(!CharCase.IsHiragana(ch) && !CharCase.IsKatakana(ch))
			throw new ArgumentException(SR.GetString("KanaConvertedCharSetEnumerator.KanaConvertedCharSet"));
		this.Initialize(new char[]{ch});
	}

	/// <summary>
	/// 文字を指定して初期化する。
	/// 濁点文字と合字されると判断されれば、合字して初期化される。
	/// </summary>
	/// <param name="ch">文字１。</param>
	/// <param name="nextch">文字２。</param>
	public KanaConvertedCharSet(char ch, char nextch)
	{
		if(!CharCase.IsHiragana(ch) && !CharCase.IsKatakana(ch))
			throw new ArgumentException(SR.GetString("KanaConvertedCharSetEnumerator.KanaConvertedCharSet"));
		this.Initialize(new char[]{ch, nextch});
	}

	///<summary>
	///	内部初期化。
	///</summary>
	///<param name="chs">文字配列。</param>
	private void Initialize(char[] chs)
	{
		// 合字可能文字なら合字する
		bool isCompositechs = false;
		// Two characters are kept only when the first is of the IsKatakana kind, not IsDBCSChar, and HalfKanaToFullKatakana
		// reports that they join; otherwise only the first is kept.
		if(chs.Length == 2 && CharCase.IsKatakana(chs[0]) && !CharCase.IsDBCSChar(chs[0]))
			CharCase.HalfKanaToFullKatakana(out isCompositechs, chs);

		// フィールドへ格納する
		if(isCompositechs)
			this.characters = chs;
		else
			this.characters = new char[]{chs[0]};
	}

	#region プロパティ

	/// <summary>
	/// 生成時の文字配列を返す。
	/// </summary>
	public override char[] Characters
	{
		get
		{
			// A copy is returned so callers cannot change the stored characters.
			return (char[])this.characters.Clone();
		}
	}

	/// <summary>
	/// 比較に用いる文字。
	/// </summary>
	public override char Character
	{
		get
		{
			char result;
				
			// This value is always overwritten by one of the branches below.
			if(CharCase.IsHiragana(this.characters[0]))
				result = this.characters[0];

			if(!CharCase.IsDBCSChar(this.characters[0]))
			{
				bool scch;
				result = CharCase.HalfKanaToFullKatakana(out scch, this.characters);
				result = CharCase.KatakanaToHiragana(result);
			}
			else
				result = CharCase.KatakanaToHiragana(this.characters[0]);

			if(CharCase.IsSmallKana(result))
				return CharCase.ToLargeKana(result);
			else
				return result;
		}
	}

	#endregion

	/// <summary>
	/// 順次値を返す列挙子を返す。
	/// </summary>
	public override ElementEnumerator CreateEnumerator()
	{
		return new KanaCharSetEnumerator(this);
	}

	#region 変換処理用列挙子

	/// <summary>
	/// 変換処理を行う列挙子。
	/// </summary>
	private class KanaCharSetEnumerator : ElementEnumerator
	{
		/// <summary>
		/// 列挙する全文字配列。
		/// </summary>
		private char[][] values;

		/// <summary>
		/// 現在の列挙状態。
		/// </summary>
		private int position;

		/// <summary>
		/// ひらがなの文字と、対応する変換文字があればそれを配列へ加える。
		/// </summary>
		/// <param name="ch">現在文字。</param>
		/// <param name="list">文字配列を加える、<see cref="ArrayList"/>インスタンス。</param>
		private void AddHiraganaVariants(char ch, ArrayList list)
		{
			list.Add(new char[]{ch});
			if(CharCase.IsSmallKana(ch))
				list.Add(new char[]{CharCase.ToLargeKana(ch)});
			else if(CharCase.HasSmallForm(ch))
				list.Add(new char[]{CharCase.ToSmallKana(ch)});
		}

		/// <summary>
		/// カタカナの文字と、対応する変換文字があればそれを配列へ加える。
		/// </summary>
		/// <param name="ch">現在文字。</param>
		/// <param name="list">文字配列を加える、<see cref="ArrayList"/>インスタンス。</param>
		private void AddKatakanaVariants(char ch, ArrayList list)
		{
			list.Add(new char[]{ch});
			if(CharCase.IsSmallKana(ch))
				list.Add(new char[]{CharCase.ToLargeKana(ch)});
			else if(CharCase.HasSmallForm(ch))
				list.Add(new char[]{CharCase.ToSmallKana(ch)});
		}

		/// <summary>
		/// 半角カナの文字配列と、先頭文字を変換した文字配列があればそれを配列へ加える。
		/// </summary>
		/// <param name="ch">現在の文字配列。</param>
		/// <param name="list">文字配列を加える、<see cref="ArrayList"/>インスタンス。</param>
		private void AddHalfWidthVariants(char[] ch, ArrayList list)
		{
			// The input is copied first so the caller's array is never changed, and the first item
			// added is a second copy untouched by the change to ch[0].
			ch = (char[])ch.Clone();
			list.Add(ch.Clone());
			if(CharCase.IsSmallKana(ch[0]))
			{
				ch[0] = CharCase.ToLargeKana(ch[0]);
				list.Add(ch);
			}
			else if(CharCase.HasSmallForm(ch[0]))
			{
				ch[0] = CharCase.ToSmallKana(ch[0]);
				list.Add(ch);
			}
		}

		/// <summary>
		/// 指定した<see cref="KanaConvertedCharSet">初期文字セットクラス</see>で初期化する。
		/// </summary>
		/// <param name="owner1"><see cref="KanaConvertedCharSet">初期文字セットクラス</see>。</param>
		public KanaCharSetEnumerator(KanaConvertedCharSet owner1)
		{
			if(owner1 == null)
				throw new ArgumentNullException("owner");

			ArrayList valueList = new ArrayList();

			// ひらがな
			if(CharCase.IsHiragana(owner1.characters[0]))
			{
				// ひらがな
				char ch = owner1.characters[0];
				this.AddHiraganaVariants(ch, valueList);
			
				// カタカナ
				ch = CharCase.HiraganaToKatakana(ch);
				this.AddKatakanaVariants(ch, valueList);

				// 半角カナ
				this.AddHalfWidthVariants(CharCase.FullKatakanaToHalf(ch), valueList);
			}
			else
			{
				// 半角カナ
				if(!CharCase.IsDBCSChar(owner1.characters[0]))
				{
					this.AddHalfWidthVariants(owner1.characters, valueList);

					// 全角カタカナ
					bool chk;
					char ch = CharCase.HalfKanaToFullKatakana(out chk, owner1.characters);
					this.AddKatakanaVariants(ch, valueList);

					// "ヴ"は元の文字配列を参照して個別対応
					if(owner1.characters.Length == 2 && owner1.characters[0] == 65395 && owner1.characters[1] == 65438)
					{
						valueList.Add(new char[]{'う', '゛'});
					}
					else
					{
						ch = CharCase.KatakanaToHiragana(ch);
						this.AddHiraganaVariants(ch, valueList);

					}
				}
				else
				{
					// 全角カタカナ
					char ch = owner1.characters[0];
					this.AddKatakanaVariants(ch, valueList);

					// 半角カナ
					this.AddHalfWidthVariants(CharCase.FullKatakanaToHalf(ch), valueList);

					ch = CharCase.KatakanaToHiragana(ch);

					this.AddHiraganaVariants(ch, valueList);
				}
			}

			// Variants are listed in the order added, with the starting form first, and position
			// -1 means before the first element.
			this.values = (char[][])valueList.ToArray(typeof(char[]));
			this.position = -1;
		}
		

		#region プロパティ
		/// <summary>
		/// 現在の列挙要素を返す。
		/// </summary>
		public char[] Current
		{
			get
			{
				return this.position >= 0 && this.position < this.values.Length ? this.values[this.position] : null;
			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 現在の配列を初期化する。
		/// </summary>
		public void Reset()
		{
			this.position = -1;
		}

		/// <summary>
		/// 次の配列位置まで進める。
		/// </summary>
		/// <returns>次の列挙位置があるならtrue。</returns>
		public bool MoveNext()
		{
			this.position++;
			return this.position < this.values.Length;
		}

		#endregion
	}

	#endregion
}

#endregion
