/*
 * Keeps a Color and its four byte components in step for a colour-picking template. Setting
 * SelectedColor copies its A, R, G and B into their own dependency properties. Changing any one
 * component writes back a new SelectedColor. A flag stops the component updates that SelectedColor
 * causes from echoing back part-way. All five properties bind two-way by default, so template
 * sliders can edit them directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls.Primitives
{
    /// <summary>
    /// Picks one colour; BrushControl's template uses it for the active colour or gradient stop.
    /// </summary>
    public class ColorControl : Control
    {
        static ColorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorControl), new FrameworkPropertyMetadata(typeof(ColorControl)));
        }

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorControl),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((ColorControl)d).UpdateComponents()));

        // The colour's components, which the template's sliders edit; each change makes a new SelectedColor.
        public static readonly DependencyProperty AProperty = RegisterComponent("A");
        /// <summary>
        /// Every component shares one callback that rebuilds SelectedColor from all four current
        /// bytes.
        /// </summary>
        public static readonly DependencyProperty RProperty = RegisterComponent("R");
        public static readonly DependencyProperty GProperty = RegisterComponent("G");
        public static readonly DependencyProperty BProperty = RegisterComponent("B");

        // The sliders' tool tips.
        public static string AlphaString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.ColorControl_Alpha;
        public static string RedString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.ColorControl_Red;
        public static string GreenString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.ColorControl_Green;
        public static string BlueString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.ColorControl_Blue;

        /// <summary>
        /// True only while UpdateComponents is copying SelectedColor into the components.
        /// </summary>
        private bool _updatingComponents;

        public ColorControl()
        {
            // SelectedColor's default is opaque black, and its callback does not run for a default
            // value. Without this call, A would keep the byte default 0 and the sliders would show
            // a transparent colour.
            UpdateComponents();
        }

        public byte A { get { return (byte)GetValue(AProperty); } set { SetValue(AProperty, value); } }
        public byte R { get { return (byte)GetValue(RProperty); } set { SetValue(RProperty, value); } }
        public byte G { get { return (byte)GetValue(GProperty); } set { SetValue(GProperty, value); } }
        public byte B { get { return (byte)GetValue(BProperty); } set { SetValue(BProperty, value); } }

        private static DependencyProperty RegisterComponent(string name)
        {
            return DependencyProperty.Register(name, typeof(byte), typeof(ColorControl),
                new FrameworkPropertyMetadata((byte)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((ColorControl)d).UpdateSelectedColor()));
        }

        private void UpdateComponents()
        {
            // Without this flag, setting A first would write back a colour mixing the new A with
            // the old R, G and B, and that would replace SelectedColor before the other components
            // were read.
            _updatingComponents = true;
            Color color = SelectedColor;
            // SetCurrentValue keeps any binding on the component properties, which SetValue would
            // replace.
            SetCurrentValue(AProperty, color.A);
            SetCurrentValue(RProperty, color.R);
            SetCurrentValue(GProperty, color.G);
            SetCurrentValue(BProperty, color.B);
            _updatingComponents = false;
        }

        private void UpdateSelectedColor()
        {
            if (!_updatingComponents)
                SetCurrentValue(SelectedColorProperty, Color.FromArgb(A, R, G, B));
        }

        /// <summary>
        /// The picked colour.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            // A two-way binding on this property sees the colours built from slider changes, since
            // those are written with SetCurrentValue.
            set { SetValue(SelectedColorProperty, value); }
        }
    }
}
