/*
 * Models one numeric component of a DateTimeModel's date, such as the year or the month, as an int
 * in which -1 means unset and -2 means invalid. A field is attached while ChangeNotified has
 * subscribers; attaching loads it from the owner's Value, and a detached field keeps a concrete
 * number taken from the owner's BaseTime. Spinning goes through ApplyIncrement, which wraps the
 * number inside the absolute range and hands the count of full wraps to Parent as a carry when
 * both sides allow it; Owner.Recompute then rebuilds the date. YearField tops that chain and
 * MonthField carries into it.
 */
using System;



abstract partial class DateModelField
{
    #region field
    private EventHandler internalChanged;
    private EventHandler valueChanged;

    private DateTimeModel owner;

    /// <summary>
    /// True while internalChanged holds a handler; only the ChangeNotified accessors set and clear
    /// it.
    /// </summary>
    private bool isAttached;
    /// <summary>
    /// A carry moves from a child to its Parent only when the child propagates and the parent
    /// accepts. Both flags start false.
    /// </summary>
    private bool acceptsCarry;
    private bool propagatesCarry;
    #endregion
    #region const
    /// <summary>
    /// Both sentinels lie outside the year range (1 to 9999) and the month range (1 to 12), so they
    /// never collide with a real component.
    /// </summary>
    public static readonly int UnsetValue = -1;
    public static readonly int InvalidValue = -2;
    #endregion
    #region ctor
    public DateModelField(DateTimeModel context)
    {
        if (context == null)
        {
            throw new ArgumentNullException("owner");
        }

        this.owner = context;
        // The field initializer has already set UnsetValue; this replaces it with the owner's base
        // component, capped at MaxValue. OwnerValue and MaxValue are virtual, so the derived
        // overrides run here.
        this.currentValue = Math.Min(OwnerValue, this.MaxValue);
    }
    #endregion
    #region event

    event EventHandler InternalChanged
    {
        add
        {
            // Lock-free subscription: the handler is combined with the current list, the result is
            // published with CompareExchange, and the loop retries if another thread replaced the
            // list in between, so concurrent adds and removes lose nothing.
            EventHandler handler = this.internalChanged;
            EventHandler oh;
            do
            {
                oh = handler;
                EventHandler nh = (EventHandler)System.Delegate.Combine(oh, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.internalChanged, nh, oh);
            }
            while (handler != oh);
        }

        remove
        {
            EventHandler handler = this.internalChanged;
            EventHandler oh;
            do
            {
                oh = handler;
                EventHandler nh = (EventHandler)System.Delegate.Remove(oh, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.internalChanged, nh, oh);
            }
            while (handler != oh);
        }
    }

    public event EventHandler ChangeNotified
    {
        add
        {
            // Only the first subscriber attaches the field, which then takes its number from
            // Owner.Value; an owner with no value leaves the field unset.
            InternalChanged += value;
            if (!isAttached && internalChanged != null)
            {
                isAttached = true;
                Value = ToFieldValue(this.Owner.Value);
            }
        }

        remove
        {
            InternalChanged -= value;
            // When the last subscriber leaves, the field detaches and replaces an unset or invalid
            // number with the owner's base component, capped at MaxValue.
            if (isAttached && internalChanged == null)
            {
                isAttached = false;
                if (Value == UnsetValue || Value == InvalidValue)
                {
                    Value = Math.Min(OwnerValue, this.MaxValue);
                }
            }
        }
    }

    internal void RaiseInternalChanged(EventArgs e)
    {
        if (this.internalChanged != null)
        {
            this.internalChanged(this, e);
        }
    }

    public event EventHandler ValueChanged
    {
        add
        {
            EventHandler handler = this.valueChanged;
            EventHandler oh;
            do
            {
                oh = handler;
                EventHandler nh = (EventHandler)Delegate.Combine(oh, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.valueChanged, nh, oh);
            }
            while (handler != oh);
        }

        remove
        {
            EventHandler handler = this.valueChanged;
            EventHandler oh;
            do
            {
                oh = handler;
                EventHandler nh = (EventHandler)Delegate.Remove(oh, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.valueChanged, nh, oh);
            }
            while (handler != oh);
        }
    }

    internal void RaiseValueChanged(EventArgs e)
    {
        if (this.valueChanged != null)
        {
            this.valueChanged(this, e);
        }
    }
    #endregion
    #region property

