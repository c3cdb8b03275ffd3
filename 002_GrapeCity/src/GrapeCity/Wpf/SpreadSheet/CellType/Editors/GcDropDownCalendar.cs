using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The calendar shown in the drop-down of the date-time editor. MinDate and MaxDate bound the
    /// dates it offers; MinDate is kept at or before MaxDate.
    /// </summary>
    public class GcDropDownCalendar : Control
    {
        /// <summary>
        /// Text brush of the parts of a disabled calendar.
        /// </summary>
        internal static readonly Brush DisabledForeground = SystemColors.GrayTextBrush;

        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
            "MinDate", typeof(DateTime), typeof(GcDropDownCalendar),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnMinDateChanged));

        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
            "MaxDate", typeof(DateTime), typeof(GcDropDownCalendar),
            new FrameworkPropertyMetadata(DateTime.MaxValue, OnMaxDateChanged, CoerceMaxDate));

        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A later minimum may push the maximum up with it.
            d.CoerceValue(MaxDateProperty);
        }

        private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static object CoerceMaxDate(DependencyObject d, object baseValue)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)d;
            DateTime value = (DateTime)baseValue;
            return value < calendar.MinDate ? calendar.MinDate : value;
        }
    }
}
