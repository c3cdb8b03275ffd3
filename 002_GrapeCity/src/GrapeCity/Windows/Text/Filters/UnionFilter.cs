using System;

namespace GrapeCity.Windows.Text.Filters
{
	/// <summary>
	/// 複数文字のフィルタの論理和をサポートします。
	///</summary>
	[Serializable]
	internal class UnionFilter : CharacterFilter
	{
		/// <summary>
		/// フィルタを初期化します。
		/// </summary>
		/// <param name="filters">フィルタの配列。
		/// 出現回数などは考慮しないため、１つの q, r, s, t に対して、いずれの q, r, s のパターンでも
		/// フィルタを c is Q or c is R or c is S として扱います。
		/// </param>
		public UnionFilter(CharacterFilter[] filters)
		{
			_filters = filters;
			foreach (CharacterFilter filter in filters)
			{
				if (filter is HiraganaFilter)
				{
					_hiranagaFilter = filter;
				}
				else if (filter is FullWidthKatakanaFilter)
				{
					_katakanaFilter = filter;
				}
			}
		}

		public override bool Accepts(char ch)
		{
			if (_filters == null || _filters.Length == 0)
			{
				return base.Accepts(ch);
			}

			if (this.Include || (_hiranagaFilter == null && _katakanaFilter == null))
			{
				foreach (CharacterFilter filter in _filters)
				{
					if (filter.Accepts(ch))
					{
						return true;
					}
				}
			}
			else
			{
				bool isSpecialChar =  ch == '\u30fc'/*SPECIALJPCHAR*/;
				if (isSpecialChar)
				{
					// For this mark, the kana filters count only when both are present; with just
					// one, the result is true only if some other member accepts it, and
					// base.Accepts is not consulted.
					bool isSpecialCharNotInclude = _hiranagaFilter != null && _katakanaFilter != null;
					foreach (CharacterFilter filter in _filters)
					{
						if ((filter != _hiranagaFilter) && (filter != _katakanaFilter) && filter.Accepts(ch))
						{
							isSpecialCharNotInclude = true;
						}
					}
					return isSpecialCharNotInclude;
				}
				else
				{
					foreach (CharacterFilter filter in _filters)
					{
						if (filter.Accepts(ch))
						{
							return true;
						}
					}
				}
			}
			return base.Accepts(ch);
		}	

		private CharacterFilter[]	_filters;
		private const char			SPECIALJPCHAR = 'ー';
		private CharacterFilter		_hiranagaFilter;
		private CharacterFilter		_katakanaFilter;
	}
}
