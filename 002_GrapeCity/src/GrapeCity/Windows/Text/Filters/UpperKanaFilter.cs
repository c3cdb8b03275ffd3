using System;

namespace GrapeCity.Windows.Text.Filters
{
	/// <summary>
	/// 大文字カタカナ/ひらかなを定義するフィルタです。
	///</summary>
	[Serializable]
	internal class UpperKanaFilter : CharacterFilter
	{
		/// <summary>
		/// <see cref="GrapeCity.Windows.Text.Filters.UpperKanaFilter"/> クラスのインスタンスを初期化します。 
		/// </summary>
		public UpperKanaFilter() 
		{ 
		}

		/// <summary>
		///  フィルタでチェックします。満たされていれば、true。
		///  フィルタを満たなければ、false。
		/// </summary>
		public override bool Accepts(char ch)
		{
			// Small kana are rejected before the base check.
			if (CharCase.IsSmallKana(ch))
				return false;
			
			return base.Accepts(ch);
		}	
	}
}
