using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a base class for all editors elements.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorElement:FrameworkElement
    {
        #region Public
        /// <summary>
        /// Gets or sets a brush that describes the background of a control.
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush Background
        {
            // Shares Panel.Background without inheritance, so a background on an ancestor does not
            // flow down; the default is Panel's.
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
        /// <summary>
        /// Gets or sets a brush that describes the foreground color.
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush Foreground
        {
            // Shares TextElement.Foreground with inheritance, so a Foreground set on any ancestor
            // reaches this element unless set here; the default is the system control text brush.
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
        /// <summary>
        /// Gets or sets a brush that describes the foreground color for disabled element.
        /// </summary>
        public Brush ForegroundDisabled
        {
            // Not inherited; defaults to the system dark control brush, and a change redraws the
            // element.
            get { return (Brush)GetValue(ForegroundDisabledProperty); }
            set { SetValue(ForegroundDisabledProperty, value); }
        }
        /// <summary>
        /// Gets or sets the font family of the control.
        /// </summary>
        [Bindable(true), Category("Appearance")]
        [Localizability(LocalizationCategory.Font)]
        public FontFamily FontFamily
        {
            // The font properties share TextElement's identities and inherit, so fonts set on a
            // window or panel above apply here; defaults follow the system message font.
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        [Bindable(true), Category("Appearance")]
        [Localizability(LocalizationCategory.None)]
        public double FontSize
        {
            // FontSizeConverter lets XAML give units, so "12pt" becomes 16 device-independent
            // pixels.
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the degree to which a font is condensed or expanded on the screen.
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public FontStretch FontStretch
        {
            // The default comes from TextElement's own default, unlike the other font properties,
            // which use the system message font.
            get { return (FontStretch)GetValue(FontStretchProperty); }
            set { SetValue(FontStretchProperty, value); }
        }
        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value);}
        }
        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Identifies the Background property.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = 
            Panel.BackgroundProperty.AddOwner(typeof(EditorElement),
            new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Identifies the Foreground dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            TextElement.ForegroundProperty.AddOwner(typeof(EditorElement),
            new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifies the ForegroundDisabled dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundDisabledProperty =
            DependencyProperty.Register("ForegroundDisabled", typeof(Brush), typeof(EditorElement), new FrameworkPropertyMetadata(SystemColors.ControlDarkBrush, FrameworkPropertyMetadataOptions.AffectsRender));
        
        /// <summary>
        /// Identifies the FontFamily dependency property.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            TextElement.FontFamilyProperty.AddOwner(typeof(EditorElement),
            new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifies the FontSize dependency property.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            TextElement.FontSizeProperty.AddOwner(
            typeof(EditorElement),
            new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.Inherits));
        

        /// <summary>
        /// Identifies the FontStretch dependency property.
        /// </summary>
        public static readonly DependencyProperty FontStretchProperty =
            TextElement.FontStretchProperty.AddOwner(typeof(EditorElement),
            new FrameworkPropertyMetadata(TextElement.FontStretchProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifies the FontStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty =
            TextElement.FontStyleProperty.AddOwner(typeof(EditorElement),
            new FrameworkPropertyMetadata(SystemFonts.MessageFontStyle, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Identifies the FontWeight dependency property.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
            TextElement.FontWeightProperty.AddOwner(typeof(EditorElement),
            new FrameworkPropertyMetadata(SystemFonts.MessageFontWeight, FrameworkPropertyMetadataOptions.Inherits));

        #endregion

        #region Protected
        /// <summary>
        /// Called when any property has been changed.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // IsEnabled carries no render flag on a FrameworkElement, so a redraw is forced here;
            // drawing that depends on the enabled state would otherwise stay stale.
            if (e.Property == IsEnabledProperty)
            {
                this.InvalidateVisual();
            }
            // Base still runs for every property, including IsEnabled, so normal change handling
            // is kept.
            base.OnPropertyChanged(e);
        }
        #endregion
    }
}
