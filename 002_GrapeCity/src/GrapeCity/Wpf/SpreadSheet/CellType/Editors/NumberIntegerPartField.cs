/*
 * Edits the integer part of a segmented numeric editor as a WPF field, keeping it in step with an
 * IntegerPartSegment and the SignedNumericEditor that owns it. Digit limits and group sizes live
 * in store objects until an editor is attached; from then on they are forwarded to the segment,
 * and LoadLocalSettings replays the stored values. A new Value is coerced, merged with the
 * editor's fraction part and pushed into the segments through SegmentsActionExecutor.
 * SyncValueWithSegment copies the segment's value back under a coercion flag so the two paths do
 * not feed each other. Spin commands are clamped in SpinByField, and DisplayText joins fullText
 * with Text so the caret, IME and selection overrides can account for a longer pending prefix.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Windows.Text;
using Microsoft.CSharp.RuntimeBinder;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// Holds the integer digits of a number, with digit limits, grouping and spinning, and keeps its
/// Value dependency property and the segment text in agreement.
/// </summary>
[DesignTimeVisible(false)]
public class NumberIntegerPartField : NumberField, ISpinable, ISpinTarget, INotifyPropertyChanged
{
	/// <summary>
	/// Each of the three store fields is a key for GetStoredValue/SetStoredValue and is created on
	/// the first set. A null key means the setting was never assigned, so the getters fall back to
	/// defaults.
	/// </summary>
	private object minDigitsStore;

	private object maxDigitsStore;

	private object groupSizesStore;

	private decimal storedDecimal;

	/// <summary>
	/// Written through the DisplayText setter. When it is longer than Text, its leading characters
	/// are shown in front of Text.
	/// </summary>
	private string fullText;

	private PropertyChangedEventHandler propertyChanged;

	public static readonly DependencyProperty SpinIncrementProperty;

	public static readonly DependencyProperty GroupSeparatorProperty;

	public static readonly DependencyProperty ValueProperty;

	/// <summary>
	/// Set to false while groupSizeItems and GroupSizeValues are being rebuilt under syncRoot, and
	/// back to true once they agree.
	/// </summary>
	private bool groupSizesReady;

	internal ObservableCollection<IntegerItem> groupSizeItems;

	private bool isCoercing;

	/// <summary>
	/// Stays true until SetDigitRange changes MaxDigits to a different value. ResetMaxDigits sets
	/// it back to true.
	/// </summary>
	private bool isMaxDigitsDefault = true;

	/// <summary>
	/// Guards the rebuilding of groupSizeItems and GroupSizeValues, so the lazy build in the getter
	/// and the writes back from the setter and the collection handler do not interleave.
	/// </summary>
	private object syncRoot = new object();

	public char GroupSeparator
	{
		get
		{
			return (char)GetValue(NumberIntegerPartField.GroupSeparatorProperty);
		}
		set
		{
			SetValue(NumberIntegerPartField.GroupSeparatorProperty, value);
		}
	}

	public ObservableCollection<IntegerItem> GroupSizes
	{
		get
		{
			// Double-checked creation: only the null test inside the lock decides whether a new
			// collection is built.
			if (!this.groupSizesReady || this.groupSizeItems == null)
			{
				lock (this.syncRoot)
				{
					if (this.groupSizeItems == null)
					{
						this.groupSizesReady = false;
						ObservableCollection<IntegerItem> observableCollection = new ObservableCollection<IntegerItem>();
						// Seeds the collection from the segment or the stored sizes. In design
						// mode with nothing stored, it falls back to the current culture's
						// NumberGroupSizes so the designer shows grouping.
						if (this.GroupSizeValues != null)
						{
							for (int i = 0; i < this.GroupSizeValues.Length; i++)
							{
								int item = this.GroupSizeValues[i];
								observableCollection.Add((IntegerItem)item);
							}
						}
						else if (DesignerProperties.GetIsInDesignMode(this))
						{
							int[] numberGroupSizes = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSizes;
							for (int j = 0; j < numberGroupSizes.Length; j++)
							{
								observableCollection.Add(new IntegerItem(numberGroupSizes[j]));
							}
						}
						// Subscribes before the collection is published, so any later Add or
						// Remove writes back to GroupSizeValues.
						observableCollection.CollectionChanged += this.OnGroupSizesCollectionChanged;
						this.groupSizeItems = observableCollection;
						this.groupSizesReady = true;
					}
				}
			}
			return this.groupSizeItems;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// Zero entries are dropped unless they are last. For example, [3,0,2,0] becomes
			// [3,2,0]: the middle 0 is skipped and the final 0 is kept.
			if (value != this.groupSizeItems)
			{
				lock (this.syncRoot)
				{
					this.groupSizesReady = false;
					int count = value.Count;
					List<int> list = new List<int>(count);
					for (int i = 0; i < count; i++)
					{
						int num = (int)value[i];
						if (num != 0 || i == count - 1)
						{
							list.Add(num);
						}
					}
					this.GroupSizeValues = list.ToArray();
					// Unhooks the previous collection so edits to it no longer reach this field
					// before the new collection is attached.
					if (this.groupSizeItems != null)
					{
						this.groupSizeItems.CollectionChanged -= this.OnGroupSizesCollectionChanged;
						this.groupSizeItems = null;
					}
					this.groupSizeItems = value;
					this.groupSizeItems.CollectionChanged += this.OnGroupSizesCollectionChanged;
					this.groupSizesReady = true;
				}
				// Change notification goes out after the lock is released, followed by a text
				// commit so the editor re-renders with the new grouping.
				if (this.propertyChanged != null)
				{
					this.propertyChanged(this, new PropertyChangedEventArgs("GroupSizes"));
				}
				if (base._nc != null)
				{
					base._nc.HandleTextCommit("GroupSizes");
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds GroupSizeValues from the live collection with the same rule the setter uses: zeros
	/// are dropped except in the last position.
	/// </summary>
	private void OnGroupSizesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		lock (this.syncRoot)
		{
			this.groupSizesReady = false;
			int count = this.groupSizeItems.Count;
			List<int> list = new List<int>(count);
			for (int i = 0; i < count; i++)
			{
				int num = (int)this.groupSizeItems[i];
				if (num != 0 || i == count - 1)
				{
					list.Add((int)this.groupSizeItems[i]);
				}
			}
			this.GroupSizeValues = list.ToArray();
			this.groupSizesReady = true;
		}
		if (base._nc != null)
		{
			base._nc.HandleTextCommit("GroupSizes");
		}
	}

	event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
	{
		add
		{
			this.propertyChanged += value;
		}
		remove
		{
			this.propertyChanged -= value;
		}
	}

	/// <summary>
	/// With no editor, returns the stored array, or null if nothing was ever stored. With an
	/// editor, reads straight from the segment.
	/// </summary>
	internal int[] GroupSizeValues
	{
		get
		{
			if (base.Editor == null)
			{
				if (this.groupSizesStore != null)
				{
					return (int[])GetStoredValue(this.groupSizesStore);
				}
				return null;
			}
			return this.NumberSegmentView.GroupSizes;
		}
		// Null throws. With an editor, the sizes are applied inside an executor action that also
		// resets the selection, and the segment's resulting array is what gets stored, which may
		// differ from the requested one.
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (this.groupSizesStore == null)
			{
				this.groupSizesStore = new object();
			}
			if (base.Editor != null)
			{
				if (base.SegmentsActionExecutor != null)
				{
					base.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
					{
						this.NumberSegmentView.GroupSizes = value;
						((FieldEditHost)(object)target).MoveToDefaultSelection();
					}, false, true, false);
				}
				else
				{
					this.NumberSegmentView.GroupSizes = value;
				}
				SetStoredValue(this.groupSizesStore, this.NumberSegmentView.GroupSizes);
			}
			else
			{
				SetStoredValue(this.groupSizesStore, value);
			}
		}
	}

	[TypeConverter(typeof(DecimalConverter))]
	internal decimal? Value
	{
		get
		{
			return (decimal?)GetValue(NumberIntegerPartField.ValueProperty);
		}
		set
		{
			SetValue(NumberIntegerPartField.ValueProperty, value);
		}
	}

	[DefaultValue(1)]
	public int MinDigits
	{
		// With no editor and nothing stored, this returns 0.
		get
		{
			if (base.Editor == null)
			{
				if (this.minDigitsStore != null)
				{
					return (int)GetStoredValue(this.minDigitsStore);
				}
				return 0;
			}
			return this.NumberSegmentView.MinDigits;
		}
		// With an editor attached, the value must lie in 0..MaxDigits, or an ArgumentException is
		// thrown. The segment's resulting MinDigits is stored and a text commit follows. With no
		// editor, the value is only stored and is not validated.
		set
		{
			if (this.minDigitsStore == null)
			{
				this.minDigitsStore = new object();
			}
			if (base.Editor != null)
			{
				if (value < 0 || value > MaxDigits)
				{
					throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "MinDigits", value, 0, MaxDigits), "MinDigits");
				}
				this.SetDigitRange(value, MaxDigits);
				SetStoredValue(this.minDigitsStore, this.NumberSegmentView.MinDigits);
				base._nc.HandleTextCommit("MinDigits");
			}
			else
			{
				SetStoredValue(this.minDigitsStore, value);
			}
		}
	}

	/// <summary>
	/// The designer serialization convention: MinDigits is persisted only when it differs from 1.
	/// </summary>
	private bool ShouldSerializeMinDigits()
	{
		return MinDigits != 1;
	}

	[DefaultValue(28)]
	public int MaxDigits
	{
		// With no editor and nothing stored, this returns 28.
		get
		{
			if (base.Editor == null)
			{
				if (this.maxDigitsStore != null)
				{
					return (int)GetStoredValue(this.maxDigitsStore);
				}
				return 28;
			}
			return this.NumberSegmentView.MaxDigits;
		}
		// With an editor attached, the value must lie within 0..SignedNumericEditor.MaxTotalDigits
		// and must not be below MinDigits. Either violation throws an ArgumentException. Without
		// an editor, the value is only stored.
		set
		{
			if (this.maxDigitsStore == null)
			{
				this.maxDigitsStore = new object();
			}
			if (base.Editor != null)
			{
				if (value < 0 || value > SignedNumericEditor.MaxTotalDigits)
				{
					throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "MaxDigits", value.ToString(), this.MinDigits, 28), "MaxDigits");
				}
				if (value < this.MinDigits)
				{
					throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "MaxDigits", value, this.MinDigits), "MaxDigits");
				}
				this.SetDigitRange(MinDigits, value);
				SetStoredValue(this.maxDigitsStore, this.NumberSegmentView.MaxDigits);
				base._nc.HandleTextCommit("MaxDigits");
			}
			else
			{
				SetStoredValue(this.maxDigitsStore, value);
			}
		}
	}

	private bool ShouldSerializeMaxDigits()
	{
		return MaxDigits != 28;
	}

	/// <summary>
	/// Null when no editor is attached, because Segment then returns null, or when the segment is
	/// not an IntegerPartSegment.
	/// </summary>
	internal IntegerPartSegment NumberSegmentView
	{
		get
		{
			return base.Segment as IntegerPartSegment;
		}
	}

	internal bool IsMaxDigitsDefault
	{
		get
		{
			return this.isMaxDigitsDefault;
		}
	}

	internal bool IsCoercing
	{
		get
		{
			return this.isCoercing;
		}
		set
		{
			this.isCoercing = value;
		}
	}

	/// <summary>
	/// Bindings count as local values, so this is true when either Text or Value is bound or set
	/// locally.
	/// </summary>
	internal override bool HasBoundValue
	{
		get
		{
			if (!base.IsLocalValueSet(NumberField.TextProperty))
			{
				return base.IsLocalValueSet(NumberIntegerPartField.ValueProperty);
			}
			return true;
		}
	}

	/// <summary>
	/// The flag is taken before the change, comparing against the current MaxDigits. The MinDigits
	/// setter passes MaxDigits unchanged, so the flag stays false. A call of (1, 10) while
	/// MaxDigits is 28 marks the maximum as no longer default.
	/// </summary>
	internal void SetDigitRange(int minDigits, int maxDigits)
	{
		bool flag = maxDigits != MaxDigits;
		if (base.SegmentsActionExecutor != null)
		{
			base.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
			{
				this.NumberSegmentView.SetDigitLimits(minDigits, maxDigits);
				((FieldEditHost)(object)target).MoveToDefaultSelection();
			}, false, true, false);
		}
		else
		{
			this.NumberSegmentView.SetDigitLimits(minDigits, maxDigits);
		}
		if (flag)
		{
			this.isMaxDigitsDefault = false;
		}
	}

	/// <summary>
	/// The MaxDigits setter goes through SetDigitRange, which may clear isMaxDigitsDefault, so the
	/// flag has to be set back to true after the assignment.
	/// </summary>
	internal void ResetMaxDigits()
	{
		this.MaxDigits = SignedNumericEditor.MaxTotalDigits;
		this.isMaxDigitsDefault = true;
	}

	internal void RestoreMaxDigits()
	{
		this.ResetMaxDigits();
	}

	/// <summary>
	/// When the field is detached, initializing or _gbx is set, Value is re-coerced with
	/// _isInternalCoerce set, so CoerceValueCore returns the segment's value. Otherwise the segment
	/// value is copied into Value only when it differs, and IsCoercing makes both coercion and
	/// HandleValueChanged skip pushing it back into the segments.
	/// </summary>
	internal void SyncValueWithSegment()
	{
		if (!base.IsAttached || base.IsInitializing || base._gbx)
		{
			base._isInternalCoerce = true;
			CoerceValue(NumberIntegerPartField.ValueProperty);
			base._isInternalCoerce = false;
		}
		else if (base._nc != null)
		{
			decimal? value = this.Value;
			decimal? value2 = this.NumberSegmentView.Value;
			if (!(value.GetValueOrDefault() == value2.GetValueOrDefault() && value.HasValue == value2.HasValue))
			{
				this.IsCoercing = true;
				this.Value = this.NumberSegmentView.Value;
				this.IsCoercing = false;
			}
		}
	}

	/// <summary>
	/// The segment signals a rejected separator with ArgumentException. That exception is replaced
	/// by one whose message names the character and the GroupSeparator property.
	/// </summary>
	internal void SetGroupSeparatorInternal(char separator)
	{
		try
		{
			this.NumberSegmentView.GroupSeparator = separator;
			this._nc.NumberSegments.MoveToDefaultSelection();
		}
		catch (ArgumentException)
		{
			throw new ArgumentException(SR.GetString("FormatException.ConvertInvalidPrimitive", separator, "GroupSeparator"));
		}
	}

	/// <summary>
	/// Replays the stored settings onto a newly attached segment. A missing minimum becomes 1 and a
	/// missing maximum becomes 28.
	/// </summary>
	internal override void LoadLocalSettings()
	{
		base.LoadLocalSettings();
		object obj = null;
		if (this.minDigitsStore != null)
		{
			obj = GetStoredValue(this.minDigitsStore);
		}
		object obj2 = null;
		if (this.maxDigitsStore != null)
		{
			obj2 = GetStoredValue(this.maxDigitsStore);
		}
		else
		{
			obj2 = (object)28;
		}
		int num;
		int num2;
		if (obj != null && obj2 != null)
		{
			num = (int)obj2;
			num2 = (int)obj;
		}
		else if (obj != null)
		{
			num = 28;
			num2 = (int)obj;
		}
		else if (obj2 != null)
		{
			num = (int)obj2;
			num2 = 1;
		}
		else
		{
			num = 28;
			num2 = 1;
		}
		// Widens the range first so the MinDigits setter, which rejects values above MaxDigits,
		// accepts the stored minimum. For example, with current max 5 and stored min 8, max 12:
		// max goes to 28, then min to 8, then max to 12.
		if (this.MaxDigits < num2)
		{
			this.MaxDigits = 28;
		}
		this.MinDigits = num2;
		this.MaxDigits = num;
		object obj3 = null;
		if (this.groupSizesStore != null)
		{
			obj3 = GetStoredValue(this.groupSizesStore);
		}
		if (obj3 != null)
		{
			this.GroupSizeValues = (int[])obj3;
		}
	}

	/// <summary>
	/// Dropping the keys makes every getter fall back to its defaults until the settings are set
	/// again.
	/// </summary>
	internal override void ClearLocalSettings()
	{
		base.ClearLocalSettings();
		this.minDigitsStore = null;
		this.maxDigitsStore = null;
		this.groupSizesStore = null;
	}

	internal override bool IsSegmentComplete()
	{
		if (base.Editor == null)
		{
			return false;
		}
		bool flag = true;
		IntegerPartSegment obj = base.Segment as IntegerPartSegment;
		// The digit count is checked only when a value exists and the range is not fixed. The loop
		// counts group separators so they can be excluded from the length. For "1,234" with ',':
		// one separator and 5 characters give 4 digits, which is complete only if MaxDigits is 4.
		if (this.Value.HasValue && obj.MaxDigits > obj.MinDigits)
		{
			int num = 0;
			int num2 = 0;
			while (num2 < base.Segment.Text.Length)
			{
				num2 = base.Segment.Text.IndexOf(obj.GroupSeparator, num2);
				if (num2 == -1)
				{
					break;
				}
				num2++;
				num++;
			}
			flag = obj.MaxDigits == base.Segment.Text.Length - num;
		}
		else if (!this.Value.HasValue)
		{
			flag = false;
		}
		if (base.Segment == null)
		{
			return true;
		}
		// The digit check is combined with the segment's own Full status, and a null Value counts
		// as incomplete.
		return (base.Segment.Status == SegmentStatus.Full) & flag;
	}

	internal override void OnAttached()
	{
		// Recorded before base.OnAttached runs. Only a Value that came from somewhere other than
		// the default is pushed into the new editor.
		bool isValueSet = DependencyPropertyHelper.GetValueSource(this, NumberIntegerPartField.ValueProperty).BaseValueSource != BaseValueSource.Default;
		base.OnAttached();
		if (isValueSet)
		{
			SignedNumericEditor obj = base.Editor.Segments as SignedNumericEditor;
			decimal? value = this.Value;
			bool hasPeriodExceedMaxDigits = true;
			if (value.HasValue)
			{
				// A fractional Value is replaced by 0, and the existing fraction part is added
				// back. For example, Value 12 with fraction 0.5 gives SetNumericValue(12.5).
				value = ((!(value.Value - decimal.Truncate(value.Value) == 0m)) ? new decimal?(0m) : value);
				SignedNumericEditor obj2 = obj;
				decimal value2 = value.Value;
				decimal? value3 = obj.FractionPart.Value;
				decimal value4;
				if (!value3.HasValue)
				{
					value4 = 0m;
				}
				else
				{
					value3 = obj.FractionPart.Value;
					value4 = value3.Value;
				}
				hasPeriodExceedMaxDigits = obj2.SetNumericValue(value2 + value4, false);
				// When SetNumericValue returns true, the sign follows _nc.Value (zero counts as
				// positive). Otherwise the sign is cleared.
				if (hasPeriodExceedMaxDigits)
				{
					value3 = this._nc.Value;
					if (value3.HasValue)
					{
						value3 = this._nc.Value;
						if (value3 >= 0m)
						{
							obj.SetSign(SignState.Positive);
						}
						else
						{
							obj.SetSign(SignState.Negative);
						}
					}
				}
				else
				{
					obj.SetSign(SignState.None);
				}
			}
			else
			{
				SignedNumericEditor obj3 = obj;
				decimal? value5 = default(decimal?);
				hasPeriodExceedMaxDigits = obj3.SetNumericValue(value5, false);
			}
		}
		// Group separator resolution runs inside the executor so a rejected culture separator can
		// be handled by ApplyGroupSeparator.
		if (base.SegmentsActionExecutor != null)
		{
			base.SegmentsActionExecutor.Execute(this.ApplyGroupSeparator, false, true, false);
		}
		// Text is brought in line with the segment text produced by the steps above.
		if (Text != this.NumberSegmentView.Text)
		{
			TextInternal = this.NumberSegmentView.Text;
		}
	}

	/// <summary>
	/// Restores segment defaults: digits 1..28, the current culture's CurrencyGroupSizes, and a
	/// caret collapsed at the segment's default selection.
	/// </summary>
	internal override void ResetSegmentDefaults()
	{
		base.ResetSegmentDefaults();
		if (this.NumberSegmentView != null)
		{
			this.NumberSegmentView.MinDigits = 1;
			this.NumberSegmentView.MaxDigits = 28;
			this.NumberSegmentView.GroupSizes = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyGroupSizes;
			this.NumberSegmentView.SetSelection(this.NumberSegmentView.DefaultSelection, this.NumberSegmentView.DefaultSelection);
		}
	}

	internal override void ClearFieldValue()
	{
		Field.ResetLocalValue(this, NumberIntegerPartField.ValueProperty);
	}

	/// <summary>
	/// While the fields are active and a pending prefix is shown, the length includes that prefix
	/// by using DisplayText rather than Text.
	/// </summary>
	internal override int GetTextLength()
	{
		if (base._nc != null && base._nc.FieldsActive && this.HasActiveText)
		{
			return this.DisplayText.Length;
		}
		return Text.Length;
	}

	public int SpinIncrement
	{
		get
		{
			return (int)GetValue(NumberIntegerPartField.SpinIncrementProperty);
		}
		set
		{
			SetValue(NumberIntegerPartField.SpinIncrementProperty, value);
		}
	}

	public void DoSpinDown()
	{
		this.DoSpinDown(this.SpinIncrement);
	}

	/// <summary>
	/// Does nothing when no editor is attached, when increment is 0, or when there is no executor.
	/// The last flag passed to PerformSpinByField selects the direction, false meaning down.
	/// </summary>
	public void DoSpinDown(int increment)
	{
		if (base.Editor != null && increment != 0)
		{
			if (base.SegmentsActionExecutor != null)
			{
				base.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
				{
					base.Editor.PerformSpinByField(this, increment, false);
				}, false, true, true);
			}
		}
	}

	public void DoSpinUp()
	{
		this.DoSpinUp(this.SpinIncrement);
	}

	public void DoSpinUp(int increment)
	{
		if (base.Editor != null && increment != 0)
		{
			if (base.SegmentsActionExecutor != null)
			{
				base.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
				{
					base.Editor.PerformSpinByField(this, increment, true);
				}, false, true, true);
			}
		}
	}

	/// <summary>
	/// Runs the spin only when an editor is attached. The actual arithmetic is in SpinByField.
	/// </summary>
	void ISpinTarget.OnSpinned(int increment, bool wrap)
	{
		if (base.Editor != null)
		{
			this.SpinByField(increment, wrap);
		}
	}

	/// <summary>
	/// Spins the whole number by the integer part within the tighter of the allowed and numeric
	/// limits. An inverted range clears the value. At a bound, the value wraps to the other bound
	/// or stops, depending on wrap. A value outside the range snaps to the minimum when spinning up
	/// and to the maximum when spinning down. An overflow clamps to the bound in the spin
	/// direction. A null value becomes the minimum when spinning up and the maximum when spinning
	/// down.
	/// </summary>
	internal virtual void SpinByField(int increment, bool wrap)
	{
		if (increment == 0 || this.NumberSegmentView.MaxDigits <= 0)
		{
			return;
		}
		GcNumber gcNumber = base._nc.UiScope as GcNumber;
		decimal? value = base._nc.Value;
		decimal num = Math.Min(base._nc.MaxAllowedValue, NumberFieldsEditor.MaxNumericValue);
		decimal num2 = Math.Max(base._nc.MinAllowedValue, NumberFieldsEditor.MinNumericValue);
		decimal? value2;
		if (num < num2)
		{
			value2 = null;
		}
		else if (value.HasValue)
		{
			value2 = value;
			if (increment > 0)
			{
				if (value2 == num)
				{
					if (!wrap)
					{
						return;
					}
					value2 = num2;
				}
				else if (value2 > num || value2 < num2)
				{
					value2 = num2;
				}
				else
				{
					try
					{
						// For example, with range -10..10, 9.5 spun up by 2 becomes 11.5 and is
						// clamped to 10. 3.25 spun up by 1 becomes 4.25.
						value2 = this.AddToIntegerPart(value2.Value, increment);
						if (value2 > num)
						{
							value2 = num;
						}
						else if (value2 < num2)
						{
							value2 = num2;
						}
					}
					catch (OverflowException)
					{
						value2 = num;
					}
				}
			}
			else if (value2 == num2)
			{
				if (!wrap)
				{
					return;
				}
				value2 = num;
			}
			else if (value2 > num || value2 < num2)
			{
				value2 = num;
			}
			else
			{
				try
				{
					value2 = this.AddToIntegerPart(value2.Value, increment);
					if (value2 > num)
					{
						value2 = num;
					}
					else if (value2 < num2)
					{
						value2 = num2;
					}
				}
				catch (OverflowException)
				{
					value2 = num2;
				}
			}
		}
		else if (increment >= 0)
		{
			value2 = num2;
		}
		else
		{
			value2 = num;
		}
		// Records the caret's distance from the end of the segment so it can be restored at the
		// same distance after the text grows or shrinks. With "123", caret at the end, the new
		// text "1234" keeps the caret at the end.
		int num3 = base.Segment.Length - base.Segment.SelectionEnd;
		if (value2.HasValue)
		{
			// A value at a bound goes through SetValue on the whole editor. Otherwise only the
			// sign and the truncated absolute integer text are written, for example "4" for 4.25,
			// leaving the fraction segment as it is.
			if (value2 == num2 || value2 == num)
			{
				base._nc.NumberSegments.SetValue(value2, true);
			}
			else
			{
				if (value2.Value >= 0m)
				{
					base._nc.NumberSegments.SetSign(SignState.Positive);
				}
				else
				{
					base._nc.NumberSegments.SetSign(SignState.Negative);
				}
				value2 = Math.Abs(decimal.Truncate(value2.Value));
				string checkOp = value2.ToString();
				this.NumberSegmentView.SetText(ref checkOp);
			}
		}
		else
		{
			base._nc.NumberSegments.SetValue(value2, false);
		}
		// The caret is restored in segment 1 at the recorded distance from the end, and never at a
		// negative position.
		CharPosition charPosition = new CharPosition(1, Math.Max(0, base.Segment.Length - num3));
		base._nc.NumberSegments.SetRawSelection(charPosition, charPosition);
	}

	/// <summary>
	/// Adds to the truncated integer part and reattaches the fraction's magnitude with the sign of
	/// the new integer. For example, -2.5 + 3 gives 1 + 0.5 = 1.5, and -2.5 + 1 gives -(1 + 0.5) =
	/// -1.5.
	/// </summary>
	private decimal AddToIntegerPart(decimal value, int increment)
	{
		decimal num = decimal.Truncate(value);
		decimal d = value - num;
		num += (decimal)increment;
		if (num >= 0m)
		{
			return Math.Abs(num) + Math.Abs(d);
		}
		return decimal.Negate(Math.Abs(num) + Math.Abs(d));
	}

	internal override bool HasActiveText
	{
		get
		{
			// Pending prefix text counts only while _nc is set, the fields are active and the UI
			// scope is active, and DisplayText must also be non-empty.
			if (base._nc != null && base._nc.FieldsActive && base._nc.UiScope.IsActive)
			{
				string gr = this.DisplayText;
				if (string.IsNullOrEmpty(gr))
				{
					return false;
				}
				return true;
			}
			return false;
		}
	}

	internal decimal StoredDecimal
	{
		get
		{
			return this.storedDecimal;
		}
		set
		{
			this.storedDecimal = value;
		}
	}

	/// <summary>
	/// Removes group separators from DisplayText and parses the rest with the current culture, so
	/// "1,234" with ',' gives 1234. If parsing fails, it returns Value, or 0 when Value is null.
	/// </summary>
	internal decimal ParsedValue
	{
		get
		{
			string text = this.DisplayText ?? string.Empty;
			string s = text.Replace(GroupSeparator.ToString(), "");
			if (decimal.TryParse(s, out var result))
			{
				return result;
			}
			if (!Value.HasValue)
			{
				return 0m;
			}
			return Value.Value;
		}
	}

	internal string DisplayText
	{
		get
		{
			string text = this.fullText ?? string.Empty;
			string text2 = Text ?? string.Empty;
			// The missing leading characters come from fullText. For example, fullText "12345" and
			// Text "45" give "123" + "45".
			if (text.Length > text2.Length)
			{
				text2 = text.Substring(0, text.Length - text2.Length) + text2;
				if (base._nc == null || base._nc.Fields.Count < 4)
				{
					return text2;
				}
				if (!(base._nc.Fields[3] is NumberDecimalPartField numberDecimalPartField))
				{
					return text2;
				}
				// When the undecorated digits plus the decimal field's pending digits exceed
				// MaxTotalDigits, the excess leading digits are dropped, then leading zeros and
				// separators. For example, "1,023" with an excess of 1 drops '1', skips ',' and
				// '0', and returns "23".
				if (text2.Replace(GroupSeparator.ToString(), "").Length + numberDecimalPartField.PendingTextLength > SignedNumericEditor.MaxTotalDigits)
				{
					int num = text2.Replace(GroupSeparator.ToString(), "").Length + numberDecimalPartField.PendingTextLength - SignedNumericEditor.MaxTotalDigits;
					int i = -1;
					while (num >= 0 && i < text2.Length)
					{
						char ch = text2[++i];
						if (ch != GroupSeparator)
						{
							num--;
						}
					}
					while (i < text2.Length)
					{
						char c = text2[i];
						if (c != GroupSeparator && c != '0')
						{
							break;
						}
						i++;
					}
					return text2.Substring(i).TrimStart(GroupSeparator);
				}
			}
			return text2;
		}
		set
		{
			this.fullText = value;
		}
	}

	internal int DisplayDigitCount
	{
		get
		{
			return this.DisplayText.Replace(GroupSeparator.ToString(), string.Empty).Length;
		}
	}

	/// <summary>
	/// While a pending prefix is visible and DisplayText is longer than the segment's current
	/// length, the extra characters are those that DisplayText has beyond Text.
	/// </summary>
	internal override int ExtraTextLength
	{
		get
		{
			if (this.HasActiveText && this.DisplayText != null && this.DisplayText.Length > base.Segment.CurrentLength)
			{
				return this.DisplayText.Length - Text.Length;
			}
			return base.ExtraTextLength;
		}
	}

	/// <summary>
	/// Resolved from the editor's segments on each access. It is null until an editor is attached.
	/// </summary>
	internal override ISegment Segment
	{
		get
		{
			if (base.Editor != null)
			{
				return base.NumberSegments.IntegerPart;
			}
			return null;
		}
	}

	internal override bool IsInputable => true;

	private static object CoerceGroupSeparator(DependencyObject d, object value)
	{
		return value;
	}

	/// <summary>
	/// Rejects null, line breaks, and any character that SignedNumericEditor.HasNoCommonChars
	/// reports as shared with the digits and '+' or '-'.
	/// </summary>
	private static bool IsValidGroupSeparator(object value)
	{
		if (value == null || ExcludedCharacters.LineBreaks.Contains((char)value))
		{
			return false;
		}
		if (!SignedNumericEditor.HasNoCommonChars("0123456789+-", value.ToString()))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// GroupSeparator's default is read from the thread's culture once, when the type is first
	/// used. Value defaults to 0, binds two-way and updates its source on LostFocus. SpinIncrement
	/// is shared with FieldsEditorControl, inherits, and defaults to 1. Up and Down are bound to
	/// the spin commands.
	/// </summary>
	static NumberIntegerPartField()
	{
		NumberField.EnsureBaseInitialized();
		Type forType = typeof(NumberIntegerPartField);
		NumberIntegerPartField.SpinIncrementProperty = FieldsEditorControl.SpinIncrementProperty.AddOwner(forType, new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.Inherits, null, CoerceSpinIncrement));
		NumberIntegerPartField.GroupSeparatorProperty = DependencyProperty.Register("GroupSeparator", typeof(char), forType, new FrameworkPropertyMetadata(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator[0], FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, OnGroupSeparatorChanged, CoerceGroupSeparator), IsValidGroupSeparator);
		NumberIntegerPartField.ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), forType, new FrameworkPropertyMetadata(new decimal(0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnValueChanged, CoerceValueProperty, isAnimationProhibited: true, UpdateSourceTrigger.LostFocus));
		CommandHelper.RegisterClassHandler(forType, FieldsEditingCommands.SpinUp, OnSpinUpExecuted, OnCanSpinExecute, new KeyGesture(Key.Up, ModifierKeys.None));
		CommandHelper.RegisterClassHandler(forType, FieldsEditingCommands.SpinDown, OnSpinDownExecuted, OnCanSpinExecute, new KeyGesture(Key.Down, ModifierKeys.None));
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(forType, new FrameworkPropertyMetadata(forType));
	}

	/// <summary>
	/// Spins only when the editor is writable, enabled and allows spinning. A null command
	/// parameter uses Editor.Spin.Increment; any other parameter is read as an int.
	/// </summary>
	internal static void OnSpinUpExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		NumberIntegerPartField numberIntegerPartField = sender as NumberIntegerPartField;
		if (numberIntegerPartField != null && numberIntegerPartField.Editor != null && !numberIntegerPartField.Editor.ReadOnly && numberIntegerPartField.Editor.Enabled && numberIntegerPartField.Editor.Spin.AllowSpin)
		{
			numberIntegerPartField.DoSpinUp((e.Parameter == null) ? numberIntegerPartField.Editor.Spin.Increment : ((int?)e.Parameter).Value);
		}
	}

	internal static void OnSpinDownExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		NumberIntegerPartField numberIntegerPartField = sender as NumberIntegerPartField;
		if (numberIntegerPartField != null && numberIntegerPartField.Editor != null && !numberIntegerPartField.Editor.ReadOnly && numberIntegerPartField.Editor.Enabled && numberIntegerPartField.Editor.Spin.AllowSpin)
		{
			numberIntegerPartField.DoSpinDown((e.Parameter == null) ? numberIntegerPartField.Editor.Spin.Increment : ((int?)e.Parameter).Value);
		}
	}

	/// <summary>
	/// Handles only int or null parameters. With no parameter it asks _nc.CanSpinByField using
	/// SpinIncrement, and the direction is up only when the command is SpinUp.
	/// </summary>
	internal static void OnCanSpinExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		if (!e.Handled && sender is ISpinTarget && (e.Parameter == null || e.Parameter is int))
		{
			NumberIntegerPartField numberIntegerPartField = sender as NumberIntegerPartField;
			if (numberIntegerPartField != null && numberIntegerPartField.Editor != null && !numberIntegerPartField.Editor.ReadOnly && numberIntegerPartField.Editor.Enabled && numberIntegerPartField.Editor.Spin.AllowSpin)
			{
				e.CanExecute = numberIntegerPartField._nc.CanSpinByField(numberIntegerPartField, (e.Parameter == null) ? numberIntegerPartField.SpinIncrement : ((int?)e.Parameter).Value, FieldsEditingCommands.SpinUp == e.Command);
				e.Handled = true;
			}
		}
	}

	internal override CellEditorVisual CreatePeer()
	{
		return new FieldPeerAdapter(this);
	}

	/// <summary>
	/// During IME composition the base handles the text. Otherwise, when a pending prefix is
	/// active, aouc becomes DisplayText. The visual is refreshed explicitly when aouc ends up equal
	/// to its previous value.
	/// </summary>
	internal override void RefreshImeText()
	{
		string text = aouc;
		if (base.Editor != null && base.Editor.IsInIMEProcessing)
		{
			base.RefreshImeText();
			return;
		}
		else if (this.HasActiveText && base._nc.UiScope.IsActive)
		{
			aouc = this.DisplayText;
		}
		else
		{
			base.RefreshImeText();
		}
		if (aouc == text && base._visual != null)
		{
			base._visual.Refresh();
		}
	}

	internal override Rect GetCaretRect()
	{
		Rect result = base.GetCaretRect();
		if (!this.HasActiveText || base.Editor.IsInIMEProcessing || string.IsNullOrEmpty(this.fullText))
		{
			return result;
		}
		string gr = this.DisplayText;
		// The caret is shifted by the width of the hidden prefix plus the selection start. For
		// example, DisplayText "12345" with 2 visible characters and SelectionStart 1 measures
		// "1234".
		int num = gr.Length - base.Segment.CurrentLength;
		double x = result.X;
		if (num > 0)
		{
			x = TextMeasurer.MeasureText(gr.Substring(0, num + base.SelectionStart), this).Width;
		}
		return new Rect(new Point(x, 0.0), result.Size);
	}

	/// <summary>
	/// Builds the composition string: the hidden prefix from fullText (extended by the selection
	/// length), the segment text before the selection, the input only when this field is the
	/// current input field, and then the text after the selection.
	/// </summary>
	internal override string GetImeText(string input)
	{
		if (!this.HasActiveText || string.IsNullOrEmpty(this.fullText) || !base.Editor.IsInIMEProcessing)
		{
			return base.GetImeText(input);
		}
		StringBuilder stringBuilder = new StringBuilder();
		string pending = this.fullText;
		string text = input;
		int num = Math.Min(pending.Length, this.DisplayText.Length) - base.Segment.CurrentLength + base.SelectionLength;
		if (num > 0)
		{
			stringBuilder.Append(pending.Substring(0, num));
		}
		stringBuilder.Append(base.Segment.Text.Substring(0, base.SelectionStart));
		if (this == base.Editor.CurrentInputField)
		{
			stringBuilder.Append(text);
		}
		stringBuilder.Append(base.Segment.Text.Substring(base.SelectionStart + base.SelectionLength));
		return stringBuilder.ToString();
	}

	internal override int AdjustImeOffset(int offset)
	{
		if (this.HasActiveText && !string.IsNullOrEmpty(this.fullText))
		{
			// Shifts IME offsets by the hidden length. For example, fullText length 6, current
			// length 3 and selection length 1 leave 2 unselected visible characters, so offsets
			// move by 4.
			int num = base.Segment.CurrentLength - base.SelectionLength;
			int num2 = this.fullText.Length - num;
			if (num2 > 0)
			{
				return offset + num2;
			}
		}
		return base.AdjustImeOffset(offset);
	}

	internal override int SelectionStartOffset
	{
		get
		{
			if (this.HasActiveText)
			{
				CharPosition charPosition = ((base.Editor.Segments.SelectionStart < base.Editor.Segments.SelectionEnd) ? base.Editor.Segments.SelectionStart : base.Editor.Segments.SelectionEnd);
				CharPosition charPosition2 = ((base.Editor.Segments.SelectionStart > base.Editor.Segments.SelectionEnd) ? base.Editor.Segments.SelectionStart : base.Editor.Segments.SelectionEnd);
				// When the selection starts in an earlier segment and reaches into this one, the
				// offset is 0. Otherwise the selection start is moved right by the hidden prefix
				// length.
				if (charPosition.SegmentIndex < SegmentIndexAnchor && charPosition2.SegmentIndex >= SegmentIndexAnchor)
				{
					return 0;
				}
				string gr = this.DisplayText;
				if (!string.IsNullOrEmpty(gr))
				{
					return base.SelectionStart + gr.Length - base.Segment.Length;
				}
			}
			return base.SelectionStartOffset;
		}
	}

	internal override int SelectionLengthOffset
	{
		get
		{
			if (this.HasActiveText && base.Editor.SelectionLength > 0)
			{
				CharPosition charPosition = ((base.Editor.Segments.SelectionStart < base.Editor.Segments.SelectionEnd) ? base.Editor.Segments.SelectionStart : base.Editor.Segments.SelectionEnd);
				CharPosition charPosition2 = ((base.Editor.Segments.SelectionStart > base.Editor.Segments.SelectionEnd) ? base.Editor.Segments.SelectionStart : base.Editor.Segments.SelectionEnd);
				// When the selection runs from an earlier segment into this one, its length grows
				// by the hidden prefix length so that the prefix is covered.
				if (charPosition.SegmentIndex < SegmentIndexAnchor && charPosition2.SegmentIndex >= SegmentIndexAnchor)
				{
					return base.SelectionLength + this.DisplayText.Length - base.Segment.Length;
				}
			}
			return base.SelectionLengthOffset;
		}
	}

	/// <summary>
	/// Marks the hidden prefix as a single display run starting at 0. During IME composition the
	/// run also covers the selected characters.
	/// </summary>
	internal override void RebuildSegmentRanges()
	{
		base._selectionRanges.Clear();
		if (!this.HasActiveText || string.IsNullOrEmpty(this.fullText))
		{
			return;
		}
		int num = Math.Min(this.fullText.Length, this.DisplayText.Length) - base.Segment.CurrentLength;
		if (base.Editor.IsInIMEProcessing)
		{
			num += base.SelectionLength;
		}
		if (num > 0)
		{
			base._selectionRanges.Add(new DisplayTextRun(0, num));
		}
	}

	internal override void SyncDependencyProperties()
	{
		// Applies a separator kept while no executor existed. If it equals the current value,
		// SetValue would not fire the callback, so the callback is called directly.
		if (base.TakePendingValue(NumberIntegerPartField.GroupSeparatorProperty, out var storedSeparator))
		{
			if ((char)storedSeparator != this.GroupSeparator)
			{
				base.SetValue(NumberIntegerPartField.GroupSeparatorProperty, storedSeparator);
			}
			else
			{
				OnGroupSeparatorChanged(this, new DependencyPropertyChangedEventArgs(NumberIntegerPartField.GroupSeparatorProperty, this.GroupSeparator, storedSeparator));
			}
		}
		// Value syncing is skipped when there is no editor, when the GcNumber has wgcr set, or
		// when the field is unbound and the GcNumber has _useFieldValue set.
		if (base.Editor == null || ((object)base.Editor.UiScope as GcNumber).wgcr || (!this.HasBoundValue && ((object)base.Editor.UiScope as GcNumber)._useFieldValue))
		{
			return;
		}
		object storedValue;
		bool flag = base.TakePendingValue(NumberIntegerPartField.ValueProperty, out storedValue);
		// For a bound field, GcNumber is marked as having a field binding and the pending value is
		// applied. Value and Text are then pinned as local values if they are not already local.
		if (this.HasBoundValue)
		{
			((object)base.Editor.UiScope as GcNumber)._hasFieldBinding = true;
			if (flag)
			{
				decimal? value = this.Value;
				decimal? value2 = (decimal?)storedValue;
				if (!(value.GetValueOrDefault() == value2.GetValueOrDefault() && value.HasValue == value2.HasValue))
				{
					base.SetValue(NumberIntegerPartField.ValueProperty, storedValue);
				}
				else
				{
					OnValueChanged(this, new DependencyPropertyChangedEventArgs(NumberIntegerPartField.ValueProperty, null, storedValue));
				}
			}
			if (!base.IsLocalValueSet(NumberIntegerPartField.ValueProperty))
			{
				base.SetValue(NumberIntegerPartField.ValueProperty, this.Value);
			}
			if (!base.IsLocalValueSet(NumberField.TextProperty))
			{
				base.SetValue(NumberField.TextProperty, Text);
			}
		}
		else if (flag)
		{
			decimal? value = (decimal?)storedValue;
			decimal? value2 = this.Value;
			if (!(value.GetValueOrDefault() == value2.GetValueOrDefault() && value.HasValue == value2.HasValue))
			{
				CoerceValue(NumberIntegerPartField.ValueProperty);
			}
			else
			{
				OnValueChanged(this, new DependencyPropertyChangedEventArgs(NumberIntegerPartField.ValueProperty, null, storedValue));
			}
		}
	}

	private static object CoerceSpinIncrement(DependencyObject d, object value)
	{
		// An inherited, not locally set SpinIncrement is replaced by the editor's spin increment
		// while _isInternalCoerce is set.
		if (d is NumberIntegerPartField numberIntegerPartField && numberIntegerPartField._isInternalCoerce && numberIntegerPartField.Editor != null && numberIntegerPartField.ReadLocalValue(NumberIntegerPartField.SpinIncrementProperty) == DependencyProperty.UnsetValue)
		{
			return numberIntegerPartField.Editor.Spin.Increment;
		}
		return value;
	}

	/// <summary>
	/// With an executor the separator is applied at once. Otherwise it is kept pending until
	/// SyncDependencyProperties runs. A text commit follows in both cases when _nc is set.
	/// </summary>
	private static void OnGroupSeparatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is NumberIntegerPartField numberIntegerPartField)
		{
			char newChar = (char)e.NewValue;
			if (numberIntegerPartField.SegmentsActionExecutor != null)
			{
				numberIntegerPartField.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
				{
					numberIntegerPartField.SetGroupSeparatorInternal(newChar);
				}, false, true, false);
			}
			else
			{
				numberIntegerPartField.KeepPendingValue(NumberIntegerPartField.GroupSeparatorProperty, newChar);
			}
			if (numberIntegerPartField._nc != null)
			{
				numberIntegerPartField._nc.HandleTextCommit("GroupSeparator");
			}
		}
	}

	internal override void OnPropertyUpdated(DependencyPropertyChangedEventArgs e)
	{
		base.OnPropertyUpdated(e);
		// After any property update, Value is brought back in line with the segment.
		this.SyncValueWithSegment();
	}

	private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is NumberIntegerPartField numberIntegerPartField)
		{
			numberIntegerPartField.HandleValueChanged(e);
		}
	}

	private void HandleValueChanged(DependencyPropertyChangedEventArgs e)
	{
		// Before an editor exists, the new value is only kept pending, and
		// SyncDependencyProperties applies it later.
		if (base.Editor == null)
		{
			this.KeepPendingValue(NumberIntegerPartField.ValueProperty, e.NewValue);
			return;
		}
		ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, e.Property);
		// A value that fell back to its default without coercion is coerced again, unless
		// _isValueUpdating is set.
		if (valueSource.BaseValueSource == BaseValueSource.Default && !valueSource.IsCoerced && !base._isValueUpdating)
		{
			CoerceValue(e.Property);
		}
		// Changes that come from the coercion paths are not pushed back. That prevents a loop
		// between Value and the segment.
		if (base.SegmentsActionExecutor != null && !this.IsCoercing && !base._isInternalCoerce)
		{
			OperationContext operationContext = null;
			// Suspended around the action and resumed in finally, so an exception cannot leave the
			// executor suspended.
			base.SegmentsActionExecutor.Suspend();
			try
			{
				operationContext = base.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
				{
					decimal? value = (decimal?)e.NewValue;
					// A null Value while the fraction part still holds a value leaves the segments
					// unchanged and copies the segment value back instead.
					if (!value.HasValue)
					{
						decimal? value2 = ((SignedNumericEditor)(object)target).FractionPart.Value;
						if (value2.HasValue)
						{
							this.SyncValueWithSegment();
							return;
						}
					}
					bool flag = true;
					if (value.HasValue)
					{
						value = ((!(value.Value - decimal.Truncate(value.Value) == 0m)) ? new decimal?(0m) : value);
						SignedNumericEditor obj = (SignedNumericEditor)(object)target;
						decimal value3 = value.Value;
						decimal? value4 = ((SignedNumericEditor)(object)target).FractionPart.Value;
						decimal value5;
						if (!value4.HasValue)
						{
							value5 = 0m;
						}
						else
						{
							value4 = ((SignedNumericEditor)(object)target).FractionPart.Value;
							value5 = value4.Value;
						}
						flag = obj.SetNumericValue(value3 + value5, false);
						if (flag)
						{
							value4 = this._nc.Value;
							if (value4.HasValue)
							{
								value4 = this._nc.Value;
								if (value4 >= 0m)
								{
									((SignedNumericEditor)(object)target).SetSign(SignState.Positive);
								}
								else
								{
									((SignedNumericEditor)(object)target).SetSign(SignState.Negative);
								}
							}
						}
						else
						{
							((SignedNumericEditor)(object)target).SetSign(SignState.None);
						}
					}
					else
					{
						SignedNumericEditor obj2 = (SignedNumericEditor)(object)target;
						decimal? value6 = default(decimal?);
						flag = obj2.SetNumericValue(value6, false);
					}
					// Max/min validation results are merged into the operation result, whether or
					// not the value was accepted.
					context.OperationResult |= this._nc.RaiseSegmentsMaxMinValidateEvnet(true);
					if (flag)
					{
						CharPosition start = context.OriginalSelectionStart;
						CharPosition charPosition = context.OriginalSelectionEnd;
						// When the text changed and the selection ended in this field's segment,
						// the caret collapses at the end of this field's text. Otherwise it
						// collapses at the original selection end.
						if (context.OriginalText != target.Text)
						{
							if (charPosition.SegmentIndex == this.SegmentIndexAnchor)
							{
								charPosition = new CharPosition(charPosition.SegmentIndex, this.GetTextLength());
								start = charPosition;
							}
							else
							{
								start = charPosition;
							}
						}
						target.SetRawSelection(start, charPosition, false);
					}
				}, true, true);
			}
			finally
			{
				base.SegmentsActionExecutor.Resume();
			}
			// Text is refreshed from the segment after Resume, and then the events queued by the
			// operation are raised.
			TextInternal = Segment.Text;
			base.Editor.RaisePendingEvents(operationContext);
		}
	}

	private static object CoerceValueProperty(DependencyObject d, object value)
	{
		if (d is NumberIntegerPartField numberIntegerPartField && !numberIntegerPartField.IsCoercing)
		{
			return numberIntegerPartField.CoerceValueCore(value);
		}
		return value;
	}

	/// <summary>
	/// Under internal coercion the segment's value wins, so Value mirrors the segment. A null
	/// segment passes the value through.
	/// </summary>
	private object CoerceValueCore(object value)
	{
		if (this._isInternalCoerce || this.IsCoercing)
		{
			if (this.NumberSegmentView == null)
			{
				return value;
			}
			return this.NumberSegmentView.Value;
		}
		decimal? num = (decimal?)value;
		if (num.HasValue)
		{
			// The current Value is kept when _nc._rk rejects the candidate, or when the candidate
			// is negative or has a fraction. For example, -3 or 2.5 leaves Value unchanged.
			if (base._nc != null && !base._nc._rk(num.Value))
			{
				return this.Value;
			}
			if (num.Value < 0m || num.Value - decimal.Truncate(num.Value) != 0m)
			{
				return this.Value;
			}
		}
		// While the field is detached and initializing, the candidate is accepted as it is because
		// there are no segments to update.
		if (!base.IsAttached && base.IsInitializing)
		{
			return num;
		}
		decimal? num2 = num;
		decimal? num3 = this.Value;
		// Only a changed value is pushed through a change scope. The coerced result is then the
		// IntegerPart value that the segments end up holding.
		if (!(num2.GetValueOrDefault() == num3.GetValueOrDefault() && num2.HasValue == num3.HasValue) && base.SegmentsActionExecutor != null)
		{
			OperationContext operationContext = base.SegmentsActionExecutor.OpenChangeScope(true, true, true);
			try
			{
				base.SegmentsActionExecutor.EndChange(delegate(ActionTarget target, OperationContext context)
				{
					bool flag = true;
					if (num.HasValue)
					{
						num = ((!(num.Value - decimal.Truncate(num.Value) == 0m)) ? new decimal?(0m) : num);
						SignedNumericEditor obj = (SignedNumericEditor)(object)target;
						decimal value2 = num.Value;
						decimal? value3 = ((SignedNumericEditor)(object)target).FractionPart.Value;
						decimal value4;
						if (!value3.HasValue)
						{
							value4 = 0m;
						}
						else
						{
							value3 = ((SignedNumericEditor)(object)target).FractionPart.Value;
							value4 = value3.Value;
						}
						flag = obj.SetNumericValue(value2 + value4, false);
						if (flag)
						{
							value3 = this._nc.Value;
							if (value3.HasValue)
							{
								value3 = this._nc.Value;
								if (value3 >= 0m)
								{
									((SignedNumericEditor)(object)target).SetSign(SignState.Positive);
								}
								else
								{
									((SignedNumericEditor)(object)target).SetSign(SignState.Negative);
								}
							}
						}
						else
						{
							((SignedNumericEditor)(object)target).SetSign(SignState.None);
						}
					}
					else
					{
						SignedNumericEditor obj2 = (SignedNumericEditor)(object)target;
						decimal? value5 = default(decimal?);
						flag = obj2.SetNumericValue(value5, false);
					}
					context.OperationResult |= this._nc.RaiseSegmentsMaxMinValidateEvnet(true);
					num = ((SignedNumericEditor)(object)target).IntegerPart.Value;
				}, operationContext);
			}
			catch
			{
			}
			// A failed operation coerces to null. A cancelled one refreshes the input status, or
			// restores the display text when no editor is attached, and keeps the current Value.
			if ((operationContext.OperationResult & OperationResult.Fail) == OperationResult.Fail)
			{
				num = null;
			}
			if (operationContext.Canceled)
			{
				if (base.Editor != null)
				{
					base.Editor.UpdateInputStatus();
				}
				else
				{
					RestoreDisplayText();
				}
				return this.Value;
			}
			return num;
		}
		return value;
	}

	/// <summary>
	/// GroupSeparator and SpinIncrement are written only when set locally. A '\0' separator is
	/// written as an empty string. GroupSizes is written only when non-empty, and MinDigits and
	/// MaxDigits are always written in invariant culture.
	/// </summary>
	internal override void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("NumberIntegerPartField");
		if (base.IsLocalValueSet(NumberIntegerPartField.GroupSeparatorProperty))
		{
			writer.WriteAttributeString("GroupSeparator", this.GroupSeparator == '\0' ? string.Empty : this.GroupSeparator.ToString());
		}
		if (this.GroupSizes.Count != 0)
		{
			writer.WriteAttributeString("GroupSizes", NumberIntegerPartDisplayField.FormatGroupSizes(this.GroupSizes));
		}
		writer.WriteAttributeString("MinDigits", this.MinDigits.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("MaxDigits", this.MaxDigits.ToString(CultureInfo.InvariantCulture));
		if (base.IsLocalValueSet(NumberIntegerPartField.SpinIncrementProperty))
		{
			writer.WriteAttributeString("SpinIncrement", this.SpinIncrement.ToString(CultureInfo.InvariantCulture));
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Attributes are applied in document order through the public setters, so with an editor
	/// attached a MinDigits above the current MaxDigits throws. An empty GroupSeparator reads back
	/// as '\0'.
	/// </summary>
	internal override void ReadXml(XmlReader reader)
	{
		if (reader.MoveToFirstAttribute())
		{
			do
			{
				switch (reader.Name)
				{
				case "GroupSeparator":
					this.GroupSeparator = reader.Value.Length == 0 ? '\0' : reader.Value[0];
					break;
				case "GroupSizes":
					NumberIntegerPartDisplayField.ParseGroupSizes(this.GroupSizes, reader.Value);
					break;
				case "MinDigits":
					this.MinDigits = int.Parse(reader.Value);
					break;
				case "MaxDigits":
					this.MaxDigits = int.Parse(reader.Value);
					break;
				case "SpinIncrement":
					this.SpinIncrement = int.Parse(reader.Value);
					break;
				}
			}
			while (reader.MoveToNextAttribute());
		}
	}

	private void ApplyGroupSeparator(ActionTarget target, OperationContext context)
	{
		try
		{
			// Without a set separator, the first character of the culture's NumberGroupSeparator
			// is used.
			if (!base.IsPropertySet(NumberIntegerPartField.GroupSeparatorProperty))
			{
				this.NumberSegmentView.GroupSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator[0];
			}
			else
			{
				this.NumberSegmentView.GroupSeparator = this.GroupSeparator;
			}
		}
		catch (ArgumentException)
		{
			// When the segment rejects the separator before the UI scope is initialized and no
			// separator was set, the segment's current separator is copied into the property.
			// Otherwise an ArgumentException naming the separator is thrown.
			if (!((FrameworkElement)this.Editor.UiScope).IsInitialized && !base.IsPropertySet(NumberIntegerPartField.GroupSeparatorProperty))
			{
				this.SetValue(NumberIntegerPartField.GroupSeparatorProperty, this.NumberSegmentView.GroupSeparator);
			}
			else
			{
				throw new ArgumentException(SR.GetString("FormatException.ConvertInvalidPrimitive", GroupSeparator, "GroupSeparator"));
			}
		}
	}
}
