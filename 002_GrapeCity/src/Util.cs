/*
 * Models a date-time value as seven per-unit fields, year through millisecond, owned by one
 * DateTimeModel; each field shown reports its bounds, its parent field and how to step a DateTime
 * by its unit. DateTimeModel keeps the combined nullable value in `current`, pushes values out to
 * the fields through SetValue and AssignValue, and rebuilds `current` from the field values in
 * Recompute. Spin steps on the day and hour fields go through ApplyIncrement, which may wrap or
 * carry across the date before falling back to the base class. The model-wide MinValue and
 * MaxValue bound spinning, AddTimeSpan and AssignValue, and SaveState/RestoreState copy the whole
 * state.
 */
using System;
using System.Globalization;
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 日フィールド。
/// </summary>
internal sealed class DayField : CalendarFieldBase
{
	public DayField(DateTimeModel div) : base(div)
	{
	}

	public override int AbsoluteMaximum
	{
		get
		{
			// With no usable month the widest day is DateTime.MaxValue.Day, which is 31 (the value
			// falls on December 31).
			if (this.Owner.MonthField.Value == DateModelField.UnsetValue || this.Owner.MonthField.Value == DateModelField.InvalidValue)
				return DateTime.MaxValue.Day;

			if (this.Owner.YearField.Value == DateModelField.UnsetValue || this.Owner.YearField.Value == DateModelField.InvalidValue)
				// 年が未入力の場合、うるう年の値を使用する（2000年はうるう年）
				return this.Owner.Calendar.GetDaysInMonth(s_dummyYear, this.Owner.MonthField.Value);

			// With both parts known the calendar decides: year 2023, month 2 gives 28, month 4
			// gives 30.
			return this.Owner.Calendar.GetDaysInMonth(this.Owner.YearField.Value, this.Owner.MonthField.Value);
		}
	}

	public override int AbsoluteMinimum
	{
		get { return DateTime.MinValue.Day; }
	}
	public override int MaxValue
	{
		// Narrows to the model's maximum day only in the model's maximum year and month; for a
		// MaxValue of 2030-06-15 with fields at 2030 and 6 this returns 15.
		get { return this.Owner.YearField.Value == this.Owner.MaxValue.Year && this.Owner.MonthField.Value == this.Owner.MaxValue.Month ? this.Owner.MaxValue.Day : base.MaxValue; }
	}

	public override int MinValue
	{
		get { return this.Owner.YearField.Value == this.Owner.MinValue.Year && this.Owner.MonthField.Value == this.Owner.MinValue.Month ? this.Owner.MinValue.Day : base.MinValue; }
	}

	public override DateModelField Parent
	{
		get { return this.Owner.MonthField; }
	}

	public override int ToFieldValue(DateTime? value)
	{
		return value == null ? DateModelField.UnsetValue : value.Value.Day;
	}

	public sealed override DateTime AddUnits(DateTime current, int value)
	{
		return current.AddDays(value);
	}

