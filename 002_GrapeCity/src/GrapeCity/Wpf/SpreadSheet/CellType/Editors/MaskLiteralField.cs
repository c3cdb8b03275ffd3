/*
 * Represents a fixed literal inside a mask that takes no input. A LiteralSegment holds the
 * literal, and the Text dependency property is kept in step with that segment. Text defaults to a
 * single space. CoerceInput turns null, empty, or any string containing one of
 * ExcludedCharacters.Characters into a space. Every property change goes through
 * OnPropertyChanged, which re-coerces values that have fallen back to their default and passes the
 * new value to SetText unless _isSettingText is set. WriteXml and ReadXml round-trip only the Text
 * attribute.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// This class represents a formatting string used in <see cref="GcMask"/> objects.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class MaskLiteralField : MaskField
    {
        /// <summary>
        /// Segment returns this; each constructor creates it, and SyncSegmentText copies its Text
        /// into ActualText.
        /// </summary>
        private LiteralSegment _segment;
        /// <summary>
        /// While true, CoerceInput ignores the incoming value and returns the segment's current
        /// text.
        /// </summary>
        private bool _isCoercingFromSegment;

        #region Static members
        /// <summary>
        /// Runs the shared MaskField initialization first, then overrides metadata for this type
        /// only.
        /// </summary>
        static MaskLiteralField()
        {
            MaskField.StaticInitialize();

            Type type = typeof(MaskLiteralField);
            // Per-type defaults: false for the direction reading order flag, true for the vertical
            // text reading order and font properties flags.
            Field.IsInheritingDirectionReadingOrderPropertyOverridable.OverrideMetadata(type, new PropertyMetadata(false));
            Field.IsInheritingVerticalTextReadingOrderPropertyOverridable.OverrideMetadata(type, new PropertyMetadata(true));
            Field.IsInheritingFontPropertiesPropertyOverridable.OverrideMetadata(type, new PropertyMetadata(true));

            // A single space is the default Text, the same value the default constructor's segment
            // holds and CoerceInput falls back to.
            TextProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(" "));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskLiteralField"/> class.
        /// </summary>
        public MaskLiteralField()
        {
            // _isSettingText is raised around CoerceValue so that OnPropertyChanged does not call
            // SetText while Text is coerced to its default.
            _segment = new LiteralSegment(" ");
            _isSettingText = true;
            CoerceValue(TextProperty);
            _isSettingText = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskLiteralField"/> class.
        /// </summary>
        /// <param name="literalText">An on-screen formatting literal.</param>
        public MaskLiteralField(string literalText)
        {
            // Null and empty are rejected here, whereas CoerceInput would silently turn them into
            // a space.
            if (literalText == null)
            {
                throw new ArgumentNullException("literalText");
            }

            if (literalText == string.Empty)
            {
                throw new ArgumentException(SR.GetString("MaskLiteralField.LiteralText"), "literalText");
            }

            // Coercion runs before the segment is built, so segment and Text hold the same value;
            // for example, a literal containing an excluded character becomes " " in both.
            literalText = CoerceInput(literalText) as string;
            _segment = new LiteralSegment(literalText);
            // This assignment raises OnPropertyChanged, which passes the value to SetText unless
            // _isSettingText is set.
            Text = literalText;
        }

        #endregion

        #region CellType Item override methods

        /// <summary>
        /// Always false: a literal is never an input position.
        /// </summary>
        internal override bool IsInputable
        {
            get { return false; }
        }

        #endregion

        #region MaskField override properties

        internal override ISegment Segment
        {
            get
            {
                return _segment;
            }
        }

        private bool IsCoercingFromSegment
        {
            get
            {
                return _isCoercingFromSegment;
            }
            set
            {
                _isCoercingFromSegment = value;
            }
        }

        #endregion

        #region MaskField override methods

        /// <summary>
        /// Handles a change of a dependency property value.
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
        internal override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Runs for every changed property, before the coercion and text steps below.
            UpdateToPropertyFlags();

            // When the value now comes from the property default (for example after ClearValue)
            // and text is not already being updated, the property is coerced again so it settles
            // on a valid value.
            if (DependencyPropertyHelper.GetValueSource(this, e.Property).BaseValueSource == BaseValueSource.Default
                && !IsUpdatingText)
            {
                // Reset to valid string
                CoerceValue(e.Property);
            }

            // The new value is cast to string and passed to SetText; any exception from the cast
            // or from SetText is caught, and the text becomes a single space.
            if (!_isSettingText)
            {
                try
                {
                    SetText((string)e.NewValue);
                }
                catch
                {
                    SetText(" ");
                }
            }
        }

        #endregion

        #region CellType Item methods

        /// <summary>
        /// Examples: "AB" is returned unchanged; null, "" or a string containing any character of
        /// ExcludedCharacters.Characters returns " ".
        /// </summary>
        internal override object CoerceInput(object value)
        {
            if (IsCoercingFromSegment)
            {
                return Segment.Text;
            }

            string text = value as string;
            if (string.IsNullOrEmpty(text) || text.IndexOfAny(ExcludedCharacters.Characters.ToArray()) != -1)
            {
                return " ";
            }
            return value;
        }

        /// <summary>
        /// Assigns ActualText only when it differs from the segment text, so matching values cause
        /// no update.
        /// </summary>
        internal override void SyncSegmentText()
        {
            if (ActualText != Segment.Text)
            {
                ActualText = Segment.Text;
            }
        }

        #endregion

        #region XmlSerializable Members

        /// <summary>
        /// Text is written only when ShouldSerializeProperty allows it, so an element with no
        /// attribute means Text keeps its default on read.
        /// </summary>
        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("MaskLiteralField");

            if (ShouldSerializeProperty(TextProperty))
                writer.WriteAttributeString("Text", this.Text);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Walks every attribute of the current element and ignores unknown names; Text is assigned
        /// through the property, so coercion and OnPropertyChanged both apply.
        /// </summary>
        internal override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Text":
                            this.Text = reader.Value;
                            break;

                        default:
                            break;
                    }
                } while (reader.MoveToNextAttribute());
            }
        }

        #endregion
    }
}
