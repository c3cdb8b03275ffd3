/*
 * Shows a number editor's decimal separator as a field that cannot be typed into. The
 * DecimalSeparator dependency property is checked when set. Its change callback pushes the
 * character into the separator segment through an editor operation. Before an editor exists, the
 * callback instead stores the character as a pending value, which RefreshSeparator replays later.
 * OnAttached seeds the segment once an editor is present, and each change also clears a matching
 * group separator on the integer part field. While the decimal part is taking input, the text,
 * extra-length and selection logic show the separator even when its segment is empty.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using GrapeCity.Windows.Text;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Decimal separator of the number field.
    /// </summary>
    [DesignTimeVisible(false)]
    public class NumberDecimalSeparatorField : NumberField
    {
        /// <summary>
        /// Identifies the <see cref="DecimalSeparator"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DecimalSeparatorProperty;

        /// <summary>
        /// The cast yields null when Segment is not a DecimalSeparatorSegment. Segment itself is
        /// null until an editor is attached, so any use of this property needs an attached editor.
        /// </summary>
        internal DecimalSeparatorSegment SeparatorSegment
        {
            get { return Segment as DecimalSeparatorSegment; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberDecimalSeparatorField"/> class.
        /// </summary>
        public NumberDecimalSeparatorField()
        {
        }

        /// <summary>
        /// Gets or sets the character used as the decimal separator.
        /// </summary>
        public char DecimalSeparator
        {
            get { return (char)GetValue( DecimalSeparatorProperty ); }
            set { SetValue( DecimalSeparatorProperty, value ); }
        }

        /// <summary>
        /// Registers the property and overrides base metadata so this field counts as a region,
        /// keeps its actual length equal to its input text length, and shows no placeholder when
        /// empty. The default separator is the first character of the culture's decimal separator
        /// on the thread that first touches this type.
        /// </summary>
        static NumberDecimalSeparatorField()
        {
            NumberField.EnsureClassRegistered();
            var ownerType = typeof(NumberDecimalSeparatorField);

            {
                DecimalSeparatorProperty = DependencyProperty.Register(
                    nameof(DecimalSeparator),
                    typeof( char ),
                    ownerType,
                    new FrameworkPropertyMetadata(
                        Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[ 0 ],
                        FrameworkPropertyMetadataOptions.NotDataBindable,
                        OnDecimalSeparatorPropertyChanged,
                        OnDecimalSeparatorCoerce ),
                    OnDecimalSeparatorValidate );

                Field.IsEnsureActualLengthEqualsInputTextLengthProperty.OverrideMetadata( ownerType, new PropertyMetadata( true ) );
                Field.IsRegionProperty.OverrideMetadata( ownerType, new PropertyMetadata( true ) );
                Field.IsShowingPlaceholderWhenNoInputProperty.OverrideMetadata( ownerType, new PropertyMetadata( false ) );
            }

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( ownerType ) );
        }

        /// <summary>
        /// Passes the value through unchanged; all filtering happens in the validate callback.
        /// </summary>
        private static object OnDecimalSeparatorCoerce( DependencyObject d, object baseValue )
        {
            return baseValue;
        }

        /// <summary>
        /// Rejects the null character, any character in the excluded format set, and any digit or
        /// sign, since HasNoCommonChars is false when the candidate shares a character with
        /// "0123456789+-". For example ',' passes while '5' or '-' fails, and a failed validation
        /// makes WPF throw from SetValue.
        /// </summary>
        private static bool OnDecimalSeparatorValidate( object value )
        {
            var result = (char)value;
            if( value == null || object.Equals( result, '\0' ) || ExcludedCharacters.FormatExceptionChar.Contains( result ) || !SignedNumericEditor.HasNoCommonChars( "0123456789+-", result.ToString() ) ) return false;
            return true;
        }

        /// <summary>
        /// With an editor, the change runs as an editor operation that calls ApplySeparator.
        /// Without one, the value is kept as pending so RefreshSeparator can replay it after
        /// attachment.
        /// </summary>
        private static void OnDecimalSeparatorPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var o = d as NumberDecimalSeparatorField;

            if (o != null)
            {
                var value = (char)e.NewValue;
                if (o._Editor != null)
                {
                    o._Editor.Execute( new OperationCallback(
                        (target, context) =>
                        {
                            o.ApplySeparator(value);
                        }), false, true, false );
                }
                else
                {
                    o.StorePendingValue( DecimalSeparatorProperty, value );
                }
            }

            // Keeps the two separators distinct: if the integer part's group separator equals the
            // new decimal separator, the group separator is set to '\0'.
            if( o._NumberField != null )
            {
                var fields = o._NumberField.Fields as NumberFieldCollection;

                if( fields != null )
                {
                    var field = fields.GetField<NumberIntegerPartField>();
                    if( field != null )
                    {
                        if( field.GroupSeparator == o.DecimalSeparator )
                            field.GroupSeparator = '\0';
                    }
                }
            }
        }

        /// <summary>
        /// Writes the character into the segment, then invalidates the text host so it redraws. An
        /// ArgumentException from the segment is rethrown with a localized message naming the
        /// character and the property.
        /// </summary>
        internal void ApplySeparator( char separator )
        {
            try
            {
                SeparatorSegment.DecimalSeparator = separator;
                _NumberField.TextHost.Invalidate();
            }
            catch( ArgumentException )
            {
                throw new ArgumentException( SR.GetString( "FormatException.ConvertInvalidPrimitive", separator, "DecimalSeparator" ) );
            }
        }

        /// <summary>
        /// With no local value, the culture current at attach time is used, so a culture change
        /// after type load is picked up here; otherwise the property value is applied.
        /// </summary>
        private void InitializeSeparator( ActionTarget target, OperationContext context )
        {
            try
            {
                if( !HasLocalValue( DecimalSeparatorProperty ) )
                    SeparatorSegment.DecimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[ 0 ];
                else
                    SeparatorSegment.DecimalSeparator = DecimalSeparator;
            }
            catch( ArgumentException )
            {
                throw new ArgumentException( SR.GetString( "FormatException.ConvertInvalidPrimitive", DecimalSeparator, "DecimalSeparator" ) );
            }
        }

        /// <summary>
        /// After the base attach, seeds the segment using the same Execute flags as the change
        /// callback; with no editor, nothing is seeded here.
        /// </summary>
        internal override void OnAttached()
        {
            base.OnAttached();
            if (_Editor != null)
            {
                _Editor.Execute( new OperationCallback( InitializeSeparator ), false, true, false );
            }
        }

        internal string DecimalSeparatorText
        {
            get { return DecimalSeparator.ToString(); }
        }

        /// <summary>
        /// True only when all of these hold: the number field shows placeholders, its UI scope is
        /// active, the fraction part allows at least one digit, and the field at position 3 is a
        /// decimal part field with text input active. A fraction MaxDigits of 0 always gives false.
        /// </summary>
        internal override bool IsSeparatorActive
        {
            get
            {
                if ( this._NumberField != null && this._NumberField.IsShowPlaceholder && this._NumberField.UiScope.IsActive )
                {
                    if ( this.SeparatorSegment.Owner.FractionPart.MaxDigits <= 0 )
                        return false;

                    var decimalField = this._NumberField.Fields[3] as NumberDecimalPartField;
                    if (decimalField != null && decimalField.IsTextInputActive)
                        return true;
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the text of the decimal separator segment.
        /// </summary>
        /// <value>
        /// The separator, or an empty string when no decimal part is shown.
        /// </value>
        internal string VisibleSeparatorText
        {
            get
            {
                // Shows the separator when the segment marks the decimal point as shown, or when
                // the decimal part already displays text; an empty decimal part with no point
                // shown yields "".
                if (SeparatorSegment.DecimalPointShown)
                {
                    return DecimalSeparator.ToString();
                }
                else
                {
                    var decimalPart = _NumberField.GetField(NumberFieldIndex.DecimalPart) as NumberDecimalPartField;
                    if (!string.IsNullOrEmpty(decimalPart.DisplayText))
                    {
                        return DecimalSeparator.ToString();
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the length by which the shown separator text exceeds the field text.
        /// </summary>
        internal override int ExtraTextLength
        {
            get
            {
                // Example: with the separator active, visible text "." of length 1, an empty
                // segment and Text "", this returns 1. In every other case the base rule applies.
                if( IsSeparatorActive && VisibleSeparatorText != null && VisibleSeparatorText.Length > Segment.CurrentLength )
                    return VisibleSeparatorText.Length - Text.Length;
                return base.ExtraTextLength;
            }
        }

        internal override ISegment Segment
        {
            get
            {
                // Returns the cell's separator segment only while an editor is attached;
                // SeparatorSegment and the CurrentLength checks depend on this.
                if( Editor != null ) return _Cell.Separator;
                else return null;
            }
        }

        internal override bool IsInputable
        {
            get
            {
                // The separator is set only through DecimalSeparator, never by typing.
                return false;
            }
        }

        internal override void RefreshSeparator()
        {
            base.RefreshSeparator();

            // SetValue is used when the pending value differs from the current one. When they are
            // equal, WPF would not raise the change callback, so it is called directly to push the
            // value into the segment.
            if( TryGetPendingValue( DecimalSeparatorProperty, out object d ) )
            {
                var val = (char)d;
                if (val != DecimalSeparator)
                {
                    SetValue(DecimalSeparatorProperty, d);
                }
                else
                {
                    OnDecimalSeparatorPropertyChanged(this, new DependencyPropertyChangedEventArgs( DecimalSeparatorProperty, DecimalSeparator, d ) );
                }
            }
        }

        /// <summary>
        /// Creates the visual state.
        /// </summary>
        /// <returns></returns>
        internal override CellEditorVisual CreateState()
        {
            return new DecimalSeparatorState(this );
        }

        #region text

        internal override void UpdateText()
        {
            string lastDisplayText = DisplayText;
            // An active separator replaces the base text. If the resulting text is unchanged, the
            // parent field, when present, is refreshed.
            if( IsSeparatorActive && this._NumberField.UiScope.IsActive )
                DisplayText = VisibleSeparatorText;
            else
                base.UpdateText();

            if( DisplayText == lastDisplayText && _ParentField != null ) _ParentField.Refresh();
        }

        internal override string GetDisplayText( string text )
        {
            if( IsSeparatorActive )
                return VisibleSeparatorText;

            // With no active separator, any selection makes the displayed text empty.
            if ( SelectionLength > 0 )
                return string.Empty;
            else
                return base.GetDisplayText( text );
        }

        internal override void UpdateSelectionRanges()
        {
            // Ranges are rebuilt from empty on each call. With an active separator, the whole
            // display text becomes one range when the segment is empty, or when IME composition
            // runs with a selection.
            _SelectionRanges.Clear();

            if (IsSeparatorActive )
            {
                if( Segment.CurrentLength == 0 || Editor.IsInIMEProcessing && SelectionLength > 0 )
                    _SelectionRanges.Add( new DisplayTextRun( 0, DisplayText.Length ) );
            }
        }

        #endregion

        #region serialize
        internal const string DecimalSeparatorFieldTagName = "NumberDecimalSeparatorField";

        internal override void WriteXml( XmlWriter writer )
        {
            writer.WriteStartElement( DecimalSeparatorFieldTagName );
            // The attribute is written only when IsValueNotEqualDefault holds for the property, so
            // an unchanged default yields an empty element.
            if( IsValueNotEqualDefault( DecimalSeparatorProperty ) )
                writer.WriteAttributeString( "DecimalSeparator", DecimalSeparator.ToString() );
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads only the DecimalSeparator attribute, taking its first character; the assignment
        /// runs the validate and change callbacks like any other set, and other attributes are
        /// skipped.
        /// </summary>
        internal override void ReadXml( XmlReader reader )
        {
            if( reader.MoveToFirstAttribute() )
            {
                do
                {
                    string p = reader.Name;
                    if( p == "DecimalSeparator" )
                    {
                        DecimalSeparator = reader.Value[ 0 ];
                    }
                }
                while( reader.MoveToNextAttribute() );
            }
        }

        #endregion
    }
}
