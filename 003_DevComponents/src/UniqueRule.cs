/*
 * Supplies the localized descriptions and style data for the ribbon's conditional-formatting and
 * alternating-row features. It holds several rule classes that each produce a description string,
 * a command-carrying menu item, and two lazily built static catalogs: the alternating-row styles
 * and the colors for each style. Each FormatRuleBase subclass overrides only GetRuleDescription
 * and passes its constructor argument straight to the base class. The two catalogs are linked by
 * key: an AlternatingRowStyle's Title joins the same three parts that TableStyleColors uses for
 * its map keys, so a Title can be looked up in CreateColors' result to get that style's colors.
 * Each catalog is built on its first call and the same instance is returned after that, so a
 * change one caller makes to it is seen by every later caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Properties = GrapeCity.Wpf.SpreadSheet.Design.Properties;
using DateOccurrence = GrapeCity.Spreadsheet.TimePeriods;

/// <summary>
/// Conditional-format rule whose description is one fixed localized string. It also hosts the
/// nested rule, item, style and color types below, which outside code reaches as
/// UniqueRule.EmptyRule, UniqueRule.AlternatingRowStyle and so on.
/// </summary>
class UniqueRule : FormatRuleBase
{
    /// <summary>
    /// Hands the owner to FormatRuleBase unchanged; this class keeps no state of its own.
    /// </summary>
    public UniqueRule(RuleOwner owner) : base(owner)
    {
    }

    /// <summary>
    /// Reads nothing from the owner, so every UniqueRule instance returns the same resource text.
    /// </summary>
    protected override string GetRuleDescription()
    {
        return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_UniqueRule;
    }

    /// <summary>
    /// Rule whose description is always the empty string, whatever source it is built from.
    /// </summary>
    internal class EmptyRule : FormatRuleBase
    {
        public EmptyRule(EmptyRuleSource source) : base(source)
        {
        }
        protected override string GetRuleDescription()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Rule for a date-occurring condition; its description is chosen from the time period held in
    /// the data object given to the constructor.
    /// </summary>
    internal class DateOccurringRule : FormatRuleBase
    {
        public DateOccurringRule(DateOccurringRuleData data) : base(data)
        {
        }

        /// <summary>
        /// Reads Owner through an as-cast, so Rule is null when Owner is of any other type.
        /// GetRuleDescription reads Rule.DateString with no null check, so it needs Owner to be a
        /// DateOccurringRuleData.
        /// </summary>
        public DateOccurringRuleData Rule
        {
            get { return Owner as DateOccurringRuleData; }
        }
        protected override string GetRuleDescription()
        {
            // Maps each of ten named periods to its own resource string. For example, Last7Days
            // returns the resource whose name ends in _DateOccurringRule_Last7Days, and NextWeek
            // returns the one ending in _NextWeek.
            switch (Rule.DateString)
            {
                case DateOccurrence.Today:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Today;
                case DateOccurrence.Yesterday:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Yesterday;
                case DateOccurrence.Tomorrow:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Tomorrow;
                case DateOccurrence.Last7Days:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Last7Days;
                case DateOccurrence.ThisMonth:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_ThisMonth;
                case DateOccurrence.LastMonth:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_LastMonth;
                case DateOccurrence.NextMonth:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_NextMonth;
                case DateOccurrence.ThisWeek:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_ThisWeek;
                case DateOccurrence.LastWeek:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_LastWeek;
                case DateOccurrence.NextWeek:
                    return Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_NextWeek;
                // Any TimePeriods value not listed above gets an empty description rather than an
                // exception.
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Menu-style item that carries display text, a command and a parameter. Opacity is its only
    /// dependency property; the other properties are plain fields and raise no change notification.
    /// </summary>
    internal class RuleItem : DependencyObject, ICommandItem
    {
        /// <summary>
        /// Backing field for Content.
        /// </summary>
        string _name;
        ICommand _command;
        /// <summary>
        /// Backing field for Tag; this class stores it and never reads it.
        /// </summary>
        object _parameter;
        /// <summary>
        /// Backing field for IsRowHeader; false until set.
        /// </summary>
        bool _isRowHeader;

        /// <summary>
        /// Returns a new, empty list on every call, with Count 0, and caches nothing. Unlike the
        /// other CreateItems and CreateColors, callers get separate lists and must fill them
        /// themselves.
        /// </summary>
        public static List<RuleItem> CreateItems()
        {
            List<RuleItem> list = null;
            list = new List<RuleItem>();
            return list;
        }

        /// <summary>
        /// Returns the same pack URI for every item, so all items show one icon whatever their
        /// Content or IsRowHeader value.
        /// </summary>
        public string Icon
        {
            get { return "pack://application:,,,/SpreadsheetDesigner;component\\Images/checked16.png"; }
        }

        /// <summary>
        /// Stored in _name with no validation. It is neither a dependency property nor
        /// change-notifying, so a WPF binding shows the value present when it first reads and does
        /// not see later changes.
        /// </summary>
        public string Content
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Registers Opacity on RuleItem with a default of 0, so a new item reports Opacity 0 until
        /// something sets it. Through the WPF property system it supports binding, styles and
        /// change notification, which the other properties here lack.
        /// </summary>
        public readonly static DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(RuleItem), new PropertyMetadata(0d));

        /// <summary>
        /// CLR wrapper that only forwards to GetValue and SetValue. WPF bindings and styles go to
        /// OpacityProperty directly and bypass this wrapper, so extra logic placed here would not
        /// run for them.
        /// </summary>
        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }


        /// <summary>
        /// Implements ICommandItem.Command; the item only holds the command and never executes it.
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        /// <summary>
        /// Implements ICommandItem.Tag and is kept in _parameter; any object, including null, is
        /// returned unchanged.
        /// </summary>
        public object Tag
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        /// <summary>
        /// Plain flag kept in _isRowHeader; nothing in this class reads it.
        /// </summary>
        public bool IsRowHeader
        {
            get { return _isRowHeader; }
            set { _isRowHeader = value; }
        }
    }

    /// <summary>
    /// One entry in the alternating-row style catalog. An entry is identified by the pair of
    /// Variant and Index; Index alone repeats across the variants.
    /// </summary>
    internal class AlternatingRowStyle
    {
        /// <summary>
        /// Shared catalog cache; it stays null until CreateItems runs for the first time.
        /// </summary>
        static List<AlternatingRowStyle> _list;
        /// <summary>
        /// Backing field for Command; null until a caller assigns one.
        /// </summary>
        ICommand _command;
        /// <summary>
        /// Backing field for Index.
        /// </summary>
        int _id;
        /// <summary>
        /// Backing field for Variant.
        /// </summary>
        string _name;

        /// <summary>
        /// Builds the catalog on the first call and returns that same list instance on every call
        /// after it. Adding, removing or editing entries through the returned list therefore
        /// changes what all later callers receive.
        /// </summary>
        public static List<AlternatingRowStyle> CreateItems()
        {
            if (_list == null)
            {
                // Entries are added grouped by variant: Light 1 to 14, Medium 1 to 21 and Dark 1
                // to 11, 46 in all. TableStyleColors.CreateColors defines a color set for each of
                // these same pairs.
                _list = new List<AlternatingRowStyle>();
                _list.Add(new AlternatingRowStyle() { Index = 1, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 2, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 3, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 4, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 5, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 6, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 7, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 8, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 9, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 10, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 11, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 12, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 13, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                _list.Add(new AlternatingRowStyle() { Index = 14, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light});
                // Index starts again at 1 here, so Medium 1 and Light 1 share an Index and only
                // Variant tells them apart.
                _list.Add(new AlternatingRowStyle() { Index = 1, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 2, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 3, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 4, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 5, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 6, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 7, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 8, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 9, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 10, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 11, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 12, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 13, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 14, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 15, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 16, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 17, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 18, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 19, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 20, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                _list.Add(new AlternatingRowStyle() { Index = 21, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium });
                // Dark stops at 11 entries, compared with 14 for Light and 21 for Medium; the
                // color map has exactly these 11 Dark keys.
                _list.Add(new AlternatingRowStyle() { Index = 1, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 2, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 3, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 4, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 5, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 6, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 7, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 8, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 9, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 10, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
                _list.Add(new AlternatingRowStyle() { Index = 11, Variant = Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark });
            }
            // On later calls the null check is skipped and the cached list comes back as it is,
            // including any changes callers have made to it.
            return _list;
        }

        /// <summary>
        /// Command attached by the caller. This class does not implement ICommandItem, so code that
        /// works through that interface cannot reach this property.
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        /// <summary>
        /// Key form of the style: the AlternatingRow resource, Variant and Index joined with no
        /// separator, the same way TableStyleColors builds its keys. For Variant Medium and Index
        /// 10 it is the prefix, then the Medium string, then "10", which matches the Medium 10
        /// entry in the color map. The property is typed object even though it always returns a
        /// string.
        /// </summary>
        public object Title
        {
            get { return Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Variant + Index.ToString(); }
        }

        /// <summary>
        /// Same three parts as Title with one space between each, meant for display. Because of the
        /// spaces it does not match any key in the color map.
        /// </summary>
        public string DisplayName
        {
            get { return Properties.Resources.Ribbon_Home_Styles_AlternatingRow + " " + Variant + " " + Index.ToString(); }
        }

        /// <summary>
        /// Assigned through the object initializers in CreateItems. No range is enforced, and Index
        /// is not unique on its own.
        /// </summary>
        public int Index
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Holds the Light, Medium or Dark resource string assigned in CreateItems; the value is
        /// stored in _name.
        /// </summary>
        public string Variant
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
    }

    /// <summary>
    /// Color set for one alternating-row style, together with a lazily built static map from each
    /// style key to its colors.
    /// </summary>
    internal class TableStyleColors
    {
        /// <summary>
        /// Shared cache of the color map; it stays null until CreateColors first runs.
        /// </summary>
        static Dictionary<string, TableStyleColors> _map;

        /// <summary>
        /// Builds the map on the first call and returns the same instance after that. Each key is
        /// the AlternatingRow resource, then a variant resource, then the index as text. This is
        /// the string AlternatingRowStyle.Title produces, so a style's Title finds its colors.
        /// </summary>
        public static Dictionary<string, TableStyleColors> CreateColors()
        {
            // The null check is the only guard. _map is assigned before any Add runs, so if an Add
            // throws, later calls return the partly filled map and do not rebuild it.
            if (_map == null)
            {
                // Keys compare with OrdinalIgnoreCase, so lookups ignore letter case.
                // Dictionary.Add throws on a repeated key, so the Light, Medium and Dark resource
                // strings must differ even when case is ignored, or building the map stops
                // partway.
                _map = new Dictionary<string, TableStyleColors>(StringComparer.OrdinalIgnoreCase);
                // Light 1 to 7 follow one pattern: row 1 has a tint, row 2 is white, both
                // grid-line colors equal the row 1 tint, VGridLineOfCell is left null, and
                // TextColor is set per entry.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "1", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    TextColor = Colors.Black
                });
                // Light 2 to 7 each use as TextColor the exact color that Dark 2 to 7 use for
                // BackgroundOfRow1. Here 0x37, 0x60, 0x91 appears both as this text color and as
                // Dark 2's row 1 fill.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "2", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    TextColor = Color.FromArgb(0xFF, 0x37, 0x60, 0x91)
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "3", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    TextColor = Color.FromArgb(0xFF, 0x95, 0x37, 0x35)
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "4", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    TextColor = Color.FromArgb(0xFF, 0x75, 0x92, 0x3C)
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "5", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    TextColor = Color.FromArgb(0xFF, 0x60, 0x49, 0x7B)
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "6", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    TextColor = Color.FromArgb(0xFF, 0x31, 0x84, 0x9B)
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "7", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    TextColor = Color.FromArgb(0xFF, 0xE4, 0x6D, 0x0A)
                });
                // Light 8 to 14 reuse the row 1 tints of Light 1 to 7 in the same order, but set
                // both grid lines and VGridLineOfCell to one stronger color and use black text.
                // This is the first entry that assigns VGridLineOfCell.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "8", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Colors.Black,
                    VGridLineOfGrid = Colors.Black,
                    VGridLineOfCell = Colors.Black,
                    TextColor = Colors.Black
                });
                // The line colors of Light 9 to 14 equal BackgroundOfRow2 of Dark 2 to 7. For
                // example, 0x4F, 0x81, 0xBD is used both here and for Dark 2's row 2.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "9", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x4F, 0x81, 0xBD),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0x4F, 0x81, 0xBD),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0x4F, 0x81, 0xBD),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "10", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xC0, 0x50, 0x4D),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xC0, 0x50, 0x4D),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0xC0, 0x50, 0x4D),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "11", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x9B, 0xBB, 0x59),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0x9B, 0xBB, 0x59),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0x9B, 0xBB, 0x59),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "12", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x80, 0x64, 0xA2),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0x80, 0x64, 0xA2),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0x80, 0x64, 0xA2),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "13", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x4B, 0xAC, 0xC6),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0x4B, 0xAC, 0xC6),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0x4B, 0xAC, 0xC6),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Light + "14", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xF7, 0x96, 0x46),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xF7, 0x96, 0x46),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0xF7, 0x96, 0x46),
                    TextColor = Colors.Black
                });
                // Medium 1 to 7 use the same row 1 tints as Light 1 to 7 again. Only
                // HGridLineOfGrid gets its own color; VGridLineOfGrid repeats the row 1 tint, and
                // VGridLineOfCell stays null.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "1", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Colors.Black,
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "2", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x95, 0xB3, 0xD7),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "3", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xD9, 0x97, 0x95),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "4", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x9B, 0xBB, 0x59),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "5", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xB2, 0xA1, 0xC7),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "6", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x4B, 0xAC, 0xC6),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "7", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    BackgroundOfRow2 = Colors.White,
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xFA, 0xC0, 0x90),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    TextColor = Colors.Black
                });
                // Medium 8 to 14 fill both rows. The tints of Light and Medium 1 to 7 move to row
                // 2, row 1 gets a deeper shade, and all three line colors are white.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "8", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xA5, 0xA5, 0xA5),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "9", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xB8, 0xCC, 0xE4),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "10", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xE6, 0xB9, 0xB8),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "11", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xD7, 0xE4, 0xBC),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "12", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xCC, 0xC0, 0xDA),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "13", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xB6, 0xDD, 0xE8),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "14", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xFC, 0xD5, 0xB4),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    HGridLineOfGrid = Colors.White,
                    VGridLineOfGrid = Colors.White,
                    VGridLineOfCell = Colors.White,
                    TextColor = Colors.Black
                });
                // Medium 15 to 21 reuse the background pairs of Medium 8 to 14 in order. They
                // replace the white lines with one line color per entry, which is black for this
                // first one.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "15", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xA5, 0xA5, 0xA5),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    HGridLineOfGrid = Colors.Black,
                    VGridLineOfGrid = Colors.Black,
                    VGridLineOfCell = Colors.Black,
                    TextColor = Colors.Black
                });
                // This line color, 0x95, 0xB3, 0xD7, is the same as HGridLineOfGrid of Medium 2.
                // Medium 17 likewise shares 0xD9, 0x97, 0x95 with Medium 3, but the later entries
                // do not all follow this.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "16", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xB8, 0xCC, 0xE4),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x95, 0xB3, 0xD7),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0x95, 0xB3, 0xD7),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0x95, 0xB3, 0xD7),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "17", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xE6, 0xB9, 0xB8),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xF2, 0xDD, 0xDC),
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xD9, 0x97, 0x95),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xD9, 0x97, 0x95),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0xD9, 0x97, 0x95),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "18", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xD7, 0xE4, 0xBC),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xC2, 0xD6, 0x9A),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xC2, 0xD6, 0x9A),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0xC2, 0xD6, 0x9A),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "19", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xCC, 0xC0, 0xDA),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xE5, 0xE0, 0xEC),
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xB2, 0xA1, 0xC7),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xB2, 0xA1, 0xC7),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0xB2, 0xA1, 0xC7),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "20", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xB6, 0xDD, 0xE8),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0x93, 0xCD, 0xDD),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0x93, 0xCD, 0xDD),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0x93, 0xCD, 0xDD),
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Medium + "21", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xFC, 0xD5, 0xB4),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xFD, 0xE9, 0xD9),
                    HGridLineOfGrid = Color.FromArgb(0xFF, 0xFA, 0xC0, 0x90),
                    VGridLineOfGrid = Color.FromArgb(0xFF, 0xFA, 0xC0, 0x90),
                    VGridLineOfCell = Color.FromArgb(0xFF, 0xFA, 0xC0, 0x90),
                    TextColor = Colors.Black
                });
                // Dark 1 to 7 pair a darker row 1 with a lighter row 2 and use white text. Every
                // line color is set to Colors.Transparent rather than left null, so HasValue is
                // true for these lines.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "1", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0x40, 0x40, 0x40),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0x73, 0x73, 0x73),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "2", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0x37, 0x60, 0x91),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0x4F, 0x81, 0xBD),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "3", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0x95, 0x37, 0x35),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xC0, 0x50, 0x4D),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "4", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0x75, 0x92, 0x3C),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0x9B, 0xBB, 0x59),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "5", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0x60, 0x49, 0x7B),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0x80, 0x64, 0xA2),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "6", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0x31, 0x84, 0x9B),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0x4B, 0xAC, 0xC6),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "7", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xE4, 0x6D, 0x0A),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xF7, 0x96, 0x46),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.White
                });
                // Dark 8 to 11 switch to black text and reuse the background pairs of Medium 8, 9,
                // 11 and 13, in that order. Their lines stay transparent.
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "8", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xA5, 0xA5, 0xA5),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xD8, 0xD8, 0xD8),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "9", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xB8, 0xCC, 0xE4),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xDB, 0xE5, 0xF1),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "10", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xD7, 0xE4, 0xBC),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xEA, 0xF1, 0xDD),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.Black
                });
                _map.Add(Properties.Resources.Ribbon_Home_Styles_AlternatingRow + Properties.Resources.Ribbon_Home_Styles_AlternatingRow_Dark + "11", new TableStyleColors()
                {
                    BackgroundOfRow1 = Color.FromArgb(0xFF, 0xB6, 0xDD, 0xE8),
                    BackgroundOfRow2 = Color.FromArgb(0xFF, 0xDB, 0xEE, 0xF3),
                    HGridLineOfGrid = Colors.Transparent,
                    VGridLineOfGrid = Colors.Transparent,
                    VGridLineOfCell = Colors.Transparent,
                    TextColor = Colors.Black
                });
            }
            // Same instance on every call, so a color set changed through the returned map changes
            // for every later caller too.
            return _map;
        }

        /// <summary>
        /// Fill for the first of the two alternating rows; every entry assigns it.
        /// </summary>
        public Color? BackgroundOfRow1 { get; set; }

        /// <summary>
        /// Fill for the second row. It is white in Light 1 to 14 and Medium 1 to 7, and a second
        /// tint in all other entries.
        /// </summary>
        public Color? BackgroundOfRow2 { get; set; }

        /// <summary>
        /// Horizontal grid-line color; every entry assigns it, and it is Colors.Transparent in all
        /// Dark entries.
        /// </summary>
        public Color? HGridLineOfGrid { get; set; }

        /// <summary>
        /// Vertical grid-line color; every entry assigns it. In Light 1 to 7 and Medium 1 to 7 it
        /// equals BackgroundOfRow1.
        /// </summary>
        public Color? VGridLineOfGrid { get; set; }

        /// <summary>
        /// Null in Light 1 to 7 and Medium 1 to 7, because their initializers never assign it. Code
        /// that reads it must handle a missing value, which is different from the Transparent value
        /// used in the Dark entries.
        /// </summary>
        public Color? VGridLineOfCell { get; set; }

        /// <summary>
        /// Every entry assigns it. It is white only in Dark 1 to 7, a per-entry color in Light 2 to
        /// 7, and black everywhere else.
        /// </summary>
        public Color? TextColor { get; set; }
    }

    /// <summary>
    /// Common shape for items that carry a command and a parameter. RuleItem implements it;
    /// AlternatingRowStyle has a Command property but does not implement it.
    /// </summary>
    internal interface ICommandItem
    {
        /// <summary>
        /// Command tied to the item; the implementation shown here stores it and does not invoke
        /// it.
        /// </summary>
        ICommand Command { get; set; }

        /// <summary>
        /// Parameter paired with Command. It is typed object, so any value, including null, can be
        /// stored.
        /// </summary>
        object Tag { get; set; }
    }
}