    /// <summary>
    /// <para>Gets the model that owns this field.</para>
    /// </summary>
    /// <returns></returns>
    internal DateTimeModel Owner
    {
        get
        {
            return this.owner;
        }
    }

    public virtual int Value
    {
        get
        {
            return this.currentValue;
        }

        set
        {
            // Assignment stores the number only. It raises no event and does no range check, so
            // sentinels and out-of-range numbers can land here.
            if (value != this.currentValue)
            {
                this.currentValue = value;
            }
        }
    }

    public virtual int OwnerValue
    {
        get
        {
            return ToFieldValue(new DateTime?(this.Owner.BaseTime));
        }
    }

    public virtual int MaxValue
    {
        get
        {
            return this.AbsoluteMaximum;
        }
    }

    public virtual int MinValue
    {
        get
        {
            return this.AbsoluteMinimum;
        }
    }
    #endregion

    public bool IsAttached
    {
        get
        {
            return isAttached;
        }
    }

    public bool AcceptsCarry
    {
        get
        {
            return acceptsCarry;
        }

        set
        {
            acceptsCarry = value;
        }
    }

    public bool PropagatesCarry
    {
        get
        {
            return propagatesCarry;
        }

        set
        {
            propagatesCarry = value;
        }
    }
    #region method

    public void AssignValue(int value)
    {
        this.AssignValue(value, true);
    }

    public void AssignValue(int value, bool refresh)
    {
        // A number outside the absolute range becomes InvalidValue instead of throwing; for a
        // month, 13 is stored as -2. With refresh set, the owner rebuilds its date from the
        // fields.
        if (!this.IsValidValue(value))
        {
            this.Value = InvalidValue;
        }
        else
        {
            this.Value = value;
        }

        if (refresh)
        {
            this.Owner.Recompute();
        }
    }

    public bool IsValidValue(int value)
    {
        // Checks only the absolute range, not the narrower MinValue and MaxValue, and accepts both
        // sentinels.
        return value == UnsetValue || value == InvalidValue || (value >= this.AbsoluteMinimum && value <= this.AbsoluteMaximum);
    }

    public void AssignValue(DateTime? date, bool overwrite)
    {
        // A detached field ignores this call. Without overwrite, the field changes only when both
        // its current number and the new one are real values, so this path neither fills an empty
        // field nor empties a filled one.
        if (this.IsAttached)
        {
            var v = this.ToFieldValue(date);
            if (overwrite)
            {
                this.Value = v;
            }
            else
            {
                // can't set empty value when clear
                if (Value != UnsetValue && Value != InvalidValue && v != UnsetValue && v != InvalidValue)
                {
                    this.Value = v;
                }
            }
        }
    }

    public void SetValue(DateTime? date)
    {
        var v = this.ToFieldValue(date);
        // A detached field never stores a sentinel: an empty date falls back to the owner's base
        // component, capped at MaxValue. An attached field stores UnsetValue for a null date.
        if (v == UnsetValue || v == InvalidValue)
        {
            if (!this.IsAttached)
            {
                Value = Math.Min(OwnerValue, MaxValue);
                return;
            }
        }
        Value = v;
    }

    /// <summary>
    /// refresh after add
    /// </summary>
    /// <param name="increment"></param>
    /// <param name="wrap"></param>
    public void Add(int increment, bool wrap)
    {
        // The result of ApplyIncrement is not inspected; the owner is recomputed either way.
        this.ApplyIncrement(increment, wrap);
        this.Owner.Recompute();
    }

