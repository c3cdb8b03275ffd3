/*
 * Fills a combo box with the conditional-format icon choices and re-raises every selection change
 * as a bubbling SelectedItemChanged routed event. The list is No Icon followed by one entry per
 * icon index of each icon set type. The number of icons in a set is read from the prefix of its
 * enum name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// A drop-down of conditional-format icons: No Icon, then every icon of every icon set.
    /// </summary>
    internal class ComboCfIconGallery : ComboBox
    {
        /// <summary>
        /// Bubbles, so an element higher up can handle changes from any gallery inside it.
        /// </summary>
        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboCfIconGallery));

        public ComboCfIconGallery()
        {
            MinWidth = 90;
            SelectionChanged += (s, e) => RaiseEvent(new RoutedEventArgs(SelectedItemChangedEvent, this));
        }

        public event RoutedEventHandler SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        /// <summary>
        /// Fills the list. An icon set named Three…, Four… or Five… has that many icons.
        /// </summary>
        internal void AttachOwner(BelnoRex owner)
        {
            // The list is cleared first, so calling again does not duplicate the entries.
            Items.Clear();
            Items.Add(CfIcon.NoIcon);
            foreach (IconSetType type in Enum.GetValues(typeof(IconSetType)))
            {
                int count = IconCount(type);
                for (int i = 0; i < count; i++)
                {
                    Items.Add(new CfIcon(type, i));
                }
            }
        }

        internal static int IconCount(IconSetType type)
        {
            // For example, a type whose name starts with Four gives indices 0 to 3. A name without
            // one of these prefixes gives 0, and that type adds no entries.
            string name = type.ToString();
            if (name.StartsWith("Five", StringComparison.Ordinal)) return 5;
            if (name.StartsWith("Four", StringComparison.Ordinal)) return 4;
            if (name.StartsWith("Three", StringComparison.Ordinal)) return 3;
            return 0;
        }
    }
}
