using System;

///<summary>
///	和暦の元号情報を表すクラス。
///</summary>
internal class EraInfo : ICloneable
{
	private int eraId;
	private DateTime startDate;
	private DateTime endDate;
	private string eraName;
	private string shortName;
	private string longName;
	private string romanName;

	///<summary>
	///	初期化。
	///</summary>
	///<param name="era">元号の識別値。</param>
	///<param name="start">開始日付。</param>
	///<param name="end">終了日付。</param>
	///<param name="eraName">元号名。</param>
	///<param name="abbr">元号の短い名前。</param>
	///<param name="abbrRoma">元号の長い名前。</param>
	///<param name="abbrEng">元号のローマ字名。</param>
	public EraInfo(int era, DateTime start, DateTime end, string eraName, string abbr, string abbrRoma, string abbrEng)
	{
		this.eraId = era;
		this.startDate = start;
		this.endDate = end;
		this.eraName = eraName;
		this.shortName = abbr;
		this.longName = abbrRoma;
		this.romanName = abbrEng;
	}

	///<summary>
	///	元号の識別値。
	///</summary>
	public int EraId
	{
		get { return eraId; }
	}

	///<summary>
	///	開始日付。
	///</summary>
	public DateTime StartDate
	{
		get { return startDate; }
	}

	///<summary>
	///	終了日付。
	///</summary>
	public DateTime EndDate
	{
		get { return endDate; }
	}

	///<summary>
	///	元号名。
	///</summary>
	public string EraName
	{
		get { return eraName; }
	}

	///<summary>
	///	元号の短い名前。
	///</summary>
	public string ShortName
	{
		get { return shortName; }
	}

	///<summary>
	///	元号の長い名前。
	///</summary>
	public string LongName
	{
		get { return longName; }
	}

	///<summary>
	///	元号のローマ字名。
	///</summary>
	public string RomanName
	{
		get { return romanName; }
	}

	///<summary>
	///	引数日付がこの元号の期間内かどうかを判定する。
	///</summary>
	///<param name="target">判定に用いる日付。</param>
	///<returns>判定結果。</returns>
	public bool Contains(DateTime target)
	{
		// Both ends are inclusive, so a date equal to EndDate is still in this era.
		return (target >= this.StartDate && target <= this.EndDate);
	}

	#region ICloneable のメンバ

	///<summary>
	///クローンを作成する。
	///</summary>
	///<returns>クローンインスタンス。</returns>
	public object Clone()
	{
		// A shallow copy, which is enough because every field is a value type or an immutable
		// string.
		return this.MemberwiseClone();
	}

	#endregion
}