    internal virtual bool ApplyIncrement(int increment, bool wrap)
    {
        // The sum is held in a long and computed in checked arithmetic, so an overflow throws
        // OverflowException instead of wrapping silently.
        long valAdd = this.Value;
        int max = AbsoluteMaximum;
        int min = AbsoluteMinimum;

        int uprounds = 0;
        // C# division truncates toward zero and the remainder keeps the dividend's sign, so a
        // negative step is measured from max and a positive one from min. For a range of 1 to 12:
        // 11 + 3 gives (11 - 1 + 3) = 13, so the carry is 13 / 12 = 1 and the value is 13 % 12 + 1
        // = 2. Then 2 - 3 gives (2 - 12 - 3) = -13, so the carry is -1 and the value is -13 % 12 +
        // 12 = 11.
        if (increment < 0)
        {
            uprounds = checked((int)((valAdd - max + increment) / (max - min + 1)));
            valAdd = checked(((valAdd - max + increment) % (max - min + 1)) + max);
        }
        else
        {
            uprounds = checked((int)((valAdd - min + increment) / (max - min + 1)));
            valAdd = checked(((valAdd - min + increment) % (max - min + 1)) + min);
        }

        // The carry reaches Parent only when it is nonzero, this field propagates, and the parent
        // accepts, is attached and holds a real value; otherwise the carry is dropped. If the
        // parent refuses, this field keeps its old number and false travels back.
        if (uprounds != 0 && this.PropagatesCarry && this.Parent != null && this.Parent.AcceptsCarry)
        {
            if (this.Parent.Value != DateModelField.UnsetValue && this.Parent.Value != DateModelField.InvalidValue && this.Parent.IsAttached)
            {
                var result = this.Parent.ApplyIncrement(uprounds, wrap);
                if (!result)
                {
                    return result;
                }
            }

        }
        // After wrapping, the value is clamped to MinValue and MaxValue, which can be narrower
        // than the absolute range used for the wrap.
        if (valAdd > MaxValue)
            valAdd = MaxValue;
        else if (valAdd < MinValue)
            valAdd = MinValue;
        Value = (int)valAdd;
        return true;
    }
    #endregion

    /// <summary>
    /// The next larger component, which receives carries; null at the top of the chain.
    /// </summary>
    public abstract DateModelField Parent { get; }

    #region abstract
    public abstract int AbsoluteMaximum { get; }
    public abstract int AbsoluteMinimum { get; }

    public abstract int ToFieldValue(DateTime? date);

    public abstract DateTime AddUnits(DateTime date, int units);
    #endregion

    private int currentValue = DateModelField.UnsetValue;
}


abstract class SpinFieldBase : DateModelField
{
    public SpinFieldBase(DateTimeModel context) : base(context)
    {
    }
}


abstract class CalendarFieldBase : DateModelField
{
    public CalendarFieldBase(DateTimeModel context) : base(context)
    {
    }
}


sealed class YearField : CalendarFieldBase
{
    public YearField(DateTimeModel infoContext) : base(infoContext)
    {
    }

    public override int AbsoluteMaximum
    {
        get
        {
            return DateTime.MaxValue.Year;
        }
    }

    public override int AbsoluteMinimum
    {
        get
        {
            return DateTime.MinValue.Year;
        }
    }

    public override int MaxValue
    {
        get
        {
            return this.Owner.MaxValue.Year;
        }
    }

    public override int MinValue
    {
        get
        {
            return this.Owner.MinValue.Year;
        }
    }

    public override DateModelField Parent
    {
        get
        {
            return null;
        }
    }

    public override int ToFieldValue(DateTime? date)
    {
        if (!date.HasValue)
        {
            return DateModelField.UnsetValue;
        }

        return date.Value.Year;
    }

    public sealed override DateTime AddUnits(DateTime date, int units)
    {
        return date.AddYears(units);
    }

    internal override bool ApplyIncrement(int increment, bool wrap)
    {
        // A detached year ignores increments and reports success, so the calling field still
        // applies its own change.
        if (!this.IsAttached)
        {
            return true;
        }

        // At the owner's upper limit, a positive step moves the whole date to the owner's minimum
        // when wrap is set. Either way it returns false, so the calling field leaves its number
        // unchanged. Negative steps at the lower limit mirror this.
        if (increment > 0)
        {
            // cycle to min
            if (this.Owner.Value.HasValue && this.Owner.IsAtMaximum)
            {
                if (wrap)
                {
                    this.Owner.AssignValue(new DateTime?(this.Owner.MinValue));
                }

                return false;
            }
        }

        if (increment < 0)
        {
            // cycle to max
            if (this.Owner.Value.HasValue && this.Owner.IsAtMinimum)
            {
                if (wrap)
                {
                    this.Owner.AssignValue(new DateTime?(this.Owner.MaxValue));
                }

                return false;
            }
        }

        // Years do not wrap on their own: a step past the owner's limits snaps the whole date to
        // that limit and returns false instead of storing the year.
        var valAdd = Value + increment;
        if (valAdd > MaxValue)
        {
            this.Owner.AssignValue(new DateTime?(this.Owner.MaxValue));
            return false;
        }

        if (valAdd < MinValue)
        {
            this.Owner.AssignValue(new DateTime?(this.Owner.MinValue));
            return false;
        }
        Value = (int)valAdd;
        return true;
    }
}