	/// <summary>
	/// 上下のスピンボタン入力時の増減処理を伴う更新処理。
	/// </summary>
	/// <remarks>
	/// <para>年月日が存在する時は、年月日の巡回入力を処理する。</para>
	/// <para>それ以外の場合は、基本処理。</para>
	/// </remarks>
	/// <param name="step">増分。</param>
	/// <param name="commit">trueの場合、更新した値をコミットする。</param>
	/// <returns>更新に成功ならtrue。</returns>
	internal override bool ApplyIncrement(int step, bool commit)
	{
		// Full-range wrapping needs the day to carry into the month, the month to accept and pass
		// on carry, and the year to accept it.
		bool circularAll = PropagatesCarry && Owner.MonthField.AcceptsCarry && Owner.MonthField.PropagatesCarry && Owner.YearField.AcceptsCarry;
		if (circularAll)
		{
			// Stepping up from the model maximum wraps to MinValue instead of moving by step; the
			// jump is made only when commit is set, and false is returned either way.
			if (step > 0 && Owner.Value != null && Owner.IsAtMaximum)
			{
				if (commit)
					Owner.AssignValue(Owner.MinValue);
				return false;
			}
			if (step < 0 && Owner.Value != null && Owner.IsAtMinimum)
			{
				if (commit)
					Owner.AssignValue(Owner.MaxValue);
				return false;
			}
		}

		// null対応
		DateTime? value = Owner.DateValue;
		// Carrying needs a real date in year, month and day; if DateValue is null the base
		// handling runs.
		if (value != null && PropagatesCarry && Owner.MonthField.AcceptsCarry)
		{
			//年月日が全て編集可の場合のみ循環入力
			try
			{
				// AddDays throws ArgumentOutOfRangeException past year 9999 or before year 1; the
				// catch below turns that into a clamp.
				DateTime result = value.Value.AddDays(step);

				if (circularAll)
				{
					// In wrapping mode a result outside the bounds, when the start was not already
					// at a bound, stops at the bound: with MaxValue 2030-06-15, 2030-06-13 plus 5
					// days becomes 2030-06-15.
					if (result < Owner.MinValue)
					{
						Owner.AssignValue(Owner.MinValue);
						return false;
					}
					if (result > Owner.MaxValue)
					{
						Owner.AssignValue(Owner.MaxValue);
						return false;
					}

				}
				else
				{
					// Without full wrapping, out-of-range results are left to the base handling.
					if (result < Owner.MinValue)
						return base.ApplyIncrement(step, commit);

					if (result > Owner.MaxValue)
						return base.ApplyIncrement(step, commit);
				}

				//年月日が全て編集可の場合のみ更新
				Value = result.Day;
				// Month and year follow the result so crossing a month end carries: January 31
				// plus 1 gives day 1 and month 2, and the year changes only if the year accepts
				// carry.
				if (Owner.MonthField.AcceptsCarry)
				{
					Owner.MonthField.Value = result.Month;
					if (Owner.YearField.AcceptsCarry)
						Owner.YearField.Value = result.Year;
				}

				return true;
			}
			catch (ArgumentOutOfRangeException)
			{
				// Only wrapping mode clamps on overflow, up to MaxValue for step of zero or more
				// and down to MinValue otherwise; the non-wrapping case drops to the base call
				// below.
				if (circularAll)
				{
					if (step >= 0)
					{
						Owner.AssignValue(Owner.MaxValue);
						return false;
					}
					else
					{
						Owner.AssignValue(Owner.MinValue);
						return false;
					}
				}
			}
		}

		return base.ApplyIncrement(step, commit);
	}

	// fields
	const int s_dummyYear = 2000;
}

/// <summary>
/// 時フィールド。
/// </summary>
internal sealed class HourField : SpinFieldBase
{
	public HourField(DateTimeModel div) : base(div)
	{
	}

	public override int AbsoluteMaximum
	{
		get { return DateTime.MaxValue.Hour; }
	}

	public override int AbsoluteMinimum
	{
		get { return DateTime.MinValue.Hour; }
	}

	public override DateModelField Parent
	{
		get { return this.Owner.DayField; }
	}

	public override int ToFieldValue(DateTime? value)
	{
		return value == null ? DateModelField.UnsetValue : value.Value.Hour;
	}

	public sealed override DateTime AddUnits(DateTime current, int value)
	{
		return current.AddHours(value);
	}

	/// <summary>
	/// 上下のスピンボタン入力時の増減処理を伴う更新処理。
	/// </summary>
	/// <remarks>
	/// <para>時の巡回入力を処理する。</para>
	/// <para>それ以外の場合は、基本処理。</para>
	/// </remarks>
	/// <param name="step">増分。</param>
	/// <param name="commit">trueの場合、更新した値をコミットする。</param>
	/// <returns>更新に成功ならtrue。</returns>
	internal override bool ApplyIncrement(int step, bool commit)
	{
		// Without carry the hour wraps within its own half of the day rather than across 0 to 23.
		if (!PropagatesCarry)
		{
			long mtime = this.Value;

			int max = this.AbsoluteMaximum;
			int min = this.AbsoluteMinimum;

			if (step < 0)
				mtime = checked((mtime - max + step) % (max - min + 1) + max);
			else
				mtime = checked((mtime - min + step) % (max - min + 1) + min);

			// Keeps the 12-hour half of the old value: hour 11, step +1 gives 12, then (11/12)*12
			// + 12%12 = 0; hour 0, step -1 gives 23, then 0 + 23%12 = 11; hour 14, step +1 gives
			// 15.
			mtime = (this.Value / 12) * 12 + mtime % 12;

			this.Value = (int)mtime;

			return true;
		}

		return base.ApplyIncrement(step, commit);
	}
}

