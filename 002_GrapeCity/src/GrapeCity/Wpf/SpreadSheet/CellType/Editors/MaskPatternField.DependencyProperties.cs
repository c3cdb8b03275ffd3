/*
 * Declares MaskPatternField's AutoConvert, MaxLength, MinLength, Pattern and PromptChar
 * properties, together with their static validate, coerce and change callbacks. Each change
 * callback copies the new value into the field's segment. When an EditHost exists, the copy runs
 * inside EditHost.Execute, and for the length and Pattern properties the displayed text is
 * refreshed there too. Without a host, the segment is set directly. Lengths are validated to
 * 0..ushort.MaxValue, and MaxLength is coerced up to at least the larger of MinLength and the
 * segment's MinimumLength. While _isSettingText is set and an editor exists, unset AutoConvert and
 * default PromptChar take the editor's segment values.
 */
using System.Linq;
using System.Windows;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Text.Filters;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    partial class MaskPatternField
    {
        /// <summary>
        /// Assigned in the static constructor in MaskPatternField.cs; all five stay null until it
        /// runs.
        /// </summary>
        public static readonly DependencyProperty AutoConvertProperty;
        public static readonly DependencyProperty MaxLengthProperty;
        public static readonly DependencyProperty MinLengthProperty;
        public static readonly DependencyProperty PatternProperty;
        public static readonly DependencyProperty PromptCharProperty;

        /// <summary>
        /// AutoConvertAllowed is opened to true around the assignment, then set from IsLocal of the
        /// value source. The same sequence is used with and without an edit host.
        /// </summary>
        private static void AutoConvertPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Captured outside the callback, so the operation run by Execute uses the value source
            // in effect when the property changed.
            BaseValueSource valueSource = DependencyPropertyHelper.GetValueSource(d, e.Property).BaseValueSource;
            if (d is MaskPatternField mask)
            {
                if (mask.EditHost != null)
                {
                    mask.EditHost.Execute(new OperationCallback((target, context) =>
                    {
                        mask._segment.AutoConvertAllowed = true;
                        mask._segment.AutoConvert = (bool)e.NewValue;
                        mask._segment.AutoConvertAllowed = IsLocal(valueSource);
                    }), false, true, false);
                }
                else
                {
                    mask._segment.AutoConvertAllowed = true;
                    mask._segment.AutoConvert = (bool)e.NewValue;
                    mask._segment.AutoConvertAllowed = IsLocal(valueSource);
                }
            }
        }
        
        /// <summary>
        /// With a host, the segment's MaxLength and the displayed text change in one Execute
        /// operation.
        /// </summary>
        private static void MaxLengthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskPatternField mask)
            {
                if (mask.EditHost != null)
                {
                    // When an edit host exists, the change goes through Execute so the
                    // displayed text is updated in the same operation.
                    mask.EditHost.Execute(new OperationCallback((target, context) =>
                    {
                        mask._segment.MaxLength = (int)e.NewValue;
                        ((FieldEditHost)target).UpdateDisplayedText();
                    }), false, true, false);
                }
                else
                {
                    // Without a host, only the segment is updated; no displayed text is refreshed
                    // here.
                    mask._segment.MaxLength = (int)e.NewValue;
                }
            }
        }

        /// <summary>
        /// MinLength must not leave MaxLength below it. For example, with MaxLength 3, setting
        /// MinLength to 5 makes the coerced MaxLength 5.
        /// </summary>
        private static void MinLengthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskPatternField mask)
            {
                // First pass, with the new MinLength property value but the old segment state.
                mask.CoerceValue(MaxLengthProperty);
                if (mask.EditHost != null)
                {
                    mask.EditHost.Execute(new OperationCallback((target, context) =>
                    {
                        mask._segment.MinLength = (int)e.NewValue;
                        ((FieldEditHost)target).UpdateDisplayedText();
                    }), false, true, false);
                }
                else
                {
                    mask._segment.MinLength = (int)e.NewValue;
                }
                // Second pass, after the segment update, so the coercion reads the segment's
                // MinimumLength as it now stands.
                mask.CoerceValue(MaxLengthProperty);
            }
        }

        private static void PatternPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskPatternField mask)
            {
                // The filter is built once, outside the host callback, by the same factory call
                // that PatternValidateValueCallback used to accept the value.
                CharacterFilter filter = mask.CreateFilter((string)e.NewValue);
                if (mask.EditHost != null)
                {
                    mask.EditHost.Execute(new OperationCallback((target, context) =>
                    {
                        mask._segment.Filter = filter;
                        ((FieldEditHost)target).UpdateDisplayedText();
                    }), false, true, false);
                }
                else
                {
                    mask._segment.Filter = filter;
                }
            }
        }

        /// <summary>
        /// Rejects null and any pattern for which CharacterFilterFactory returns no filter, so an
        /// unusable pattern never reaches the change callback.
        /// </summary>
        private static bool PatternValidateValueCallback(object value)
        {
           return value != null && CharacterFilterFactory.CreateFilter((string)value) != null;
        }

        /// <summary>
        /// InheritPromptChar is opened to true around the assignment, then set from IsLocal of the
        /// value source read here for PromptCharProperty.
        /// </summary>
        private static void PromptCharPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskPatternField mask)
            {
                BaseValueSource valueSource = DependencyPropertyHelper.GetValueSource(mask, PromptCharProperty).BaseValueSource;
                // Values go through the edit host when one exists; fields without a host set
                // the segment directly.
                if (mask.EditHost != null)
                {
                    mask.EditHost.Execute(new OperationCallback((target, context) =>
                    {
                        ((AbstractSegment)mask.Segment).InheritPromptChar = true;
                        mask.Segment.PromptChar = (char)e.NewValue;
                        ((AbstractSegment)mask.Segment).InheritPromptChar = IsLocal(valueSource);
                    }), false, true, false);
                }
                else
                {
                    ((AbstractSegment)mask.Segment).InheritPromptChar = true;
                    mask.Segment.PromptChar = (char)e.NewValue;
                    ((AbstractSegment)mask.Segment).InheritPromptChar = IsLocal(valueSource);
                }
                // Runs after either path so the owning mask redraws with the new prompt character.
                if (mask.Mask != null)
                {
                    mask.Mask.Refresh();
                }
            }
        }

        /// <summary>
        /// Both length validators share ValidateLength and pass their own property name for the
        /// error message.
        /// </summary>
        private static bool MaxLengthValidateValueCallback(object value)
        {
            return ValidateLength("MaxLength", value);
        }

        private static bool MinLengthValidateValueCallback(object value)
        {
            return ValidateLength("MinLength", value);
        }

        /// <summary>
        /// Maps null to an empty string; any other value passes through unchanged.
        /// </summary>
        private static object PatternCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
            {
                return string.Empty;
            }
            return baseValue;
        }

        /// <summary>
        /// While text is being set on a field with an editor, a PromptChar that still comes from
        /// its default takes the editor segments' PromptChar.
        /// </summary>
        private static object PromptCharCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if (d is MaskPatternField mask
                && mask._isSettingText && mask.Editor != null)
            {
                if (DependencyPropertyHelper.GetValueSource(d, PromptCharProperty).BaseValueSource == BaseValueSource.Default)
                {
                    return mask.Editor.Segments.PromptChar;
                }
            }

            // Otherwise null, '\0' or any character in ExcludedCharacters.Characters becomes ' ';
            // for example, '\0' is coerced to ' '.
            if (baseValue == null || object.Equals(baseValue, '\0') || ExcludedCharacters.Characters.Contains((char)baseValue))
            {
                return ' ';
            }
            return baseValue;
        }

        /// <summary>
        /// With no local value, while _isSettingText is set and an editor exists, the editor
        /// segments' AutoConvert wins. A null base value falls back to this field's segment.
        /// </summary>
        private static object AutoConvertCoerceValueCallback(DependencyObject d, object baseValue)
        {
            MaskPatternField mask = d as MaskPatternField;
            if (mask != null
                && mask._isSettingText && mask.Editor != null
                && mask.ReadLocalValue(MaskPatternField.AutoConvertProperty) == DependencyProperty.UnsetValue)
            {
                return mask.Editor.Segments.AutoConvert;
            }

            if (baseValue == null)
            {
                return mask.Segment.AutoConvert;
            }

            return baseValue;
        }

        /// <summary>
        /// Null fails validation. Values below 0 or above 65535 (ushort.MaxValue) throw
        /// ArgumentOutOfRangeException carrying the property name and both bounds. For example, -1
        /// and 70000 throw, while 0 and 65535 pass.
        /// </summary>
        private static bool ValidateLength( string propertyName, object value)
        {
            if (value == null)
            {
                return false;
            }

            int num = (int)value;
            if (num < 0
                || num > ushort.MaxValue)
            {
                throw new System.ArgumentOutOfRangeException(propertyName,
                    SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument",
                    propertyName, value.ToString(), 0, ushort.MaxValue));
            }
            return true;
        }

        /// <summary>
        /// Raises MaxLength to max(MinLength, Segment.MinimumLength). For example, MinLength 2,
        /// MinimumLength 4 and a requested 3 give 4, while a requested 10 stays 10.
        /// </summary>
        private static object MaxLengthCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if (d is MaskPatternField mask)
            {
                int num = System.Math.Max(mask.MinLength, mask.Segment.MinimumLength);
                if ((int)baseValue < num)
                {
                    return num;
                }
            }
            return baseValue;
        }
    }
}