sealed class MonthField : CalendarFieldBase
{
    public MonthField(DateTimeModel context) : base(context)
    {
    }

    public override int AbsoluteMaximum
    {
        get
        {
            return DateTime.MaxValue.Month;
        }
    }

    public override int AbsoluteMinimum
    {
        get
        {
            return DateTime.MinValue.Month;
        }
    }

    public override int MaxValue
    {
        get
        {
            // The range narrows only in a boundary year. If the owner's maximum falls in June of
            // year Y, a YearField value of Y gives MaxValue 6 and any other year gives 12.
            return this.Owner.YearField.Value == this.Owner.MaxValue.Year ? this.Owner.MaxValue.Month : base.MaxValue;
        }
    }

    public override int MinValue
    {
        get
        {
            return this.Owner.YearField.Value == this.Owner.MinValue.Year ? this.Owner.MinValue.Month : base.MinValue;
        }
    }

    public override DateModelField Parent
    {
        get
        {
            return this.Owner.YearField;
        }
    }

    public override int ToFieldValue(DateTime? date)
    {
        if (!date.HasValue)
        {
            return DateModelField.UnsetValue;
        }

        return date.Value.Month;
    }

    public sealed override DateTime AddUnits(DateTime date, int units)
    {
        return date.AddMonths(units);
    }

    internal override bool ApplyIncrement(int increment, bool wrap)
    {
        // True when month overflow carries into the year; only then do the whole-date wrap at the
        // owner's limits and the snap below apply.
        var bWithCycle = this.PropagatesCarry && this.Owner.YearField.AcceptsCarry;
        if (bWithCycle)
        {
            if (increment > 0)
            {
                // cycle to min
                if (this.Owner.Value.HasValue && this.Owner.IsAtMaximum)
                {
                    if (wrap)
                    {
                        this.Owner.AssignValue(new DateTime?(this.Owner.MinValue));
                    }

                    return false;
                }
            }

            if (increment < 0)
            {
                // cycle to max
                if (this.Owner.Value.HasValue && this.Owner.IsAtMinimum)
                {
                    if (wrap)
                    {
                        this.Owner.AssignValue(new DateTime?(this.Owner.MaxValue));
                    }

                    return false;
                }
            }
        }

        int uprounds = 0;
        long valAdd = this.Value;
        int max = AbsoluteMaximum;
        int min = AbsoluteMinimum;
        if (increment < 0)
        {
            uprounds = checked((int)((valAdd - max + increment) / (max - min + 1)));
            valAdd = checked(((valAdd - max + increment) % (max - min + 1)) + max);
        }
        else
        {
            uprounds = checked((int)((valAdd - min + increment) / (max - min + 1)));
            valAdd = checked(((valAdd - min + increment) % (max - min + 1)) + min);
        }

        if (uprounds != 0 && this.PropagatesCarry && this.Parent != null && this.Parent.AcceptsCarry)
        {
            if (this.Parent.Value != DateModelField.UnsetValue && this.Parent.Value != DateModelField.InvalidValue && this.Parent.IsAttached)
            {
                var result = this.Parent.ApplyIncrement(uprounds, wrap);
                if (!result)
                {
                    return result;
                }
            }
        }

        // Past the owner's limits, a carrying month snaps the whole date to that limit and returns
        // false. A non-carrying month is only clamped, so 8 becomes 6 when MaxValue is 6.
        if (valAdd > MaxValue)
        {
            if (bWithCycle)
            {
                this.Owner.AssignValue(new DateTime?(this.Owner.MaxValue));
                return false;
            }

            valAdd = MaxValue;
        }
        else if (valAdd < MinValue)
        {
            if (bWithCycle)
            {
                this.Owner.AssignValue(new DateTime?(this.Owner.MinValue));
                return false;
            }

            valAdd = MinValue;
        }

        Value = (int)valAdd;
        return true;
    }
}
