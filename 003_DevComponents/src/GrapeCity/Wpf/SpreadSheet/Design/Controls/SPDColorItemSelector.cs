/*
 * Extends the DevComponents ColorItemSelector with optional "no color" and "automatic" buttons,
 * localized section labels, and re-selection of a color that is already selected. OnApplyTemplate
 * finds the named template parts, fills their text from resources and wires the two buttons'
 * clicks to ClearNoColor and ClearAutomaticColor. Each of those sets SelectedColor to null, or
 * raises the change path directly if it is already null. OnSelectedColorChanged syncs the no-color
 * toggle before calling the base. The _processFlage field lets the mouse handler reset and restore
 * the color while that override does nothing.
 */
using System;
using DevComponents.WpfEditors;
using GrapeCity.Wpf.SpreadSheet.Design.Properties;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// Keeps the control out of the designer toolbox.
    /// </summary>
    [DesignTimeVisible(false)]
    internal class SPDColorItemSelector : ColorItemSelector
    {
        /// <summary>
        /// These hold template parts found in OnApplyTemplate, and each stays null when the
        /// template lacks that part.
        /// </summary>
        private ButtonBase _partNoColorButton;
        private ButtonBase _partAutomaticButton;
        private Label _partLabelOfStandardColors;
        private Label _partLabelOfThemeColors;
        private Border _partBorderOfNoColorSelect;
        private Border _partBorderOfAutomaticSelect;
        /// <summary>
        /// While true, OnSelectedColorChanged does nothing, so the temporary reset in
        /// OnPreviewMouseLeftButtonDown neither refreshes the button nor notifies the base class.
        /// </summary>
        private bool _processFlage = false;

        /// <summary>
        /// Points the default style key at this subclass so its own template is used, and sets the
        /// Style property's default to null.
        /// </summary>
        static SPDColorItemSelector()
        {
            Type styleKey = typeof(SPDColorItemSelector);
            DefaultStyleKeyProperty.OverrideMetadata(styleKey, new FrameworkPropertyMetadata(styleKey));
            StyleProperty.OverrideMetadata(styleKey, new FrameworkPropertyMetadata(null));
        }

        public SPDColorItemSelector()
        {
            // Uses the preview (tunnelling) event so the handler sees the click before the
            // ColorItem under the pointer handles it.
            PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        #region public property

        /// <summary>
        /// Collapsed by default, so the no-color button stays hidden unless a consumer sets this.
        /// </summary>
        public Visibility NoColorButtonVisibility
        {
            get
            {
                return (Visibility)this.GetValue(NoColorButtonVisibilityProperty);
            }
            set
            {
                this.SetValue(NoColorButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 初始化 Visibility 属性
        /// </summary>
        public static readonly DependencyProperty NoColorButtonVisibilityProperty = DependencyProperty.Register("NoColorButtonVisibility",
            typeof(Visibility), typeof(SPDColorItemSelector), new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility AutomaticButtonVisibility
        {
            get
            {
                return (Visibility)this.GetValue(AutomaticButtonVisibilityProperty);
            }
            set
            {
                this.SetValue(AutomaticButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 初始化 Visibility 属性
        /// </summary>
        public static readonly DependencyProperty AutomaticButtonVisibilityProperty = DependencyProperty.Register("AutomaticButtonVisibility",
            typeof(Visibility), typeof(SPDColorItemSelector), new UIPropertyMetadata(Visibility.Collapsed));

        public object NoColorButtonContent
        {
            get { return GetValue(NoColorButtonContentProperty); }
            set { SetValue(NoColorButtonContentProperty, value); }
        }

        /// <summary>
        /// The default content comes from the localized resource string, not a fixed literal.
        /// </summary>
        public static readonly DependencyProperty NoColorButtonContentProperty =
           DependencyProperty.Register("NoColorButtonContent", typeof(object), typeof(SPDColorItemSelector), new UIPropertyMetadata(Properties.Resources.Ribbon_Home_Font_ColorSelector_NoFill));


        public object MoreColorsButtonContent
        {
            get { return GetValue(MoreColorsButtonContentProperty); }
            set { SetValue(MoreColorsButtonContentProperty, value); }
        }
        public static readonly DependencyProperty MoreColorsButtonContentProperty =
            DependencyProperty.Register("MoreColorsButtonContent", typeof(object), typeof(SPDColorItemSelector), new UIPropertyMetadata(Properties.Resources.Ribbon_Home_Font_ColorSelector_MoreColors));

        #endregion

        #region protect method
        /// <summary>
        /// Handles a click on the item that is already selected. It finds the ColorItem containing
        /// the clicked element, and only if that item equals SelectedColorItem does it force a
        /// fresh change notification for the same color.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject != null)
            {
                ColorItem itself = ElementFinder.FindFromDependency<ColorItem>(dependencyObject);
                if (itself != null && SelectedColorItem == itself)
                {
                    // The color is first set to default(Color) with the guard on, so the override
                    // ignores that step, and then set back, so the final assignment changes from
                    // the intermediate value and runs the normal change path.
                    _processFlage = true;
                    this.SelectedColor = default(Color);
                    _processFlage = false;
                    this.SelectedColor = itself.Color;
                }
            }
        }

        /// <summary>
        /// 当 SelectedColor 属性更改时发生
        /// <para>刷新“无颜色”按钮的选中样式</para>
        /// </summary>
        protected override void OnSelectedColorChanged()
        {
            // Both the toggle refresh and the base notification are skipped during the guarded
            // reset.
            if (!_processFlage)
            {
                RefreshButtonSelect();
                base.OnSelectedColorChanged();
            }

        }

        private void RefreshButtonContent()
        {
            //刷新“自动”按钮文本
            if (_partAutomaticButton != null)
            {
                this._partAutomaticButton.Content = Properties.Resources.Ribbon_Home_Font_ColorSelector_Automatic;
            }

            if (_partLabelOfThemeColors != null)
            {
                this._partLabelOfThemeColors.Content = Properties.Resources.Ribbon_Home_Font_ColorSelector_ThemeColors;
            }

            if (_partLabelOfStandardColors != null)
            {
                this._partLabelOfStandardColors.Content = Properties.Resources.Ribbon_Home_Font_ColorSelector_StandardColors;
            }
        }

        /// <summary>
        ///  当控件重新渲染后
        ///  <para>绑定“无颜色”和“自动”的单击事件</para>
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Detaches handlers from the previous template's buttons before the parts are fetched
            // again. Otherwise re-applying a template would leave old buttons wired.
            if (this._partNoColorButton != null)
            {
                this._partNoColorButton.Click -= new RoutedEventHandler(PART_NoColorButton_Click);
            }
            if (this._partAutomaticButton != null)
            {
                this._partAutomaticButton.Click -= new RoutedEventHandler(PART_AutomaticButton_Click);
            }

            // Each part is cast with "as", so a missing part or one of the wrong type gives null
            // rather than an exception.
            _partNoColorButton = (base.GetTemplateChild("PART_NoColorButton") as ButtonBase);
            _partAutomaticButton = (base.GetTemplateChild("PART_AutomaticButton") as System.Windows.Controls.Primitives.ButtonBase);
            _partLabelOfThemeColors = (base.GetTemplateChild("PART_ThemeColorsLabel") as Label);
            _partLabelOfStandardColors = (base.GetTemplateChild("PART_StandardColorsLabel") as Label);
            _partBorderOfNoColorSelect = (base.GetTemplateChild("PART_NoColorSelect") as Border);
            _partBorderOfAutomaticSelect = (base.GetTemplateChild("PART_AutomaticSelect") as Border);
            // Runs after the parts are fetched, since it writes into them.
            this.RefreshButtonContent();

            if (this._partNoColorButton != null)
            {
                this._partNoColorButton.Click += new RoutedEventHandler(PART_NoColorButton_Click);
            }
            if (this._partAutomaticButton != null)
            {
                this._partAutomaticButton.Click += new RoutedEventHandler(PART_AutomaticButton_Click);
            }
            base.OnApplyTemplate();
        }

        private void PART_NoColorButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClearNoColor();
        }

        private void PART_AutomaticButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClearAutomaticColor();
        }

        private void RefreshButtonSelect()
        {
            // This applies only when the template supplies a ToggleButton. It is checked exactly
            // when SelectedColor has no value.
            if (this._partNoColorButton is ToggleButton)
            {
                (this._partNoColorButton as ToggleButton).IsChecked = !this.SelectedColor.HasValue;
            }
        }
        /// <summary>
        /// If the color is already null, setting null again would not register a change, so the
        /// method calls OnSelectedColorChanged directly to resync the toggle and notify the base
        /// class.
        /// </summary>
        protected virtual void ClearNoColor()
        {
            if (this.SelectedColor != null)
            {
                Color? color = null;
                this.SelectedColor = color;
            }
            else
            {
                OnSelectedColorChanged();
            }
        }
        /// <summary>
        /// Follows the same null-or-notify logic as ClearNoColor, triggered from the automatic
        /// button.
        /// </summary>
        protected virtual void ClearAutomaticColor()
        {
            if (this.SelectedColor != null)
            {
                Color? color = null;
                this.SelectedColor = color;
            }
            else
            {
                OnSelectedColorChanged();
            }
        }



        #endregion
    }
}
