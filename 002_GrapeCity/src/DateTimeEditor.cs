/*
 * Coordinates a DateTimeModel with a set of DateTimeEntity fields held in a SortedList keyed by
 * TypeId. Setting Value, MaxValue or MinValue raises the Updating flag, calls BeginUpdate on every
 * field, changes the model, and refreshes every field before clearing the flag. IsAtMaximum,
 * IsFullyFilled and the related properties inspect only visible fields. ShiftValue either fills
 * empty fields or moves the model by a TimeSpan. The ISnapable members save and restore the editor
 * settings together with each field's state and the model's state.
 */
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Collections.Generic;

internal class DateTimeEditor : ISnapable
{
    internal OptionKeys SuspendFlags;
    internal const OptionKeys.UpdateFlag SuspendFlag = OptionKeys.UpdateFlag.Updating;
    private DateTimeModel model;
    private DateSpinMode spinMode;
    /// <summary>
    /// IsOutOfRange compares this by exact type, so only JapaneseCalendar itself, not a derived
    /// type, enables its range check.
    /// </summary>
    private Type calendarType = typeof(FiscalCalendarBase);
    /// <summary>
    /// valueKind serves DateValue and lastKind serves Value; each re-stamps the model's time with
    /// the kind last assigned through its own setter.
    /// </summary>
    private DateTimeKind valueKind = DateTimeKind.Local;
    private DateTimeKind lastKind = DateTimeKind.Local;
    private DateTime maxValue = DateTime.MaxValue;
    private DateTime minValue = DateTime.MinValue;
    /// <summary>
    /// Keyed by TypeId, so each component type has at most one field, and every loop runs in
    /// ascending TypeId order.
    /// </summary>
    private SortedList<int, DateTimeEntity> fields = new SortedList<int, DateTimeEntity>();
    private ValidateMode displayMode = ValidateMode.Normal;

    public DateTimeEditor()
    {
        model = new DateTimeModel();
    }

    public event EventHandler ValueChanged
    {
        add
        {
            // Handlers are stored on the model; the editor keeps no list of its own.
            InnerModel.ValueChanged += value;
        }

        remove
        {
            InnerModel.ValueChanged -= value;
        }
    }

