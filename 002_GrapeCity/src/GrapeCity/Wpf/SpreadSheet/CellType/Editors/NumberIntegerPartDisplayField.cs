/*
 * Shows the integer part of a number's value as read-only text, with a minimum digit count, a
 * group separator character and configurable group sizes. UpdateDisplay rounds the value to the
 * decimal part's digit count, keeps the absolute integer portion and inserts separators. It reruns
 * whenever GroupSeparator, MinDigits or the group sizes change. Group sizes are held twice: as a
 * checked int array used for formatting, and as an observable IntegerItem collection for editing.
 * Changes to the collection are filtered and pushed into the array under a shared lock, and all
 * settings round-trip through XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using GrapeCity.Windows.Text;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Represents the integer part of the <see cref="NumberDisplayField"/>
    /// </summary>
    [DesignTimeVisible( false )]
    public class NumberIntegerPartDisplayField : NumberDisplayField, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Identifies the <see cref="GroupSeparator"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupSeparatorProperty;

        /// <summary>
        /// Identifies the <see cref="MinDigits"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDigitsProperty;

        /// <summary>
        /// The checked sizes used for formatting; they start as the culture's sizes and are
        /// replaced only through the GroupSizeValues setter.
        /// </summary>
        private int[] _GroupSizes;
        /// <summary>
        /// Guards the lazy creation and swapping of groupSizeItems and the rebuilding of the array
        /// from it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// False while groupSizeItems is being rebuilt or swapped; the getter enters its locked
        /// block when this is false or the collection is null.
        /// </summary>
        private bool _IsLoaded;
        /// <summary>
        /// The editable mirror of the sizes; its CollectionChanged is wired to GroupLstChanged so
        /// that edits reach _GroupSizes.
        /// </summary>
        internal ObservableCollection<IntegerItem> groupSizeItems;
        /// <summary>
        /// Backing delegate for the explicitly implemented INotifyPropertyChanged event; only the
        /// GroupSizes setter raises it.
        /// </summary>
        private PropertyChangedEventHandler PropertyChanged;
        #endregion


        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberIntegerPartDisplayField"/> class.
        /// </summary>
        public NumberIntegerPartDisplayField()
        {
            _GroupSizes = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSizes;
        }

        /// <summary>
        /// Registers both properties, and a change to either reruns UpdateDisplay. The default
        /// separator is the first character of the base class culture's group separator, and
        /// MinDigits defaults to 1.
        /// </summary>
        static NumberIntegerPartDisplayField()
        {
            NumberDisplayField.EnsureClassRegistered();
            var ownerType = typeof(NumberIntegerPartDisplayField);

            {
                GroupSeparatorProperty = DependencyProperty.Register(
                    nameof(GroupSeparator),
                    typeof( char ),
                    ownerType,
                    new FrameworkPropertyMetadata(
                        NumberDisplayField._Culture.NumberGroupSeparator[ 0 ],
                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                        OnGroupSeparatorPropertyChanged ),
                    OnGroupSeparatorValidate );

                MinDigitsProperty = DependencyProperty.Register(
                    nameof(MinDigits),
                    typeof( int ),
                    ownerType,
                    new FrameworkPropertyMetadata(
                        1,
                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                        OnMinDigitsPropertyChanged,
                        OnMinDigitsCoerce ),
                    OnMinDigitsValidate );
            }
        }

        /// <summary>
        /// Rejects null, any digit or sign, and any excluded format character. Unlike the decimal
        /// separator check, '\0' is not refused explicitly here; the decimal separator field and
        /// ReadXml both assign it to mean no separator.
        /// </summary>
        private static bool OnGroupSeparatorValidate( object value )
        {
            if ( value == null || !SignedNumericEditor.HasNoCommonChars( "0123456789+-", value.ToString() ) || value.ToString().IndexOfAny( ExcludedCharacters.FormatExceptionChar.ToArray() ) != -1 )
                return false;
            return true;
        }

        private static void OnGroupSeparatorPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var o = d as NumberIntegerPartDisplayField;
            if( o != null )
                o.UpdateDisplay();
        }

        private static void OnMinDigitsPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var o = d as NumberIntegerPartDisplayField;
            if ( o != null )
                o.UpdateDisplay();
        }

        private static object OnMinDigitsCoerce( DependencyObject d, object baseValue )
        {
            // Maps null to 0 and keeps any other value as given.
            if( baseValue == null ) return 0;
            return baseValue;
        }

        private static bool OnMinDigitsValidate( object value )
        {
            // Negative counts fail, so WPF throws when one is set. Zero is allowed and lets a zero
            // integer part show as empty.
            if( (int)value < 0 ) return false;
            return true;
        }

        /// <summary>
        /// Example: -9.996 with a decimal part of MaxDigits 2 rounds away from zero to -10.00, then
        /// is truncated and made positive as 10, giving "10" before grouping. A value of 0 becomes
        /// "0", is trimmed to "", and PadLeft restores "0" when MinDigits is 1; with MinDigits 0 it
        /// stays "". No value or no number field gives empty text.
        /// </summary>
        internal override void UpdateDisplay()
        {
            decimal? n;
            if ( _NumberField == null )
                n = null;
            else
                n = _NumberField.Value;

            if( n != null )
            {
                // Rounding uses the decimal part's digit count, so a carry from the fraction, as
                // in 9.996 to 10.00, reaches the integer part; with no decimal part field it
                // rounds to a whole number.
                var decimalField = ( _NumberField.UiScope as GcNumber ).DisplayFields.GetField<NumberDecimalPartDisplayField>();
                decimal rd = decimal.Round( ( decimal )n, decimalField == null ? 0 : decimalField.MaxDigits, MidpointRounding.AwayFromZero );
                //  Retains Culture setting.
                string nStr = Math.Abs(decimal.Truncate(rd)).ToString(CultureInfo.CurrentCulture).TrimStart('0').PadLeft(MinDigits, '0');

                // Leading zeros are trimmed before padding so that MinDigits alone decides them;
                // separators are then inserted using the current sizes and separator.
                DisplayText = SignedNumericEditor.InsertGroupSeparators( nStr, GroupSizeValues, GroupSeparator );
            }
            else
            {
                DisplayText = string.Empty;
            }
        }
#endregion


#region Properties
        /// <summary>
        /// Gets or sets the character to separate integer digits.
        /// </summary>
        public char GroupSeparator
        {
            get { return (char)GetValue( GroupSeparatorProperty ); }
            set { SetValue( GroupSeparatorProperty, value ); }
        }

        /// <summary>
        /// Gets the groupSizes.
        /// </summary>
        public ObservableCollection<IntegerItem> GroupSizes
        {
            get
            {
                // Only a null collection is built inside the lock: from GroupSizeValues when an
                // editor is attached, from the culture in design mode, or otherwise empty. It is
                // subscribed to GroupLstChanged before being published.
                if (!_IsLoaded || groupSizeItems == null)
                {
                    lock (_lock)
                    {
                        if (groupSizeItems == null)
                        {
                            _IsLoaded = false;
                            var list = new ObservableCollection<IntegerItem>();
                            if (GroupSizeValues != null)
                            {
                                foreach (int item in GroupSizeValues)
                                {
                                    list.Add( ( IntegerItem )item );
                                }
                            }
                            else if ( DesignerProperties.GetIsInDesignMode( this ) )
                            {
                                int[] sz = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSizes;
                                for (int i = 0; i < sz.Length; i++)
                                {
                                    list.Add( new IntegerItem( sz[ i ] ) );
                                }
                            }

                            list.CollectionChanged += GroupLstChanged;
                            groupSizeItems = list;
                            _IsLoaded = true;
                        }
                    }

                }
                return groupSizeItems;
            }

            set
            {
                // Null throws, and assigning the current instance does nothing. A new collection
                // is filtered and stored through GroupSizeValues, which can throw
                // ArgumentException. It then replaces the old collection, the handler is moved
                // over, and a GroupSizes change is announced.
                if (value == null) throw new ArgumentNullException( "value" );

                if (value != groupSizeItems)
                {
                    lock (_lock)
                    {
                        _IsLoaded = false;

                        var cnt = value.Count;
                        var lst = new List<int>(cnt);
                        for (int i = 0; i < cnt; i++)
                        {
                            var value_j = (int)value[i];
                            // Drops zeros except in the last position; for example {3,0,2,0}
                            // becomes {3,2,0}.
                            if ((value_j == 0 && i != cnt -1) == false)
                            {
                                lst.Add(value_j);
                            }
                        }
                        GroupSizeValues = lst.ToArray();
                        if (groupSizeItems != null)
                        {
                            groupSizeItems.CollectionChanged -= GroupLstChanged;
                            groupSizeItems = null;
                        }
                        groupSizeItems = value;
                        groupSizeItems.CollectionChanged += GroupLstChanged;
                        _IsLoaded = true;
                    }

                    if (PropertyChanged != null)
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("GroupSizes"));
                }
            }
        }

        /// <summary>
        /// Runs on every add, remove or replace in the collection and rebuilds the array with the
        /// same zero filter. An out-of-range item makes the GroupSizeValues setter throw from
        /// inside the collection change.
        /// </summary>
        void GroupLstChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            lock (_lock)
            {
                _IsLoaded = false;
                //Gour pour ignorer les items dont value=0
                var cnt = groupSizeItems.Count;
                var lst = new List<int>(cnt);
                for (int i = 0; i < cnt; i++)
                {
                    var value_i = (int)groupSizeItems[i];
                    if ((value_i == 0 && i != cnt - 1) == false)
                    {
                        lst.Add((int)groupSizeItems[i]);
                    }
                }
                GroupSizeValues = lst.ToArray();
                _IsLoaded = true;
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The explicit implementation routes subscribers to the private delegate.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                this.PropertyChanged += value;
            }
            remove
            {
                this.PropertyChanged -= value;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the integer group sizes.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">value is null.</exception>
        /// <exception cref="System.ArgumentException">GroupSizes consists of size items. Each size item must be integer from 1 to 9.</exception>
        internal int[] GroupSizeValues
        {
            get
            {
                // Returns a copy so callers cannot alter the stored sizes, and returns null while
                // no editor is attached.
                if( Editor != null )
                    return (int[])_GroupSizes.Clone();
                else
                    return null;
            }
            set
            {
                // Each size must be 1 to 9, except that the last one may be 0. For example {3,2,0}
                // is accepted, while {3,0,2} or {10} throws. The input is cloned before checking,
                // so later changes to the caller's array do not reach the stored sizes; the
                // display is refreshed after storing.
                if (value == null) throw new ArgumentNullException( "value" );

                var clone = (int[])value.Clone();

                for( int i = 0; i < clone.Length; i++ )
                {
                    if( clone[ i ] < 1 )
                    {
                        if( i != clone.Length - 1 || clone[ i ] != 0 )
                        {
                            throw new ArgumentException( SR.GetString( "IntegerPartEntry.GroupSizes" ) );
                        }
                    }

                    if( clone[ i ] > 9 ) throw new ArgumentException( SR.GetString( "IntegerPartEntry.GroupSizes" ) );
                }

                _GroupSizes = clone;

                UpdateDisplay();
            }
        }

        /// <summary>
        /// Gets or sets the minimize number of integer part entry to display.
        /// </summary>
        public int MinDigits
        {
            get { return ( int )GetValue( MinDigitsProperty ); }
            set { SetValue( MinDigitsProperty, value ); }
        }

        internal decimal? Value
        {
            // The absolute integer portion of the owning number's value, without rounding: -12.9
            // gives 12. It is null when the value is null, and it needs _NumberField to be set.
            get
            {
                var value = _NumberField.Value;
                if ( value != null )
                {
                    return Math.Abs( decimal.Truncate( ( decimal )value ) );
                }
                else
                    return null;
            }
        }

        #endregion

        internal override bool ShowsValue
        {
            get
            {
                // This field always reports that it shows part of the value.
                return true;
            }
        }


        /// <summary>
        /// Builds a collection from the current culture's sizes, returning null instead of an empty
        /// collection when the culture reports none.
        /// </summary>
        private ObservableCollection<IntegerItem> CreateDefaultGroupsizes()
        {
            int[] sz = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSizes;
            ObservableCollection<IntegerItem> list = null;

            if( sz != null && sz.Length > 0 )
            {
                list = new ObservableCollection<IntegerItem>();
                for( int i = 0; i < sz.Length; i++ )
                {
                    list.Add( new IntegerItem( sz[ i ] ) );
                }
            }
            return list;
        }

        #region serialize 

        internal const string IntegerPartTagName = "NumberIntegerPartDisplayField";

        internal override void WriteXml( XmlWriter writer )
        {
            // MinDigits is written in invariant culture, and a '\0' separator is written as an
            // empty attribute, which ReadXml maps back to '\0'. Reading GroupSizes here may create
            // the collection lazily; sizes are written only when there is at least one.
            writer.WriteStartElement( IntegerPartTagName );
            writer.WriteAttributeString( "MinDigits", MinDigits.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "GroupSeparator", GroupSeparator == '\0' ? string.Empty : GroupSeparator.ToString() );
            if( GroupSizes.Count != 0 )
                writer.WriteAttributeString( "GroupSizes", FormatGroupSizes( GroupSizes ) );
            writer.WriteEndElement();
        }

        /// <summary>
        /// Sizes are joined with commas, and an item with no value is skipped. For
        /// example, {3, empty, 2} becomes "3,2".
        /// </summary>
        internal static string FormatGroupSizes( ObservableCollection<IntegerItem> groupSizes )
        {
            StringBuilder builder = new StringBuilder();
            foreach( var item in groupSizes )
            {
                if( !item.HasValue )
                    continue;
                builder.Append( item.Value.ToString( CultureInfo.InvariantCulture ) );
                builder.Append( ',' );
            }

            // Removes the trailing comma left by the loop; an empty collection gives "".
            if( builder.Length > 0 )
                builder.Length -= 1;

            return builder.ToString();
        }

        /// <summary>
        /// Clears the target, then reads comma-separated integers left to right. For "3,2", the
        /// first comma is at index + 1, so '3' is converted alone; from index 2 no comma remains,
        /// so the end at 3 closes the token and "2" is parsed; index then becomes 4 and the loop
        /// stops. An empty token, as in "3,,2", reaches int.Parse as "" and throws FormatException.
        /// </summary>
        internal static void ParseGroupSizes( ObservableCollection<IntegerItem> groupSizes, string groupSizesString )
        {
            groupSizes.Clear();
            if( !string.IsNullOrEmpty( groupSizesString ) )
            {
                var index = 0;
                var totalLength = groupSizesString.Length;
                do
                {
                    var subIndex = groupSizesString.IndexOf( ',', index );
                    if( subIndex < 0 )
                    {
                        // Reach to last
                        subIndex = groupSizesString.Length;
                    }
                    if( subIndex == index + 1 )
                    {
                        groupSizes.Add( new IntegerItem( Convert.ToInt32( groupSizesString[ index ].ToString() ) ) );
                    }
                    else
                    {
                        groupSizes.Add( new IntegerItem( int.Parse( groupSizesString.Substring( index, subIndex - index ) ) ) );
                    }
                    index = subIndex + 1;
                }
                while( index < totalLength );
            }
        }

        /// <summary>
        /// Unknown attributes are ignored. GroupSizes are parsed into the live collection, so the
        /// clear and each add fire GroupLstChanged, briefly storing an empty array and then
        /// re-checking the sizes as each one arrives.
        /// </summary>
        internal override void ReadXml( XmlReader reader )
        {
            if( reader.MoveToFirstAttribute() )
            {
                do
                {
                    switch( reader.Name )
                    {
                        case "MinDigits":
                            MinDigits = int.Parse( reader.Value );
                            break;
                        case "GroupSeparator":
                            GroupSeparator = reader.Value.Length == 0 ? '\0' : reader.Value[ 0 ];
                            break;
                        case "GroupSizes":
                            ParseGroupSizes( GroupSizes, reader.Value );
                            break;
                    }
                }
                while( reader.MoveToNextAttribute() );
            }
        }

        #endregion
    }
}
