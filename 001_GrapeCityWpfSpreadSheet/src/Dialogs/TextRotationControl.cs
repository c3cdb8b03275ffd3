/*
 * Drives the orientation section of the alignment dialog: a numeric angle editor, a rotary display
 * and a clickable text box that switches vertical text on and off. Value is an int? dependency
 * property that mirrors the angle editor in both directions. A nonzero Value clears IsVIndent and
 * IsHideHand, and clicking the text box toggles IsVIndent and resets Value to 0. Each of the three
 * dependency properties raises its own bubbling routed event when its stored value changes. The
 * brushes of the text box follow both the vertical mode and the IsEnabled state.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Input;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Spreadsheet;


namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// TextRotationControl.xaml の相互作用ロジック
    /// </summary>
    internal partial class TextRotationControl : UserControl
    {
        /// <summary>
        /// Holds a copy of IsVIndent that the click toggle and the enabled-state colours read. It
        /// is updated only through the IsVIndent property setter.
        /// </summary>
        private bool _isVIndent = false;
        private bool _isHideHand = false;

        public TextRotationControl()
        {
            this.InitializeComponent();

            this.angle.ValueChanged += new RoutedPropertyChangedEventHandler<double?>(Angle_ValueChanged);

            this.grpOrientation.Text = resourceManager.GetString("Alignment.TextRotationControl.Orientation");
            this.orientationText.Text = resourceManager.GetString("Alignment.TextRotationControl.OrientationText");

            // The width depends on the localized string. When it equals "Text" the width is 9, and
            // any other string gets a width of 12.
            if (this.orientationText.Text == "Text")
            {
                this.orientationText.Width = 9;
            }
            else
            {
                this.orientationText.Width = 12;
            }

            this.lblDegrees.Content = resourceManager.GetString("Alignment.TextRotationControl.lblDegree");

            // When enabled, the text box foreground is white in vertical mode, to match the black
            // background set in IsVIndent, and black otherwise. When disabled, both texts turn
            // gray. The rotary is redrawn in both cases.
            this.IsEnabledChanged += (sender, e) =>
            {
                this.rotary.InvalidateVisual();

                if (IsEnabled)
                {
                    this.grpOrientation.Foreground = new SolidColorBrush(Colors.Black);
                    this.orientationText.Foreground = new SolidColorBrush(this._isVIndent ? Colors.White : Colors.Black);
                }
                else
                {
                    this.grpOrientation.Foreground = this.orientationText.Foreground = new SolidColorBrush(Colors.Gray);
                }
            };
        }

        /**************************** Private Members ****************************/
        private System.Resources.ResourceManager resourceManager
        {
            get
            {
                return UI.ResourceManagers.AlignmentView;
            }
        }

        /// <summary>
        /// Title and DegreeText read and replace the localized texts that the constructor placed in
        /// the group header and the degree label.
        /// </summary>
        internal string Title
        {
            get { return this.grpOrientation.Text; }
            set { this.grpOrientation.Text = value; }
        }

        internal string DegreeText
        {
            get { return (string)this.lblDegrees.Content; }
            set { this.lblDegrees.Content = value; }
        }

        private void Angle_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            // The editor's double is truncated by the int cast. For example, 45.7 becomes 45 and
            // null stays null. The Value setter then writes 45 back into the editor, which fires
            // this handler once more with 45 and stops. The event below is raised on every editor
            // change, even when the stored integer did not change.
            this.Value = this.angle.Value.HasValue ? (int?)this.angle.Value.Value : null;

            if (ValueChangedEvent != null)
            {
                this.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
            }
        }

        /// <summary>
        /// Get or set IsVIndent flag
        /// </summary>
        public bool IsVIndent
        {
            // Only assignments through this property update _isVIndent and the brushes. A binding
            // or a direct SetValue on IsVIndentProperty changes the stored value alone.
            get { return (bool)GetValue(IsVIndentProperty); }
            set
            {
                SetValue(IsVIndentProperty, value);
                this._isVIndent = value;
                if (this._isVIndent)
                {
                    // Turning vertical mode on resets the editor to 0. Through Angle_ValueChanged
                    // this sets Value to 0, which leaves the flags untouched because only nonzero
                    // values clear them.
                    this.angle.Value = 0;
                    this.orientationText.Foreground = new SolidColorBrush(Colors.White);
                    this.orientationText.Background = new SolidColorBrush(Colors.Black);
                    this.orientationTextBound.Background = new SolidColorBrush(Colors.Black);
                }
                else
                { 
                    this.orientationText.Foreground = new SolidColorBrush(Colors.Black);
                    this.orientationText.Background = new SolidColorBrush(Colors.White);
                    this.orientationTextBound.Background = new SolidColorBrush(Colors.White);
                }
            }
        }

        /// <summary>
        /// Defaults to false. WPF calls OnIsVIndentChanged only when the stored value actually
        /// changes, so setting the same value again raises no IsVIndentChanged.
        /// </summary>
        public static readonly DependencyProperty IsVIndentProperty =
                DependencyProperty.Register("IsVIndent", typeof(bool), typeof(TextRotationControl),
                new UIPropertyMetadata(false, OnIsVIndentChanged));

        private static void OnIsVIndentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered for TextRotationControl only, so the cast gives the
            // owning control.
            TextRotationControl source = dependencyObject as TextRotationControl;

            if (IsVIndentChangedEvent != null)
            {
                source.RaiseEvent(new RoutedEventArgs(IsVIndentChangedEvent, dependencyObject));
            }
        }

        /// <summary>
        /// IsVIndentChanged event
        /// </summary>
        public static readonly RoutedEvent IsVIndentChangedEvent = EventManager.RegisterRoutedEvent(
            "IsVIndentChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextRotationControl));

        /// <summary>
        /// Handler for IsVIndentChanged event
        /// </summary>
        public event RoutedEventHandler IsVIndentChanged
        {
            add { AddHandler(IsVIndentChangedEvent, value); }
            remove { RemoveHandler(IsVIndentChangedEvent, value); }
        }

        /// <summary>
        /// Get or set Value flag
        /// </summary>
        internal int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                // A nonzero angle always leaves IsVIndent and IsHideHand false. Null and 0 keep
                // both flags as they are, which lets vertical mode coexist with a zero angle.
                if (value != null && value != 0)
                {
                    IsVIndent = false;
                    IsHideHand = false;
                }
                // Pushing the value into the editor re-enters Angle_ValueChanged only when the
                // editor's value differs. That call assigns the same integer again, so the loop
                // ends after one round.
                this.angle.Value = (value != null) ? (int?)value : null;
            }
        }

        /// <summary>
        /// Defaults to null, meaning no angle. ValueChanged is raised from OnValueChanged when the
        /// stored value changes, and also directly from Angle_ValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register("Value", typeof(int?), typeof(TextRotationControl),
                new UIPropertyMetadata(null, OnValueChanged));

        private static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TextRotationControl source = dependencyObject as TextRotationControl;

            if (ValueChangedEvent != null)
            {
                source.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, dependencyObject));
            }
        }

        /// <summary>
        /// ValueChanged event
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextRotationControl));

        /// <summary>
        /// Handler for ValueChanged event
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Get or set IsHideHand flag
        /// </summary>
        internal bool IsHideHand
        {
            get { return (bool)GetValue(IsHideHandProperty); }
            set
            {
                SetValue(IsHideHandProperty, value);
                this._isHideHand = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is cleared by any nonzero Value, and changes raise
        /// IsHideHandChanged through OnIsHideHandChanged.
        /// </summary>
        public static readonly DependencyProperty IsHideHandProperty =
                DependencyProperty.Register("IsHideHand", typeof(bool), typeof(TextRotationControl),
                new UIPropertyMetadata(false, OnIsHideHandChanged));

        private static void OnIsHideHandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TextRotationControl source = dependencyObject as TextRotationControl;

            if (IsHideHandChangedEvent != null)
            {
                source.RaiseEvent(new RoutedEventArgs(IsHideHandChangedEvent, dependencyObject));
            }
        }

        /// <summary>
        /// IsHideHandChanged event
        /// </summary>
        public static readonly RoutedEvent IsHideHandChangedEvent = EventManager.RegisterRoutedEvent(
            "IsHideHandChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextRotationControl));

        /// <summary>
        /// Handler for IsHideHandChanged event
        /// </summary>
        public event RoutedEventHandler IsHideHandChanged
        {
            add { AddHandler(IsHideHandChangedEvent, value); }
            remove { RemoveHandler(IsHideHandChangedEvent, value); }
        }

        private void orientationText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The toggle runs first, so turning vertical mode on already zeroes the angle, and the
            // assignment below then changes nothing. Turning it off leaves the angle alone until
            // Value is set to 0. For example, with the angle at 30, a click sets IsVIndent to
            // true, the editor to 0 and Value to 0.
            this.IsVIndent = !_isVIndent;
            this.Value = 0;
        }
    }
}