/// <summary>
/// 分フィールド。
/// </summary>
internal sealed class MinuteField : SpinFieldBase
{
	public MinuteField(DateTimeModel div) : base(div)
	{
	}

	public override int AbsoluteMaximum
	{
		get { return DateTime.MaxValue.Minute; }
	}

	public override int AbsoluteMinimum
	{
		get { return DateTime.MinValue.Minute; }
	}

	public override DateModelField Parent
	{
		get { return this.Owner.HourField; }
	}

	public override int ToFieldValue(DateTime? value)
	{
		return value == null ? DateModelField.UnsetValue : value.Value.Minute;
	}

	public sealed override DateTime AddUnits(DateTime current, int value)
	{
		return current.AddMinutes(value);
	}
}

/// <summary>
/// 秒フィールド。
/// </summary>
internal sealed class SecondField : SpinFieldBase
{
	public SecondField(DateTimeModel div) : base(div)
	{
	}

	public override int AbsoluteMaximum
	{
		get { return DateTime.MaxValue.Second; }
	}

	public override int AbsoluteMinimum
	{
		get { return DateTime.MinValue.Second; }
	}

	public override DateModelField Parent
	{
		get { return this.Owner.MinuteField; }
	}

	public override int ToFieldValue(DateTime? value)
	{
		return value == null ? DateModelField.UnsetValue : value.Value.Second;
	}

	public sealed override DateTime AddUnits(DateTime current, int value)
	{
		return current.AddSeconds(value);
	}
}

/// <summary>
/// ミリ秒フィールド。
/// </summary>
internal sealed class MillisecondField : SpinFieldBase
{
	public MillisecondField(DateTimeModel div) : base(div)
	{
	}

	public override int AbsoluteMaximum
	{
		get { return DateTime.MaxValue.Millisecond; }
	}

	public override int AbsoluteMinimum
	{
		get { return DateTime.MinValue.Millisecond; }
	}

	public override DateModelField Parent
	{
		get { return this.Owner.SecondField; }
	}

	public override int ToFieldValue(DateTime? value)
	{
		return value == null ? DateModelField.UnsetValue : value.Value.Millisecond;
	}

	public sealed override DateTime AddUnits(DateTime current, int value)
	{
		return current.AddMilliseconds(value);
	}
}

/// <summary>
/// Owns the seven unit fields and the combined value; the fields reach back through their Owner for
/// the calendar, the bounds and each other.
/// </summary>
internal class DateTimeModel : ISnapable
{
	public DateTimeModel()
	{
		// Fields are built after baseTime and before current is set; current is assigned directly,
		// so no field receives it and ValueChanged is not raised.
		this.baseTime = StripSubseconds(DateTime.Now);
		this.year = new YearField(this);
		this.month = new MonthField(this);
		this.day = new DayField(this);
		this.hour = new HourField(this);
		this.minute = new MinuteField(this);
		this.second = new SecondField(this);
		this.millisecond = new MillisecondField(this);
		this.current = BaseTime;
	}

	///<summary>
	///	値が更新されたことを通知するイベント。
	///</summary>
	public event EventHandler ValueChanged;

