/*
 * Models one numeric part of a date being edited. The part keeps its own value, checks it against
 * a min/max range chosen by the owner's validation mode, and writes changes back to its shared
 * model field through ConvertToField, inside PrepareUpdate/CommitUpdate brackets on the owner.
 * Move either wraps the value locally and carries overflow into LinkedEntity, or in Strict mode
 * hands the step to the field's own Add. An optional IDigitSegment mirrors the range and value and
 * sends committed values back through SetValue. The constructor registers the part with its owner,
 * and Dispose removes it only while it is still the owner's active part for its TypeId.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	/// <summary>
	/// One editable date part (era, year and so on) in a DateTimeEditor. It keeps its own value in
	/// part units and maps it to and from the shared DateModelField via ConvertFromField and
	/// ConvertToField.
	/// </summary>
	internal abstract class DateTimeEntity : System.IDisposable, GrapeCity.Windows.Text.ISnapable
	{
		/// <summary>
		/// MaxDefault and MinDefault return this pair, and they become the range when the
		/// validation mode is None.
		/// </summary>
		public const int MaxDefaultValue = 99;

		public const int MinDefaultValue = 0;

		private System.EventHandler _valueChanged;

		private System.EventHandler _stateChanged;

		/// <summary>
		/// UnsetValue marks a part with no input and InvalidValue one whose input fell outside the
		/// range; IsValidValue accepts both so they can be stored as they are.
		/// </summary>
		public static readonly int UnsetValue = -1;

		public static readonly int InvalidValue = -2;

		protected int currentValue = UnsetValue;

		private DateTimeEditor _owner;

		/// <summary>
		/// Stays int.MaxValue until ReloadState applies the mode-specific bound.
		/// </summary>
		private int _maxValue = int.MaxValue;

		private IDigitSegment _scroll;

		private int _minValue;

		private bool _isHidden;

		public DateTimeEntity(DateTimeEditor owner)
		{
			if (owner == null)
			{
				throw new System.ArgumentNullException("owner");
			}

			_owner = owner;

			if (!owner.TryAddField(this))
			{
				throw new System.InvalidOperationException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("DateTimeEntity.DateTimeEntity"));
			}

			// Turns carrying on in both directions, so the shared field takes overflow from
			// neighbouring parts and passes its own on.
			Field.AcceptsCarry = true;
			Field.PropagatesCarry = true;

			Field.ChangeNotified += new System.EventHandler(OnFieldStateChanged);
		}

		public abstract int TypeId
		{
			get;
		}

		internal abstract DateTimeEntity LinkedEntity
		{
			get;
		}

		internal abstract DateModelField Field
		{
			get;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// IsActive is checked so that disposing a part that has already been replaced for
				// its TypeId does not unregister the replacement.
				if (this._owner != null && IsActive)
				{
					_owner.RemoveField(this);
				}

				if (Field != null)
				{
					Field.AcceptsCarry = false;
					Field.PropagatesCarry = false;

					// A freshly created delegate still unsubscribes, because delegates compare
					// equal on target and method.
					Field.ChangeNotified -= new System.EventHandler(OnFieldStateChanged);
				}
			}
		}

		public event System.EventHandler ValueChanged
		{
			// Lock-free subscription: it retries the Combine until CompareExchange finds
			// _valueChanged unchanged since it was read, so concurrent adds are not lost.
			// StateChanged below works the same way.
			add
			{
				System.EventHandler h1 = _valueChanged;
				System.EventHandler h2;
				do
				{
					h2 = h1;
					System.EventHandler h3 = (System.EventHandler)System.Delegate.Combine(h2, value);
					h1 = System.Threading.Interlocked.CompareExchange(ref _valueChanged, h3, h2);
				}
				while (h1 != h2);
			}

			remove
			{
				System.EventHandler h1 = _valueChanged;
				System.EventHandler h2;
				do
				{
					h2 = h1;
					System.EventHandler h3 = (System.EventHandler)System.Delegate.Remove(h2, value);
					h1 = System.Threading.Interlocked.CompareExchange(ref _valueChanged, h3, h2);
				}
				while (h1 != h2);
			}
		}

		protected virtual void OnValueChanged(System.EventArgs e)
		{
			if (_valueChanged != null)
			{
				_valueChanged(this, System.EventArgs.Empty);
			}
		}

		public event System.EventHandler StateChanged
		{
			add
			{
				System.EventHandler h1 = _stateChanged;
				System.EventHandler h2;
				do
				{
					h2 = h1;
					System.EventHandler h3 = (System.EventHandler)System.Delegate.Combine(h2, value);
					h1 = System.Threading.Interlocked.CompareExchange(ref _stateChanged, h3, h2);
				}
				while (h1 != h2);
			}

			remove
			{
				System.EventHandler h1 = _stateChanged;
				System.EventHandler h2;
				do
				{
					h2 = h1;
					System.EventHandler h3 = (System.EventHandler)System.Delegate.Remove(h2, value);
					h1 = System.Threading.Interlocked.CompareExchange(ref _stateChanged, h3, h2);
				}
				while (h1 != h2);
			}
		}

		protected virtual void OnStateChanged(System.EventArgs e)
		{
			if (_stateChanged != null)
			{
				_stateChanged(this, System.EventArgs.Empty);
			}
		}

		internal DateTimeEditor Owner
		{
			get
			{
				return this._owner;
			}
		}

		public IDigitSegment Scroll
		{
			get
			{
				return _scroll;
			}

			set
			{
				// Detaches the old segment's commit callback before switching, so an abandoned
				// segment can no longer write into this part.
				if (value != _scroll)
				{
					if (_scroll != null)
					{
						_scroll.ValueCommitted = null;
					}

					_scroll = value;

					if (_scroll != null)
					{
						// The range is pushed first so that the value shown next lies within the
						// segment's bounds.
						_scroll.SetRange(MinValue, MaxValue);

						// With no valid value of its own, the part takes one from the field
						// (SetValue(FieldValue)); otherwise it only displays its current value.
						if (Value == InvalidValue)
						{
							SetValue(FieldValue);
						}
						else
						{
							_scroll.ShowValue(Value);
						}

						// Attached last, so commits from the segment go through SetValueAndNotify
						// with notify set to true.
						_scroll.ValueCommitted = new System.Action<int>(SetValue);
					}
				}
			}
		}

		public int Value
		{
			get
			{
				// A hidden part has no visible input, so when its own value is Unset or Invalid it
				// reports the value derived from the field. A visible part returns its stored
				// value, sentinels included.
				if (IsHidden)
				{
					if (this.currentValue != UnsetValue && this.currentValue != InvalidValue)
					{
						return this.currentValue;
					}
					else
					{
						return FieldValue;
					}
				}

				return this.currentValue;
			}

			internal set
			{
				// Values outside MinValue..MaxValue are stored as InvalidValue instead of being
				// clamped, for example 15 with range 1..12.
				if (value != this.currentValue)
				{
					this.currentValue = IsValidValue(value) ? value : InvalidValue;
				}
			}
		}

		public virtual int FieldValue
		{
			get
			{
				// Converts Field.OwnerValue, whereas ReadFieldValue converts Field.Value.
				return ConvertFromField(Field.OwnerValue);
			}
		}

		public int MaxValue
		{
			get
			{
				return this._maxValue;
			}

			protected set
			{
				// Throws when the new maximum is below MinValue. A stored real value above the new
				// maximum is pulled down to it and written back to the field, while sentinels are
				// left untouched.
				if (this._maxValue != value)
				{
					if (value < MinValue)
					{
						throw new System.ArgumentOutOfRangeException("MaxValue", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", new object[] { "MaxValue", value.ToString(), MinValue }));
					}

					this._maxValue = value;

					if (this.currentValue != UnsetValue && this.currentValue != InvalidValue && this.currentValue > value)
					{
						this.currentValue = value;
						Field.AssignValue(ReadValueForField(), false);
					}
				}
			}
		}

		public int MinValue
		{
			get
			{
				return this._minValue;
			}

			protected set
			{
				// Mirror of MaxValue: throws when the new minimum is above MaxValue, and raises a
				// stored real value that falls below it.
				if (this._minValue != value)
				{
					if (value > MaxValue)
					{
						throw new System.ArgumentOutOfRangeException("MinValue", GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidHighBoundArgument", new object[] { "MinValue", value.ToString(), MaxValue }));
					}

					this._minValue = value;

					if (this.currentValue != UnsetValue && this.currentValue != InvalidValue && this.currentValue < value)
					{
						this.currentValue = value;
						Field.AssignValue(ReadValueForField(), false);
					}
				}
			}
		}

		public virtual int MaxDefault
		{
			get
			{
				return MaxDefaultValue;
			}
		}

		public virtual int MinDefault
		{
			get
			{
				return MinDefaultValue;
			}
		}

		public virtual bool IsHidden
		{
			get
			{
				return _isHidden;
			}

			internal set
			{
				_isHidden = value;
			}
		}

		public bool IsActive
		{
			get
			{
				// True only while the owner returns this very instance for TypeId, which is not
				// the case once another part has taken the slot.
				return this.Owner != null && this.Owner.GetField(this.TypeId) == this;
			}
		}

		public ValidateMode ValidationMode
		{
			get
			{
				return this.Owner.DisplayMode;
			}
		}

		public virtual int GetMaxValueFor(ValidateMode mode)
		{
			// Strict uses the field's current bounds, Range its absolute bounds, and None the
			// fixed defaults 0..99. Any other enum value throws.
			switch (mode)
			{
				case ValidateMode.Strict:
					{
						return Field.MaxValue;
					}

				case ValidateMode.Range:
					{
						return Field.AbsoluteMaximum;
					}

				case ValidateMode.None:
					{
						return MaxDefault;
					}

				default:
					{
						throw new System.ComponentModel.InvalidEnumArgumentException("validateMode", (int)mode, typeof(ValidateMode));
					}
			}
		}

		public virtual int GetMinValueFor(ValidateMode mode)
		{
			switch (mode)
			{
				case ValidateMode.Strict:
					{
						return Field.MinValue;
					}

				case ValidateMode.Range:
					{
						return Field.AbsoluteMinimum;
					}

				case ValidateMode.None:
					{
						return MinDefault;
					}

				default:
					{
						throw new System.ComponentModel.InvalidEnumArgumentException("validateMode", (int)mode, typeof(ValidateMode));
					}
			}
		}

		protected virtual bool IsValidValue(int value)
		{
			return value == UnsetValue || value == InvalidValue || (value >= MinValue && value <= MaxValue);
		}

		public void SetValue(int value)
		{
			SetValueAndNotify(value, true);
		}

		public virtual void SetValueAndNotify(int value, bool notify)
		{
			// Every change is bracketed by PrepareUpdate and CommitUpdate on the owner. The field
			// is written only when the value actually differs, but CommitUpdate still runs in
			// every case.
			this.Owner.PrepareUpdate();

			if (value != Value)
			{
				Value = IsValidValue(value) ? value : InvalidValue;
				Field.AssignValue(ReadValueForField(), false);
			}

			this.Owner.CommitUpdate(notify);
		}

		internal abstract int ConvertFromField(int fieldValue);

		internal abstract int ConvertToField(int value);

		internal void ReloadState()
		{
			// Reads the value before setting the bounds, so the new bounds clamp the freshly read
			// value. MaxValue is set before MinValue, so the new maximum must not lie below the
			// old minimum or the setter throws.
			this.currentValue = ReadFieldValue();
			MaxValue = GetMaxValueFor(this.ValidationMode);
			MinValue = GetMinValueFor(this.ValidationMode);
		}

		protected int ReadFieldValue()
		{
			return ConvertFromField(Field.Value);
		}

		protected int ReadValueForField()
		{
			return ConvertToField(Value);
		}

		protected virtual void OnFieldStateChanged(object sender, System.EventArgs e)
		{
		}

		protected virtual void OnFieldValueChanged(object sender, System.EventArgs e)
		{
		}

		internal virtual void BeginUpdate()
		{
		}

		internal virtual void RefreshEntity()
		{
			// After reloading, a segment that is present is resynchronised. If the part ended up
			// Invalid but the segment still holds a valid number, that number is adopted without
			// notification.
			ReloadState();

			if (Scroll != null)
			{
				Scroll.SetRange(MinValue, MaxValue);

				if (Value != InvalidValue)
				{
					Scroll.ShowValue(Value);
					return;
				}

				if (Scroll.Value != InvalidValue)
				{
					SetValueAndNotify(Scroll.Value, false);
				}
			}
		}

		protected virtual void AdvanceBounded(int step, bool wrap)
		{
			// When the whole editor is empty, the step becomes the owner's empty increment or
			// decrement and this part is not changed. A step of 0 counts as an increment here.
			if (this.Owner.IsFullyEmpty)
			{
				if (step >= 0)
				{
					this.Owner.IncrementEmpty(true);
				}
				else
				{
					this.Owner.DecrementEmpty(true);
				}

				return;
			}

			// With no usable value, the first step lands on the minimum (step up) or the maximum
			// (step down) and uses up one unit. For example, step 3 from Unset gives MinValue and
			// then advances 2 more.
			if (Value == UnsetValue || Value == InvalidValue)
			{
				if (step > 0)
				{
					SetToMinimum(true);
					step--;
				}
				else
				{
					SetToMaximum(true);
					step++;
				}
			}

			if (step != 0)
			{
				AdvanceWrapping(step, wrap);
			}
		}

		internal virtual bool AdvanceWrapping(int step, bool wrap)
		{
			// Wraps within MinValue..MaxValue in long arithmetic; checked makes an overflow throw
			// OverflowException instead of wrapping silently.
			int carry = 0;
			long newValue = Value;
			int maxValue = MaxValue;
			int minValue = MinValue;

			if (step < 0)
			{
				// Example with range 1..12: from 2 with step -3, (2-12-3) is -13; division
				// truncates to carry -1 and the remainder -1 plus 12 gives 11. From 1 with step
				// -1, the remainder is 0, which gives 12.
				carry = checked((int)((newValue - maxValue + step) / (maxValue - minValue + 1)));
				newValue = checked(((newValue - maxValue + step) % (maxValue - minValue + 1)) + maxValue);
			}
			else
			{
				// Example with range 1..12: from 11 with step 3, (11-1+3) is 13, so carry is 1 and
				// 13 % 12 + 1 gives 2.
				carry = checked((int)((newValue - minValue + step) / (maxValue - minValue + 1)));
				newValue = checked(((newValue - minValue + step) % (maxValue - minValue + 1)) + minValue);
			}

			// Carry goes only to a linked part that has a real value and is visible. If that part
			// refuses (returns false), this part keeps its old value and passes the refusal back.
			if (carry != 0 && LinkedEntity != null && LinkedEntity.Value != UnsetValue && LinkedEntity.Value != InvalidValue && !LinkedEntity.IsHidden)
			{
				bool adjeActive = LinkedEntity.AdvanceWrapping(carry, wrap);
				if (!adjeActive)
				{
					return adjeActive;
				}
			}

			SetValue((int)newValue);
			return true;
		}

		protected virtual void AdvanceBoundedStrict(int step, bool wrap)
		{
			if (this.Owner.IsFullyEmpty)
			{
				if (step > 0)
				{
					this.Owner.IncrementEmpty(true);
				}
				else
				{
					this.Owner.DecrementEmpty(true);
				}

				return;
			}

			if (Value == UnsetValue || Value == InvalidValue)
			{
				if (step > 0)
				{
					SetToMinimum(true);
					step--;
				}
				else
				{
					SetToMaximum(true);
					step++;
				}
			}

			if (step != 0)
			{
				// In Strict mode the remaining steps go to AdvanceField, which lets the model
				// field move the date as a whole.
				AdvanceField(step, wrap);
			}
		}

		internal virtual bool AdvanceField(int step, bool wrap)
		{
			// A field with no usable value cannot Add, so the part falls back to its own wrapping
			// arithmetic.
			if (Field.Value == DateModelField.UnsetValue || Field.Value == DateModelField.InvalidValue)
			{
				AdvanceWrapping(step, wrap);
			}
			else
			{
				Field.Add(step, wrap);
			}

			return true;
		}

		public virtual void Move(int step, bool wrap)
		{
			// A zero step returns before PrepareUpdate, so it never opens or commits an owner
			// update.
			if (step == 0)
			{
				return;
			}

			this.Owner.PrepareUpdate();

			if (this.ValidationMode == ValidateMode.Strict)
			{
				AdvanceBoundedStrict(step, wrap);
			}
			else
			{
				AdvanceBounded(step, wrap);
			}

			this.Owner.CommitUpdate();
		}

		public virtual void SetToMaximum(bool notify)
		{
			// Goes through the segment when one is present and stores whatever value the segment
			// ends up holding after SelectValue.
			if (Scroll != null)
			{
				Scroll.SelectValue(MaxValue);
				SetValueAndNotify(Scroll.Value, notify);
			}
			else
			{
				SetValueAndNotify(MaxValue, notify);
			}
		}

		public virtual void SetToMinimum(bool notify)
		{
			if (Scroll != null)
			{
				Scroll.SelectValue(MinValue);
				SetValueAndNotify(Scroll.Value, notify);
			}
			else
			{
				SetValueAndNotify(MinValue, notify);
			}
		}

		/// <summary>
		/// Unlike SetToMaximum, this bypasses any segment and writes MaxValue directly.
		/// </summary>
		public virtual void SelectMaximum(bool notify)
		{
			SetValueAndNotify(MaxValue, notify);
		}

		public virtual void SelectMinimum(bool notify)
		{
			SetValueAndNotify(MinValue, notify);
		}

		public virtual void SelectUnset(bool notify)
		{
			SetValueAndNotify(UnsetValue, notify);
		}

		public virtual object SaveState()
		{
			return new Snapshot(this);
		}

		public virtual void RestoreState(object state)
		{
			// Restores the raw value and bounds without checking the range, writing to the field
			// or notifying; state that is not a Snapshot is ignored.
			Snapshot item = state as Snapshot;
			if (item != null)
			{
				this.currentValue = item.CurrentValue;
				this._maxValue = item._maxValue;
				this._minValue = item._minValue;
			}
		}

		/// <summary>
		/// Captures only the stored value and the two bounds, not the hidden flag or the segment.
		/// </summary>
		protected class Snapshot
		{
			public int CurrentValue;

			public int _maxValue;

			public int _minValue;

			public Snapshot(DateTimeEntity entity)
			{
				this.CurrentValue = entity.currentValue;
				_maxValue = entity._maxValue;
				_minValue = entity._minValue;
			}
		}
	}
}
