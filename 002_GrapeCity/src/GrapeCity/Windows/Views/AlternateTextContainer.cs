/*
 * A non-inputable editor field that shows alternate text through a LiteralSegment and manages its
 * own foreground. Text set through TextInternal is mirrored into the segment. The internal
 * ForegroundImpl property is copied to Foreground only while the control is enabled. Disabling
 * clears the local Foreground so the styled value applies, and each enable change asks the owning
 * fields editor to update its states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Windows.Text;
using Field = GrapeCity.Wpf.SpreadSheet.CellType.Editors.Field;

namespace GrapeCity.Windows.Views
{
    internal class AlternateTextContainer : Field
    {
        private LiteralSegment _segment;

        /// <summary>
        /// Keeps the requested foreground apart from Foreground, so it can be applied again when
        /// the control is re-enabled.
        /// </summary>
        internal static readonly DependencyProperty ForegroundImplProperty = DependencyProperty.Register(
            "ForegroundImpl",
            typeof(System.Windows.Media.Brush),
            typeof(AlternateTextContainer),
            new PropertyMetadata(null, OnForegroundImplChangedThunk)
        );

        static AlternateTextContainer()
        {
            Type type = typeof(AlternateTextContainer);
            // Uses its own type as default style key, so a style keyed on AlternateTextContainer
            // is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            // Hooks enable changes, keeping the default of true, so Foreground follows IsEnabled.
            UIElement.IsEnabledProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(true, OnIsEnabledChangedThunk));
        }

        public AlternateTextContainer()
        {
            _segment = new LiteralSegment();
        }

        internal override ISegment Segment { get { return _segment; } }

        /// <summary>
        /// Being non-inputable, the pattern formatters copy its LiteralText instead of padding it
        /// with filler.
        /// </summary>
        internal override bool IsInputable { get { return false; } }

        internal override string TextInternal
        {
            get
            {
                return Text;
            }
            set
            {
                // The segment is updated only on a real change, which keeps Text and LiteralText
                // equal.
                if (Text != value)
                {
                    Text = value;
                    (Segment as LiteralSegment).LiteralText = value;
                }
            }
        }

        internal System.Windows.Media.Brush ForegroundImpl
        {
            get { return (System.Windows.Media.Brush)GetValue(ForegroundImplProperty); }
            set
            {
                SetValue(ForegroundImplProperty, value);
            }
        }

        static void OnForegroundImplChangedThunk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlternateTextContainer obj = d as AlternateTextContainer;
            if (obj != null)
            {
                // A locally set, non-null ForegroundImpl is applied only while enabled; while
                // disabled it waits for OnIsEnabledChangedThunk. Clearing or nulling it removes
                // the local Foreground.
                if (obj.ReadLocalValue(ForegroundImplProperty) != System.Windows.DependencyProperty.UnsetValue
                    && obj.ForegroundImpl != null)
                {
                    if (obj.IsEnabled)
                    {
                        obj.Foreground = (System.Windows.Media.Brush)e.NewValue;
                    }
                }
                else
                {
                    obj.ClearValue(Control.ForegroundProperty);
                }
            }
        }

        static void OnIsEnabledChangedThunk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlternateTextContainer obj = d as AlternateTextContainer;
            // Disabling always clears the local Foreground, and enabling restores ForegroundImpl
            // if it is set locally.
            if (!(bool)e.NewValue)
            {
                d.ClearValue(Control.ForegroundProperty);
            }
            else if (obj != null)
            {
                if (obj.ReadLocalValue(ForegroundImplProperty) != System.Windows.DependencyProperty.UnsetValue
                    && obj.ForegroundImpl != null)
                {
                    obj.Foreground = obj.ForegroundImpl;
                }
                else
                {
                    obj.ClearValue(Control.ForegroundProperty);
                }
            }
            // The owning fields editor, when attached, refreshes its visual states after every
            // enable change.
            if (obj != null && obj._fieldsEditor != null)
            {
                obj._fieldsEditor.UpdateStates();
            }
        }

        /// <summary>
        /// Attach, detach and logical-parent handling from the base are replaced with empty bodies,
        /// so this container does nothing on these events.
        /// </summary>
        internal override void OnAttached()
        {
        }

        internal override void OnDetach()
        {
        }
        internal override void EnsureLogicalParent()
        {
        }
    }


}
