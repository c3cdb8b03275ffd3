/*
 * Turns the eras of CalendarProvider.EraCalendar into a choice list segment for the era part of a
 * date-time input, while an EraEntity holds the value. The field also serves as an IDropDown whose
 * list is a ChoiceListDropDown, made on first access and reused after that; the field never asks
 * for the list to open by itself.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The Japanese era, picked by its letter, one-character name or full name; the letter and the
    /// names all pick it whatever the pattern shows.
    /// </summary>
    public class DateEraField : DateInputField, IDropDown
    {
        /// <summary>
        /// Opens or closes the list of eras (Ctrl+Up, Ctrl+Down).
        /// </summary>
        internal static readonly RoutedCommand ToggleDropDownCommand = new RoutedCommand("ToggleEraDropDown", typeof(DateEraField));

        private readonly EraPattern _pattern;
        private ChoiceListDropDown _dropDown;

        /// <summary>
        /// With no pattern given, the era is shown by its full name.
        /// </summary>
        public DateEraField()
            : this(EraPattern.EraName)
        {
        }

        public DateEraField(EraPattern pattern)
        {
            _pattern = pattern;
        }

        public EraPattern Pattern
        {
            get { return _pattern; }
        }

        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            return new EraEntity(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            List<ListSegment.ChoiceItem> items = new List<ListSegment.ChoiceItem>();
            foreach (EraInfo era in CalendarProvider.EraCalendar.Eras)
            {
                string text;
                // The pattern picks only the shown text: Symbol shows RomanName,
                // AbbreviatedEraName shows ShortName, and any other pattern shows EraName.
                switch (_pattern)
                {
                    case EraPattern.Symbol:
                        text = era.RomanName;
                        break;
                    case EraPattern.AbbreviatedEraName:
                        text = era.ShortName;
                        break;
                    default:
                        text = era.EraName;
                        break;
                }
                // Each item's value is the EraId, so the entity gets the same id whichever of the
                // three names was typed.
                items.Add(new ListSegment.ChoiceItem(text, era.EraId, new string[] { era.RomanName, era.ShortName, era.EraName }));
            }
            return new ListSegment(items.ToArray());
        }

        bool IDropDown.AllowDropDownOpen
        {
            get { return DropDown.AllowDropDownOpen; }
        }

        bool IDropDown.AutoOpenDropDown
        {
            // Returns false whatever the state, so the list opens only when IsDropDownOpen is set.
            get { return false; }
        }

        bool IDropDown.IsDropDownOpen
        {
            get { return DropDown.IsOpen; }
            set { DropDown.IsOpen = value; }
        }

        private ChoiceListDropDown DropDown
        {
            // Made lazily, so a field whose list is never opened or queried never builds one.
            get { return _dropDown ?? (_dropDown = new ChoiceListDropDown(this)); }
        }
    }
}