    /// <summary>
    /// Gets or sets the SpinMode for the fields.
    /// </summary>
    public DateSpinMode SpinMode
    {
        get
        {
            return spinMode;
        }

        set
        {
            if (spinMode != value)
            {
                spinMode = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets the calendar type used by this object.
    /// </summary>
    internal Type CalendarType
    {
        get
        {
            return calendarType;
        }

        set
        {
            calendarType = value;
        }
    }

    internal DateTimeModel InnerModel
    {
        get
        {
            return model;
        }
    }

    /// <summary>
    /// <para>Gets a value indicating whether the current value is out of range.</para>
    /// </summary>
    public bool IsValueOutOfRange
    {
        get
        {
            return IsOutOfRange(Value);
        }
    }

    #region Value

    internal DateTimeKind ValueKind
    {
        get
        {
            return valueKind;
        }
    }

    public DateTime DateValue
    {
        get
        {
            DateTime startTime = InnerModel.BaseTime;
            // SpecifyKind only relabels the ticks and does no time zone conversion, so the clock
            // time is unchanged.
            if (startTime.Kind != valueKind)
            {
                return DateTime.SpecifyKind(startTime, valueKind);
            }

            return startTime;
        }

        set
        {
            InnerModel.BaseTime = value;
            valueKind = value.Kind;
        }
    }

    internal DateTimeKind LastKind
    {
        get
        {
            return lastKind;
        }
    }

    public DateTime? Value
    {
        get
        {
            DateTime? value = InnerModel.Value;
            if (value.HasValue)
            {
                if (value.Value.Kind != lastKind)
                {
                    return new DateTime?(DateTime.SpecifyKind(value.Value, lastKind));
                }
            }

            return value;
        }

        set
        {
            // The flag and BeginUpdate bracket the model change, the range clear and the field
            // refresh. CommitUpdate(false) refreshes the fields without recomputing the model.
            SuspendFlags[OptionKeys.UpdateFlag.Updating] = true;

            PrepareUpdate();

            InnerModel.SetValue(value);

            // For a Japanese-calendar value outside MinValue to MaxValue, the model's fields are
            // assigned a null date with overwrite after SetValue.
            if (IsOutOfRange(value))
            {
                InnerModel.AssignFields(default(DateTime?), true);
            }

            CommitUpdate(false);

            SuspendFlags[OptionKeys.UpdateFlag.Updating] = false;

            // keep the kind of the assigned value
            if (value.HasValue)
            {
                // A null value leaves lastKind unchanged, so a later non-null value read back
                // still carries the kind of the last date assigned.
                lastKind = value.Value.Kind;
            }
        }
    }

    public DateTime MaxValue
    {
        get
        {
            return maxValue;
        }

        internal set
        {
            if (maxValue != value)
            {
                // The check uses the current MinValue, so shifting the range wholly upward needs
                // MaxValue set first. To go from 2000–2010 to 2020–2030, setting MinValue to 2020
                // first would throw because 2020 exceeds MaxValue 2010. An equal value returns
                // without any update cycle.
                if (value < MinValue)
                {
                    throw new ArgumentOutOfRangeException(
                        "MaxValue",
                        GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString(
                            "ArgumentOutOfRangeException.InvalidLowBoundArgument",
                            new object[] { "MaxValue", CalendarProvider.FormatDateTime(value), CalendarProvider.FormatDateTime(MinValue) }));
                }

                SuspendFlags[OptionKeys.UpdateFlag.Updating] = true;

                PrepareUpdate();

                maxValue = value;
                InnerModel.MaxValue = value;

                CommitUpdate(false);

                SuspendFlags[OptionKeys.UpdateFlag.Updating] = false;
            }
        }
    }

    public DateTime MinValue
    {
        get
        {
            return minValue;
        }

        internal set
        {
            if (minValue != value)
            {
                if (value > MaxValue)
                {
                    throw new ArgumentOutOfRangeException(
                        "MinValue",
                        GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString(
                            "ArgumentOutOfRangeException.InvalidHighBoundArgument",
                            new object[] { "MinValue", CalendarProvider.FormatDateTime(value), CalendarProvider.FormatDateTime(MaxValue) }));
                }

                SuspendFlags[OptionKeys.UpdateFlag.Updating] = true;

                PrepareUpdate();

                minValue = value;
                InnerModel.MinValue = value;

                CommitUpdate(false);

                SuspendFlags[OptionKeys.UpdateFlag.Updating] = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// True when every visible field sits at its top value. Hidden fields are skipped, an editor
    /// with no visible fields reports true, and the scan stops at the first miss.
    /// </summary>
    public bool IsAtMaximum
    {
        get
        {
            var allFocable = true;
            foreach (var @field in Fields.Values)
            {
                if (!@field.IsHidden)
                {
                    // When ValidationMode is not Disable, an Hour12Editor in Hour0As12 mode and an
                    // Hour24Editor using the 24-hour clock count as at maximum at MaxValue - 1.
                    // Such a field never reaches the general comparison.
                    var hour12Field = @field as Hour12Editor;
                    if (hour12Field != null && hour12Field.ValidationMode != ValidateMode.Disable && hour12Field.HourMode == Hour12Mode.Hour0As12)
                    {
                        if (hour12Field.Value == hour12Field.MaxValue - 1)
                        {
                            continue;
                        }

                        allFocable = false;
                        break;
                    }

                    var hour24Field = @field as Hour24Editor;
                    if (hour24Field != null && hour24Field.ValidationMode != ValidateMode.Disable && hour24Field.Use24HourClock)
                    {
                        if (hour24Field.Value == hour24Field.MaxValue - 1)
                        {
                            continue;
                        }

                        allFocable = false;
                        break;
                    }

                    var yearField = @field as TwoDigitYearEditor;
                    if (yearField != null && yearField.ValidationMode != ValidateMode.Disable && yearField.DigitType == YearDigitType.TwoDigitYear)
                    {
                        // A two-digit year is at its top at TwoDigitYearMax % 100. With
                        // TwoDigitYearMax 2029 that is 29, while IsAtMinimum uses (2029 + 1) % 100
                        // = 30.
                        if (yearField.Value == yearField.TwoDigitYearMax % 100)
                        {
                            continue;
                        }

                        allFocable = false;
                        break;
                    }

                    if (@field.Value != @field.MaxValue)
                    {
                        allFocable = false;
                        break;
                    }
                }
            }

            return allFocable;
        }
    }

    public bool IsAtMinimum
    {
        get
        {
            var allFocable = true;
            foreach (var @field in Fields.Values)
            {
                if (!@field.IsHidden)
                {
                    var hour12Field = @field as Hour12Editor;
                    if (hour12Field != null && hour12Field.ValidationMode != ValidateMode.Disable && hour12Field.HourMode == Hour12Mode.Hour0As12)
                    {
                        // Here the two hour editors count as at minimum when they equal MaxValue
                        // itself.
                        if (hour12Field.Value == hour12Field.MaxValue)
                        {
                            continue;
                        }

                        allFocable = false;
                        break;
                    }

                    var hour24Field = @field as Hour24Editor;
                    if (hour24Field != null && hour24Field.ValidationMode != ValidateMode.Disable && hour24Field.Use24HourClock)
                    {
                        if (hour24Field.Value == hour24Field.MaxValue)
                        {
                            continue;
                        }

                        allFocable = false;
                        break;
                    }

                    var yearField = @field as TwoDigitYearEditor;
                    if (yearField != null && yearField.ValidationMode != ValidateMode.Disable && yearField.DigitType == YearDigitType.TwoDigitYear)
                    {
                        if (yearField.Value == (yearField.TwoDigitYearMax + 1) % 100)
                        {
                            continue;
                        }

                        allFocable = false;
                        break;
                    }

                    if (@field.Value != @field.MinValue)
                    {
                        allFocable = false;
                        break;
                    }
                }
            }

            return allFocable;
        }
    }

    public bool IsFullyEmpty
    {
        get
        {
            var allFocable = true;
            foreach (var @field in Fields.Values)
            {
                if (!@field.IsHidden)
                {
                    // Only UnsetValue counts as empty, so a visible invalid field makes the editor
                    // neither fully empty nor, below, fully filled.
                    if (@field.Value != DateTimeEntity.UnsetValue)
                    {
                        allFocable = false;
                        break;
                    }
                }
            }

            return allFocable;
        }
    }

    public bool IsFullyFilled
    {
        get
        {
            var allFocable = true;
            foreach (var @field in Fields.Values)
            {
                if (!@field.IsHidden)
                {
                    if (@field.Value == DateTimeEntity.UnsetValue || @field.Value == DateTimeEntity.InvalidValue)
                    {
                        allFocable = false;
                        break;
                    }
                }
            }

            return allFocable;
        }
    }

    internal SortedList<int, DateTimeEntity> Fields
    {
        get
        {
            return fields;
        }
    }

    public ValidateMode DisplayMode
    {
        get
        {
            return displayMode;
        }

        set
        {
            if (displayMode != value)
            {
                // The value is captured before the mode changes and assigned again afterwards
                // through the Value setter; an empty value is not reassigned.
                DateTime? dateTime = Value;
                PrepareUpdate();

                displayMode = value;
                CommitUpdate();
                if (dateTime.HasValue)
                {
                    Value = dateTime;
                }
            }
        }
    }

    #region method
    public bool TryAddField(DateTimeEntity item)
    {
        if (item == null)
        {
            return false;
        }

        // An existing TypeId is replaced only when its field is hidden, and the replaced field is
        // disposed. A visible field with the same TypeId blocks the add, and false is returned.
        if (fields.ContainsKey(item.TypeId))
        {
            // a hidden default field is replaced.
            var current = fields[item.TypeId];
            if (current != null && current.IsHidden)
            {
                fields[item.TypeId] = item;
                current.Dispose();
                return true;
            }
        }
        else
        {
            fields.Add(item.TypeId, item);
            return true;
        }

        return false;
    }

    public bool RemoveField(DateTimeEntity item)
    {
        if (item == null)
        {
            return false;
        }

        // Removal is by TypeId, so whatever field holds that TypeId is removed, even a different
        // instance from item.
        return fields.Remove(item.TypeId);
    }

    public DateTimeEntity GetField(int typeId)
    {
        DateTimeEntity item = null;
        // Null when no field has that TypeId.
        fields.TryGetValue(typeId, out item);
        return item;
    }

    internal void ResetChildren(bool refresh)
    {
        foreach (var field in fields.Values)
        {
            // Visible fields, and hidden fields that are empty or invalid, go through
            // SelectMinimum; hidden fields with a real value are left alone. ClearChildren uses
            // the same filter with SelectMaximum. Passing false leaves one Recompute for after the
            // loop.
            if (!field.IsHidden || field.Value == DateTimeEntity.UnsetValue || field.Value == DateTimeEntity.InvalidValue)
            {
                field.SelectMinimum(false);
            }
        }

        if (refresh)
        {
            InnerModel.Recompute();
        }
    }

    internal void ClearChildren(bool refresh)
    {
        foreach (var field in fields.Values)
        {
            if (!field.IsHidden || field.Value == DateTimeEntity.UnsetValue || field.Value == DateTimeEntity.InvalidValue)
            {
                field.SelectMaximum(false);
            }
        }

        if (refresh)
        {
            InnerModel.Recompute();
        }
    }

    internal void RollChildren(bool refresh)
    {
        foreach (var field in fields.Values)
        {
            // Every field, hidden ones included, is passed to SelectUnset.
            field.SelectUnset(false);
        }

        if (refresh)
        {
            InnerModel.Recompute();
        }
    }

    internal void DecrementEmpty(bool refresh)
    {
        foreach (var field in fields.Values)
        {
            // Only unset or invalid fields change, so a partly entered date keeps its filled
            // components.
            if (field.Value == DateTimeEntity.UnsetValue || field.Value == DateTimeEntity.InvalidValue)
            {
                field.SetToMaximum(false);
            }
        }

        if (refresh)
        {
            InnerModel.Recompute();
        }
    }

    internal void IncrementEmpty(bool refresh)
    {
        foreach (var field in fields.Values)
        {
            if (field.Value == DateTimeEntity.UnsetValue || field.Value == DateTimeEntity.InvalidValue)
            {
                field.SetToMinimum(false);
            }
        }

        if (refresh)
        {
            InnerModel.Recompute();
        }
    }

    internal bool IsOutOfRange(DateTime? value)
    {
        if (value.HasValue && CalendarType == typeof(JapaneseCalendar))
        {
            if (value.Value < MinValue || value.Value > MaxValue)
            {
                return true;
            }
        }

        return false;
    }

    public void ShiftValue(TimeSpan offset, bool wrap)
    {
        SuspendFlags[OptionKeys.UpdateFlag.Updating] = true;

        PrepareUpdate();

        // With no model value: a fully filled editor sets the model to DateValue without applying
        // the offset. A fully empty editor starts from MinValue for a positive offset and from
        // MaxValue for a zero or negative one. A partly filled editor fills its empty fields. Only
        // an existing value is moved by the offset.
        if (!Value.HasValue)
        {
            if (IsFullyFilled)
            {
                InnerModel.SetValue(new DateTime?(DateValue));
            }
            else if (IsFullyEmpty)
            {
                if (offset.Ticks > 0)
                {
                    InnerModel.SetValue(new DateTime?(MinValue));
                }
                else
                {
                    InnerModel.SetValue(new DateTime?(MaxValue));
                }

            }
            else if (offset.Ticks > 0)
            {
                IncrementEmpty(true);
            }
            else
            {
                DecrementEmpty(true);
            }
        }
        else
        {
            InnerModel.AddTimeSpan(offset, wrap);
        }

        CommitUpdate();
        SuspendFlags[OptionKeys.UpdateFlag.Updating] = false;
    }

    public void PrepareUpdate()
    {
        for (var i = 0; i < fields.Values.Count; i++)
        {
            fields.Values[i].BeginUpdate();
        }
    }

    public void CommitUpdate()
    {
        CommitUpdate(true);
    }

    public void CommitUpdate(bool refresh)
    {
        // With no fields, the model is not recomputed even when refresh is true.
        if (fields.Values.Count > 0)
        {
            for (var i = 0; i < fields.Values.Count; i++)
            {
                fields.Values[i].RefreshEntity();
            }

            if (refresh)
            {
                InnerModel.Recompute();
            }
        }
    }
    #endregion

    #region ISnapable
    object ISnapable.SaveState()
    {
        return new Snapshot(this);
    }

    void ISnapable.RestoreState(object state)
    {
        // A state that is not a Snapshot is ignored. Settings are written to the backing fields
        // directly, skipping the setters' range check and update cycle. Each saved field state
        // returns to the instance it came from, whether or not that instance is still in Fields.
        var snapshot = state as Snapshot;
        if (snapshot != null)
        {
            maxValue = snapshot.MaxValue;
            minValue = snapshot.MinValue;
            calendarType = snapshot.CalendarType;
            displayMode = snapshot.DisplayMode;
            spinMode = snapshot.SpinMode;
            foreach (var field in snapshot.FieldStates)
            {
                field.Key.RestoreState(field.Value);
            }

            InnerModel.RestoreState(snapshot.InnerState);
        }
    }

    #endregion

    protected class Snapshot
    {
        public object InnerState;

        public DateTime MaxValue;
        public DateTime MinValue;
        public Type CalendarType;
        public ValidateMode DisplayMode;
        public DateSpinMode SpinMode;
        /// <summary>
        /// Keyed by field instance rather than TypeId, so RestoreState reaches the exact objects
        /// that were captured.
        /// </summary>
        public Dictionary<DateTimeEntity, object> FieldStates = new Dictionary<DateTimeEntity, object>();
        public Snapshot(DateTimeEditor beingTaken)
        {
            foreach (var item in beingTaken.Fields.Values)
            {
                FieldStates.Add(item, item.SaveState());
            }

            InnerState = beingTaken.InnerModel.SaveState();

            MaxValue = beingTaken.maxValue;
            MinValue = beingTaken.minValue;
            CalendarType = beingTaken.calendarType;
            DisplayMode = beingTaken.displayMode;
            SpinMode = beingTaken.spinMode;
        }
    }
}