	///<summary>
	///	値が更新されたことを通知するイベントを発生させる。
	///</summary>
	protected virtual void OnValueChanged(EventArgs a)
	{
		// Always sends EventArgs.Empty, whatever argument is passed in.
		if (ValueChanged != null)
			ValueChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// 値。
	/// </summary>
	public DateTime? Value
	{
		get { return current; }
	}

	/// <summary>
	/// 入力できる値の最大値。
	/// </summary>
	public DateTime MaxValue 
	{
		get 
		{
			return maxValue;
		}
		set 
		{
			// Each bound is checked against the other, so moving the range from 2000–2010 to
			// 2020–2030 needs MaxValue set first; setting MinValue to 2020 first throws. Neither
			// setter touches current or the fields.
			if (value < this.MinValue)
				throw new ArgumentOutOfRangeException("MaxValue", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", new object[] { "MaxValue", CalendarProvider.FormatDateTime(value), CalendarProvider.FormatDateTime(this.MinValue) }));
			if (value != maxValue) 
			{
				maxValue = value;
			}
		}
	}
	
	/// <summary>
	/// 入力できる値の最小値。
	/// </summary>
	public DateTime MinValue 
	{
		get
		{
			return minValue;
		}
		set
		{
			if (value > this.MaxValue)
				throw new ArgumentOutOfRangeException("MinValue", SR.GetString("ArgumentOutOfRangeException.InvalidHighBoundArgument", new object[] { "MinValue", CalendarProvider.FormatDateTime(value), CalendarProvider.FormatDateTime(this.MaxValue) }));
			if (value != minValue) 
			{
				minValue = value;
			}
		}
	}

	#region Fields

	private YearField year;
	private MonthField month;
	private DayField day;
	private HourField hour;
	private MinuteField minute;
	private SecondField second;
	private MillisecondField millisecond;

	/// <summary>
	///     <para>値</para>
	/// </summary>
	private DateTime? current = DateTime.MinValue;

	/// <summary>
	///     <para>MaxValueプロパティ用</para>
	/// </summary>
	private DateTime maxValue = DateTime.MaxValue;

	/// <summary>
	///     <para>MinValueプロパティ用</para>
	/// </summary>
	private DateTime minValue = DateTime.MinValue;

	/// <summary>
	/// True until the BaseTime setter runs; both ResetBaseTime overloads set it back to true.
	/// </summary>
	private bool isDefaultTime = true;

	private DateTime baseTime = DateTime.MinValue;

	#endregion

	/// <summary>
	/// 年月日が最大値ならtrueを返す。
	/// </summary>
	public bool IsAtMaximum
	{
		get
		{
			// Year is checked against the model's own MaxValue year; the other fields are checked
			// only when IsAttached, each against its own MaxValue, which for the day narrows to
			// the model's day in its last month.
			if (YearField.Value != this.MaxValue.Year)
				return false;

			if (MonthField.IsAttached && MonthField.Value != MonthField.MaxValue)
				return false;

			if (DayField.IsAttached && DayField.Value != DayField.MaxValue)
				return false;

			if (HourField.IsAttached && HourField.Value != HourField.MaxValue)
				return false;

			if (MinuteField.IsAttached && MinuteField.Value != MinuteField.MaxValue)
				return false;

			if (SecondField.IsAttached && SecondField.Value != SecondField.MaxValue)
				return false;
				
			if (MillisecondField.IsAttached && MillisecondField.Value != MillisecondField.MaxValue)
				return false;

			return true;
		}
	}
	
	/// <summary>
	/// 年月日が最小値ならtrueを返す。
	/// </summary>
	public bool IsAtMinimum
	{
		get
		{
			// Mirror of IsAtMaximum, using the model's MinValue year and each attached field's
			// MinValue.
			if (YearField.Value != this.MinValue.Year)
				return false;

			if (MonthField.IsAttached && MonthField.Value != MonthField.MinValue)
				return false;

			if (DayField.IsAttached && DayField.Value != DayField.MinValue)
				return false;

			if (HourField.IsAttached && HourField.Value != HourField.MinValue)
				return false;

			if (MinuteField.IsAttached && MinuteField.Value != MinuteField.MinValue)
				return false;

			if (SecondField.IsAttached && SecondField.Value != SecondField.MinValue)
				return false;

			if (MillisecondField.IsAttached && MillisecondField.Value != MillisecondField.MinValue)
				return false;

			return true;
		}
	}

	/// <summary>
	/// 初期化されたかどうか
	/// </summary>
	public bool IsDefaultTime
	{
		get { return isDefaultTime; }
	}

	/// <summary>
	/// 初期化指定
	/// </summary>
	public DateTime BaseTime
	{
		get { return baseTime; }
		// A new base time marks the model as not default; when there is no value, each field that
		// is not attached gets SetValue(null).
		set
		{
			baseTime = value;
			isDefaultTime = false;
			if (Value == null)
			{
				if (!YearField.IsAttached)
					YearField.SetValue(null);
				if (!MonthField.IsAttached)
					MonthField.SetValue(null);
				if (!DayField.IsAttached)
					DayField.SetValue(null);
				if (!HourField.IsAttached)
					HourField.SetValue(null);
				if (!MinuteField.IsAttached)
					MinuteField.SetValue(null);
				if (!SecondField.IsAttached)
					SecondField.SetValue(null);
				if (!MillisecondField.IsAttached)
					MillisecondField.SetValue(null);
			}
		}
	}

	/// <summary>
	/// 暦指定。
	/// </summary>
	public Calendar Calendar
	{
		get { return CalendarProvider.SystemGregorianCalendar; }
	}

	#region エディタ値セット機能

	#region プロパティ

	/// <summary>
	/// いずれかのフィールドが IsAttached かどうか。
	/// </summary>
	public bool HasUnsetField
	{
		get
		{
			// True when any of the seven fields is attached; Recompute does nothing while this is
			// false.
			return
				YearField.IsAttached ||
				MonthField.IsAttached ||
				DayField.IsAttached ||
				HourField.IsAttached ||
				MinuteField.IsAttached ||
				SecondField.IsAttached ||
				MillisecondField.IsAttached;
		}
	}

	/// <summary>
	/// 値が設定されていない項目に初期値を設定する。
	/// </summary>
	protected virtual void ApplyDefaults(bool value)
	{
		// 初期設定
		if (YearField.Value == DateModelField.UnsetValue)
			YearField.AssignValue(value ? YearField.MinValue : YearField.MaxValue, false);

		if (MonthField.Value == DateModelField.UnsetValue)
			MonthField.AssignValue(value ? MonthField.MinValue : MonthField.MaxValue, false);

		if (DayField.Value == DateModelField.UnsetValue)
			DayField.AssignValue(value ? DayField.MinValue : DayField.MaxValue, false);

		// The three date fields use the two-argument AssignValue with false; the time fields use
		// the one-argument overload.
		if (HourField.Value == DateModelField.UnsetValue)
			HourField.AssignValue(value ? HourField.MinValue : HourField.MaxValue);

		if (MinuteField.Value == DateModelField.UnsetValue)
			MinuteField.AssignValue(value ? MinuteField.MinValue : MinuteField.MaxValue);

		if (SecondField.Value == DateModelField.UnsetValue)
			SecondField.AssignValue(value ? SecondField.MinValue : SecondField.MaxValue);

		if (MillisecondField.Value == DateModelField.UnsetValue)
			MillisecondField.AssignValue(value ? MillisecondField.MinValue : MillisecondField.MaxValue);
	}

	#endregion

	/// <summary>
	/// エディタの現在の値を増減させる。
	/// </summary>
	/// <param name="span">増分。</param>
	/// <param name="circular">trueの場合、循環指定を有効にする。</param>
	public void AddTimeSpan(TimeSpan span, bool circular)
	{
		// With no value a spin only fills unset fields, with minimums for a positive span and
		// maximums for a zero or negative one, and adds nothing.
		if (Value == null)
		{
			this.ApplyDefaults(span.Ticks > 0);
			return;
		}

		// オーバーフロー処理
		if (span.Ticks >= 0)
		{
			// In circular mode, being at or past MaxValue at whole-second precision wraps to
			// MinValue; a zero span meets this check before the MinValue one below.
			if (Value == null || (Value != null && circular && StripSubseconds(Value.Value) >= StripSubseconds(MaxValue)))
			{
				this.SetValue(this.MinValue);
				return;
			}
		}
		if (span.Ticks <= 0)
		{
			if ((Value == null || (Value != null && circular && StripSubseconds(Value.Value) <= StripSubseconds(MinValue))))
			{
				this.SetValue(this.MaxValue);
				return;
			}
		}

		try
		{
			// Adds the span, then clamps: with MaxValue 12:00:00, 11:59:50 plus 30 seconds gives
			// 12:00:20 and is set again to 12:00:00, so SetValue can run twice.
			this.SetValue(Value.Value.Add(span));
			if (span.Ticks >= 0)
			{
				if (StripSubseconds(Value.Value) > StripSubseconds(MaxValue))
					this.SetValue(MaxValue);
				else if (StripSubseconds(Value.Value) < StripSubseconds(MinValue))
					this.SetValue(MinValue);
			}
			else
			{
				if (StripSubseconds(Value.Value) < StripSubseconds(MinValue))
					this.SetValue(MinValue);
				else if (StripSubseconds(Value.Value) > StripSubseconds(MaxValue))
					this.SetValue(MaxValue);
			}
		}
		catch (ArgumentOutOfRangeException)
		{
			// Add throws when the sum leaves the DateTime range; a positive span then goes to
			// MaxValue, a zero or negative one to MinValue.
			if (span.Ticks > 0)
				this.SetValue(this.MaxValue);
			else
				this.SetValue(this.MinValue);
		}
	}

	public void Recompute()
	{
		if (HasUnsetField)
		{
			// その前の値
			DateTime? oldValue = this.current;

			// イベントを発生
			RaiseInternalChanged(EventArgs.Empty);

			// 日の値を最大・最小値の範囲に収める
			if (DayField.IsAttached == false
				&& DayField.Value != DateModelField.InvalidValue && DayField.Value != DateModelField.UnsetValue)
			{
				// The day is pulled into its range only when it is not attached and holds a real
				// value.
				if (DayField.Value > DayField.MaxValue)
					DayField.Value = DayField.MaxValue;
				
				if (DayField.Value < DayField.MinValue)
					DayField.Value = DayField.MinValue;
			}

			try
			{
				// Any unset or invalid part leaves the combined value empty rather than partial.
				if (YearField.Value == DateModelField.UnsetValue  || YearField.Value == DateModelField.InvalidValue 
					|| MonthField.Value == DateModelField.UnsetValue || MonthField.Value == DateModelField.InvalidValue
					|| DayField.Value == DateModelField.UnsetValue || DayField.Value == DateModelField.InvalidValue
					|| HourField.Value == DateModelField.UnsetValue || HourField.Value == DateModelField.InvalidValue
					|| MinuteField.Value == DateModelField.UnsetValue || MinuteField.Value == DateModelField.InvalidValue
					|| SecondField.Value == DateModelField.UnsetValue || SecondField.Value == DateModelField.InvalidValue
					|| MillisecondField.Value == DateModelField.UnsetValue || MillisecondField.Value == DateModelField.InvalidValue)
				{
					this.current = null;
				}
				else
				{
					// すべてがnullでないなら、それぞれの値で DateTime値を作り出す
					DateTime newValue =
						new DateTime(YearField.Value, MonthField.Value, DayField.Value,
									 HourField.Value, MinuteField.Value, SecondField.Value, MillisecondField.Value);

					// Sub-millisecond ticks of the old value are carried over: an old remainder of
					// 5000 ticks (0.5 ms) is added to the rebuilt value.
					this.current = this.current == null
							   ? newValue
							   : newValue.AddTicks(this.current.Value.Ticks % TimeSpan.TicksPerMillisecond);
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				// 例外が発生したら、値をnullにする
				this.current = null;
			}
			finally
			{
				// イベントを発生
				RaiseValueChanged(EventArgs.Empty);

				// Field events fire on every pass, but the model's ValueChanged fires only when
				// the value actually changed.
				if (this.current != oldValue)
					this.OnValueChanged(EventArgs.Empty);
			}
		}
	}

	private void RaiseInternalChanged(EventArgs a)
	{
		YearField.RaiseInternalChanged(a);
		MonthField.RaiseInternalChanged(a);
		DayField.RaiseInternalChanged(a);
		HourField.RaiseInternalChanged(a);
		MinuteField.RaiseInternalChanged(a);
		SecondField.RaiseInternalChanged(a);
		MillisecondField.RaiseInternalChanged(a);
	}

	private void RaiseValueChanged(EventArgs a)
	{
		YearField.RaiseValueChanged(a);
		MonthField.RaiseValueChanged(a);
		DayField.RaiseValueChanged(a);
		HourField.RaiseValueChanged(a);
		MinuteField.RaiseValueChanged(a);
		SecondField.RaiseValueChanged(a);
		MillisecondField.RaiseValueChanged(a);
	}

	/// <summary>
	/// 値を更新して、エディタに値をセットする。
	/// </summary>
	/// <param name="value">代入値。</param>
	public void AssignValue(DateTime? value)
	{
		AssignValue(value, true);
	}

	/// <summary>
	/// 値を更新して、エディタに値をセットする。
	/// </summary>
	/// <param name="value">代入値。</param>
	public void AssignValue(DateTime? value, bool major)
	{
		// 最大・最小値を日付が超えた場合に、エディタをそこまでで止めておく。
		this.AssignFields(value, major);

		// 大・小ならば、最大・最小の値でこれを上書きする。
		if (value != null)
		{
			// At or past MaxValue at whole-second precision, year, month and day are lowered in
			// turn, each only while the part above sits at its limit: with MaxValue 2030-06-15 and
			// fields at 2031-01-20, the year becomes 2030 and, since month 1 is below 6, month and
			// day stay. Time parts are not clamped.
			if (StripSubseconds(value.Value) >= StripSubseconds(this.MaxValue))
			{
				if (this.YearField.Value >= this.MaxValue.Year)
				{
					this.YearField.AssignValue(this.MaxValue.Year, false);
					if (this.MonthField.Value >= this.MaxValue.Month)
					{
						this.MonthField.AssignValue(this.MaxValue.Month, false);
						if (this.DayField.Value >= this.MaxValue.Day)
						{
							this.DayField.AssignValue(this.MaxValue.Day, false);
						}
					}
				}
			}
			if (StripSubseconds(value.Value) <= StripSubseconds(this.MinValue))
			{
				if (this.YearField.Value <= this.MinValue.Year)
				{
					this.YearField.AssignValue(this.MinValue.Year, false);
					if (this.MonthField.Value <= this.MinValue.Month)
					{
						this.MonthField.AssignValue(this.MinValue.Month, false);
						if (this.DayField.Value <= this.MinValue.Day)
						{
							this.DayField.AssignValue(this.MinValue.Day, false);
						}
					}
				}
			}
		}
		// Rebuilds current from the adjusted fields and raises the change events.
		Recompute();
	}

	public void AssignFields(DateTime? dt, bool major)
	{
		YearField.AssignValue(dt, major);
		MonthField.AssignValue(dt, major);
		DayField.AssignValue(dt, major);
		HourField.AssignValue(dt, major);
		MinuteField.AssignValue(dt, major);
		SecondField.AssignValue(dt, major);
		MillisecondField.AssignValue(dt, major);
	}

	/// <summary>
	/// 新値を代入し、各フィールドにも反映する。
	/// </summary>
	/// <param name="value">代入値。</param>
	public void SetValue(DateTime? value)
	{
		// Sets current before pushing it to the fields, with no bounds clamping and no Recompute,
		// and raises ValueChanged only when the value differs.
		DateTime? old = this.current;
		this.current = value;
		SetFieldValues(value);
		if (this.current != old)
			this.OnValueChanged(EventArgs.Empty);
	}

	public void SetFieldValues(DateTime? dt)
	{
		YearField.SetValue(dt);
		MonthField.SetValue(dt);
		DayField.SetValue(dt);
		HourField.SetValue(dt);
		MinuteField.SetValue(dt);
		SecondField.SetValue(dt);
		MillisecondField.SetValue(dt);
	}

	/// <summary>
	/// 秒未満を切り捨てた日時を返す。
	/// </summary>
	public static DateTime StripSubseconds(DateTime value)
	{
		// Drops milliseconds and smaller ticks but keeps Kind: 12:00:00.750 becomes 12:00:00.
		// Bound comparisons use it so sub-second parts never decide them.
		return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
	}
	#endregion

	public void ResetBaseTime()
	{
		// Marks the base time as default again and leaves the fields unchanged, unlike the
		// BaseTime setter.
		this.isDefaultTime = true;
		this.baseTime = StripSubseconds(DateTime.Now);
	}
	public void ResetBaseTime(DateTime dt)
	{
		this.isDefaultTime = true;
		this.baseTime = StripSubseconds(dt);
	}

	public DateTime? DateValue
	{
		get
		{
			try
			{
				// Builds a date from year, month and day only; ArgumentOutOfRangeException derives
				// from ArgumentException, so any combination DateTime rejects, such as February
				// 30, yields null.
				return new DateTime(this.YearField.Value, this.MonthField.Value, this.DayField.Value);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}

	#region Data accesss propertys

	public YearField YearField
	{
		get { return this.year; }
	}

	public MonthField MonthField
	{
		get { return this.month; }
	}

	public DayField DayField
	{
		get { return this.day; }
	}

	public HourField HourField
	{
		get { return this.hour; }
	}

	public MinuteField MinuteField
	{
		get { return this.minute; }
	}

	public SecondField SecondField
	{
		get { return this.second; }
	}

	public MillisecondField MillisecondField
	{
		get { return this.millisecond; }
	}

	#endregion

	#region Save & Restore

	public object SaveState()
	{
		return new ModelSnapshot(this);
	}

	public void RestoreState(object date)
	{
		// Anything other than a ModelSnapshot is ignored without error.
		ModelSnapshot dt = date as ModelSnapshot;

		if (dt != null)
		{
			// Private fields are written directly, so the bound checks in the MinValue/MaxValue
			// setters are skipped and ValueChanged is not raised; field values are restored after
			// the model state.
			this.current = dt.current;
			this.minValue = dt._minValue;
			this.maxValue = dt._maxValue;

			this.baseTime = dt.baseTime;
			this.isDefaultTime = dt.isDefaultTime;

			this.YearField.Value = dt.year;
			this.MonthField.Value = dt.month;
			this.DayField.Value = dt.day;
			this.HourField.Value = dt.hour;
			this.MinuteField.Value = dt.minute;
			this.SecondField.Value = dt.second;
			this.MillisecondField.Value = dt.millisecond;
		}
	}

	protected class ModelSnapshot
	{

		/// <summary>
		/// Copies the seven field values and the model state as they stand at the moment SaveState
		/// is called.
		/// </summary>
		public ModelSnapshot(DateTimeModel entity)
		{
			this.year = entity.YearField.Value;
			this.month = entity.MonthField.Value;
			this.day = entity.DayField.Value;
			this.hour = entity.HourField.Value;
			this.minute = entity.MinuteField.Value;
			this.second = entity.SecondField.Value;
			this.millisecond = entity.MillisecondField.Value;

			this.current = entity.Value;
			this._minValue = entity.minValue;
			this._maxValue = entity.maxValue;
			this.baseTime = entity.baseTime;
			this.isDefaultTime = entity.isDefaultTime;
		}

		public int year, month, day, hour, minute, second, millisecond;

		#region それ以外のプロパティ用

		public DateTime? current;
		public DateTime _minValue;
		public DateTime _maxValue;
		public DateTime baseTime;
		public bool isDefaultTime;

		#endregion
	}

	#endregion

}
