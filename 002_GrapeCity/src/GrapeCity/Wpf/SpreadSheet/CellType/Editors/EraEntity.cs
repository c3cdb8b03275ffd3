/*
 * Edits the era of a date in the Japanese calendar, storing the choice in the owner's year field,
 * which it shares with the year part. Creating the entity switches the owner to JapaneseCalendar
 * and its supported range and makes sure a year part exists, creating a hidden one if needed.
 * Dispose switches the owner back to FiscalCalendarBase. Conversions combine the era with the year
 * part's value: ConvertToField maps the two to a Gregorian year, and ConvertFromField searches the
 * era list for the era that contains the field's year, month and day. Stepping moves one era at a
 * time, and at the ends it clears or resets the owner's children or snaps the model to its limits.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	internal class EraEntity : IntegerEntityBase
	{
		public static int _TypeId = 10;

		private int _minEra;

		private int _maxEra = int.MaxValue;

		public EraEntity(DateTimeEditor owner)
			: base(owner)
		{
			// Calendar type and range are set before the era bounds are read, since the bounds
			// come from the same Japanese provider.
			owner.CalendarType = typeof(JapaneseCalendar);
			owner.MaxValue = CalendarProvider.JapaneseInstance.MaxSupportedDateTime;
			owner.MinValue = CalendarProvider.JapaneseInstance.MinSupportedDateTime;
			_maxEra = CalendarProvider.JapaneseInstance.GetMaxEra();
			_minEra = CalendarProvider.JapaneseInstance.GetMinEra();

			// Reading YearEntity can itself create and register a hidden YearEditor, so a year
			// part exists after this check.
			if (YearEntity != null)
			{
				if (YearEntity.IsHidden && Field != null)
				{
					// With the year part hidden, the shared year field passes carry on but takes
					// none.
					Field.AcceptsCarry = false;
					Field.PropagatesCarry = true;
				}
				ReloadState();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The owner returns to the default calendar and range before base.Dispose unregisters
			// this part.
			if (disposing && this.Owner != null)
			{
				this.Owner.CalendarType = typeof(FiscalCalendarBase);
				this.Owner.MaxValue = CalendarProvider.DefaultInstance.MaxSupportedDateTime;
				this.Owner.MinValue = CalendarProvider.DefaultInstance.MinSupportedDateTime;
			}
			base.Dispose(disposing);
			if (disposing && this.Owner != null)
			{
				DateTimeEntity adim = this.Owner.GetField(YearEditor._TypeId);
				if (adim != null)
				{
					// A hidden year part was only a helper for the era, so it is disposed too. A
					// visible one keeps the shared field, which is left taking carry but no longer
					// passing it on.
					if (adim.IsHidden)
					{
						adim.Dispose();
					}
					else if (Field != null)
					{
						Field.AcceptsCarry = true;
						Field.PropagatesCarry = false;
					}
				}
			}
		}

		public override int TypeId
		{
			get
			{
				return _TypeId;
			}
		}

		internal override DateModelField Field
		{
			get
			{
				// Era and year share the year field, so the base constructor's carry settings and
				// change subscription apply to that field.
				return this.Owner.InnerModel.YearField;
			}
		}

		internal override DateTimeEntity LinkedEntity
		{
			get
			{
				return null;
			}
		}

		private YearEditor YearEntity
		{
			get
			{
				// A newly created YearEditor registers itself with the owner through the base
				// constructor. The cast returns null if the registered part is not a YearEditor.
				DateTimeEntity adim = this.Owner.GetField(YearEditor._TypeId);
				if (adim == null)
				{
					adim = new YearEditor(this.Owner);
					adim.IsHidden = true;
				}

				return adim as YearEditor;
			}
		}

		public override int FieldValue
		{
			get
			{
				// Derives the era from the owner's full DateValue, not from the field.
				return CalendarProvider.JapaneseInstance.GetEra(this.Owner.DateValue);
			}
		}

		public override void SetValueAndNotify(int value, bool notify)
		{
			this.Owner.PrepareUpdate();

			if (value != Value)
			{
				// An out-of-range value is stored as InvalidValue by the Value setter (through
				// IsValidValue).
				if (value > MaxValue || value < MinValue)
				{
					Value = UnsetValue;
				}

				Value = value;

				// Strict mode recomputes year, month and day for the new era; other modes only
				// write the converted Gregorian year.
				if (this.ValidationMode == ValidateMode.Strict)
				{
					UpdateEraFields(Value);
				}
				else
				{
					Field.AssignValue(ReadValueForField(), false);
				}
			}

			this.Owner.CommitUpdate(notify);
		}

		internal virtual void UpdateEraFields(int era)
		{
			DateTimeModel dateTimeEntityManager = this.Owner.InnerModel;

			int year = YearEntity.Value;

			EraInfo eraInfo = CalendarProvider.JapaneseInstance.GetEraInfo(era);
			// With an unknown era, the year field becomes Unset if the year part is Unset and
			// Invalid otherwise.
			if (eraInfo == null)
			{
				dateTimeEntityManager.YearField.AssignValue(year == UnsetValue ? DateModelField.UnsetValue : DateModelField.InvalidValue);
				return;
			}

			if (year == UnsetValue || year == InvalidValue)
			{
				dateTimeEntityManager.YearField.AssignValue(DateModelField.InvalidValue);
				return;
			}

			// Era year 1 is the era's start year. For example, with StartDate.Year 100, era year 5
			// gives 104 and era year 1 gives 100.
			int minYear = eraInfo.StartDate.Year + year - 1;
			if (minYear <= eraInfo.StartDate.Year)
			{
				minYear = eraInfo.StartDate.Year;
				dateTimeEntityManager.YearField.AssignValue(minYear, false);

				if (dateTimeEntityManager.MonthField.Value != DateModelField.UnsetValue)
				{
					if (dateTimeEntityManager.MonthField.Value <= eraInfo.StartDate.Month)
					{
						dateTimeEntityManager.MonthField.AssignValue(eraInfo.StartDate.Month, false);
						if (dateTimeEntityManager.DayField.Value != DateModelField.UnsetValue)
						{
							if (dateTimeEntityManager.DayField.Value < eraInfo.StartDate.Day)
							{
								dateTimeEntityManager.DayField.AssignValue(eraInfo.StartDate.Day, false);
							}
						}
					}
				}
			}
			else if (minYear >= eraInfo.EndDate.Year)
			{
				// Symmetric case at the era's end year: the month is lowered to the end month and
				// the day to the end day.
				minYear = eraInfo.EndDate.Year;
				dateTimeEntityManager.YearField.AssignValue(minYear, false);

				if (dateTimeEntityManager.MonthField.Value != DateModelField.UnsetValue)
				{
					if (dateTimeEntityManager.MonthField.Value >= eraInfo.EndDate.Month)
					{
						dateTimeEntityManager.MonthField.AssignValue(eraInfo.EndDate.Month, false);
						if (dateTimeEntityManager.DayField.Value != DateModelField.UnsetValue)
						{
							if (dateTimeEntityManager.DayField.Value > eraInfo.EndDate.Day)
							{
								dateTimeEntityManager.DayField.AssignValue(eraInfo.EndDate.Day, false);
							}
						}
					}
				}
			}

			// Writes the final year again, this time with the default AssignValue arguments.
			dateTimeEntityManager.YearField.AssignValue(minYear);
		}

		protected override bool IsValidValue(int value)
		{
			// Era id 0 counts as valid; the calendar's era table uses it for spans outside the
			// numbered eras.
			return value == UnsetValue || value == 0 || (value >= MinValue && value <= MaxValue);
		}

		internal override int ConvertFromField(int fieldValue)
		{
			if (fieldValue == DateModelField.UnsetValue)
			{
				return UnsetValue;
			}

			if (fieldValue == DateModelField.InvalidValue)
			{
				// An Invalid field leaves the current era unchanged rather than clearing it.
				return Value;
			}

			try
			{
				// While the owner is resetting, the current era is ignored so the match starts
				// fresh.
				if (this.Owner.SuspendFlags[OptionKeys.UpdateFlag.Resetting])
				{
					return FindMatchingEra(fieldValue, AsYearField.Owner.MonthField.Value, AsYearField.Owner.DayField.Value, UnsetValue, this.ValidationMode);
				}
				else
				{
					return FindMatchingEra(fieldValue, AsYearField.Owner.MonthField.Value, AsYearField.Owner.DayField.Value, Value, this.ValidationMode);
				}
			}
			catch (System.ArgumentOutOfRangeException)
			{
				return UnsetValue;
			}
		}

		/// <summary>
		/// Collects candidate eras within the calendar's supported range. In Strict mode, or when
		/// no era is known yet, it keeps eras whose years cover the year, dropping those that start
		/// after or end before the given month (and day) in a boundary year. Range and None modes
		/// add eras whose start year plus YearEditor's bounds reach the year.
		/// </summary>
		internal int FindMatchingEra(int year, int month, int day, int currentEra, ValidateMode mode)
		{
			if (year == UnsetValue || year == InvalidValue)
			{
				return currentEra;
			}

			System.Collections.Generic.List<EraInfo> list = new System.Collections.Generic.List<EraInfo>();
			foreach (EraInfo item in CalendarProvider.JapaneseInstance.EraInfos)
			{
				if (!(item.EndDate < CalendarProvider.JapaneseInstance.MinSupportedDateTime) && !(item.StartDate > CalendarProvider.JapaneseInstance.MaxSupportedDateTime))
				{
					if (mode == ValidateMode.Strict || currentEra == UnsetValue)
					{
						if (item.StartDate.Year <= year && item.EndDate.Year >= year)
						{
							if (month == UnsetValue || month == InvalidValue)
							{
								list.Add(item);
								continue;
							}

							if (item.StartDate.Year == year)
							{
								if (item.StartDate.Month > month)
								{
									continue;
								}
							}

							if (item.EndDate.Year == year)
							{
								if (item.EndDate.Month < month)
								{
									continue;
								}
							}

							if (day == UnsetValue || day == InvalidValue)
							{
								list.Add(item);
								continue;
							}

							if (item.StartDate.Year == year)
							{
								if (item.StartDate.Month == month)
								{
									if (item.StartDate.Day > day)
									{
										continue;
									}
								}
							}

							if (item.EndDate.Year == year)
							{
								if (item.EndDate.Month == month)
								{
									if (item.EndDate.Day < day)
									{
										continue;
									}
								}
							}

							list.Add(item);
						}
					}

					if (mode == ValidateMode.Range)
					{
						if (item.StartDate.Year + YearEditor.MinBound <= year && item.StartDate.Year + YearEditor.MaxBound >= year)
						{
							list.Add(item);
						}
					}
					else if (mode == ValidateMode.None)
					{
						if (item.StartDate.Year + YearEditor.MinBound - 1 <= year && item.StartDate.Year + YearEditor.MaxBound >= year)
						{
							list.Add(item);
						}
					}
				}
			}

			// With no candidate the current era is kept; with exactly one, that era wins.
			if (list.Count <= 0)
			{
				return currentEra;
			}

			if (list.Count == 1)
			{
				return list[0].EraId;
			}

			// With several candidates and no current era, the first whose start-to-end years cover
			// the year wins. Otherwise the current era is kept if it is a candidate, and the first
			// candidate is used as the fallback.
			foreach (EraInfo item in list)
			{
				if (currentEra == UnsetValue)
				{
					if (item.StartDate.Year > year)
					{
						continue;
					}

					if (item.EndDate.Year < year)
					{
						continue;
					}

					return item.EraId;
				}
				else
				{
					if (currentEra == item.EraId)
					{
						return currentEra;
					}
				}
			}

			return list[0].EraId;
		}

		internal override int ConvertToField(int value)
		{
			YearEditor xInfo = YearEntity;

			// Only a fully empty pair (year and era both Unset) maps to an Unset field; a
			// half-filled pair maps to Invalid.
			if (xInfo.Value == UnsetValue && value == UnsetValue)
			{
				return DateModelField.UnsetValue;
			}

			if (xInfo.Value == InvalidValue || xInfo.Value == UnsetValue || value == InvalidValue || value == UnsetValue)
			{
				return DateModelField.InvalidValue;
			}

			try
			{
				// Converts the era-relative year to a Gregorian year; a year the era cannot hold
				// throws and becomes InvalidValue.
				return CalendarProvider.JapaneseInstance.ToGregorianYear(xInfo.Value, value, false);
			}
			catch (System.ArgumentOutOfRangeException)
			{
				return DateModelField.InvalidValue;
			}
		}

		public override int GetMaxValueFor(ValidateMode mode)
		{
			// Both bounds ignore the mode and always give the calendar's full era span.
			return _maxEra;
		}

		public override int GetMinValueFor(ValidateMode mode)
		{
			return _minEra;
		}

		internal override bool AdvanceWrapping(int step, bool wrap)
		{
			// Any carry is reduced to a single era step.
			step = step > 0 ? 1 : -1;

			// At the owner's overall limit nothing moves; with wrap set, children are reset or
			// cleared. Returning false stops a carrying part from applying its own new value.
			if ((step > 0 && this.Owner.IsAtMaximum))
			{
				if (wrap)
					this.Owner.ResetChildren(true);

				return false;
			}
			else if ((step < 0 && this.Owner.IsAtMinimum))
			{
				if (wrap)
					this.Owner.ClearChildren(true);

				return false;
			}

			// Stepping past the first or last era clears or resets the owner's children instead of
			// wrapping the era.
			long v = Value + step;
			if (v > MaxValue)
			{
				this.Owner.ClearChildren(true);
				return false;
			}

			if (v < MinValue)
			{
				this.Owner.ResetChildren(true);
				return false;
			}

			SetValue((int)v);
			return true;
		}

		protected override void AdvanceBoundedStrict(int step, bool wrap)
		{
			// Strict stepping also moves one era at a time.
			base.AdvanceBoundedStrict(step > 0 ? 1 : -1, wrap);
		}

		internal override bool AdvanceField(int step, bool wrap)
		{
			DateTimeModel dateEntityManager = this.Owner.InnerModel;
			if ((step > 0))
			{
				// At the model's limit with a value present, wrap jumps to the opposite limit of
				// the model and false is returned.
				if (dateEntityManager.Value.HasValue && this.Owner.IsAtMaximum)
				{
					if (wrap)
						dateEntityManager.SetValue(dateEntityManager.MinValue);
					return false;
				}
			}
			else if ((step < 0))
			{
				if (dateEntityManager.Value.HasValue && this.Owner.IsAtMinimum)
				{
					if (wrap)
						dateEntityManager.SetValue(dateEntityManager.MaxValue);
					return false;
				}
			}

			// Stepping past the era range snaps the whole date to the model's max or min, which
			// still counts as success.
			long v = (long)(Value + step);
			if (v > MaxValue)
			{
				dateEntityManager.SetValue(dateEntityManager.MaxValue);
				return true;
			}

			if (v < MinValue)
			{
				dateEntityManager.SetValue(dateEntityManager.MinValue);
				return true;
			}

			SetValue((int)v);
			return true;
		}
	}
}
