/*
 * Lets a user pick a two-color gradient fill from a direction category, one of its variants and
 * two colors, with a live sample, and turns that choice into a workbook gradient fill. The
 * constructor builds the category items and default colors, wires the handlers, then loads the
 * incoming fill through Value. Loading maps the gradient's type, angle and stop count back onto a
 * category and a list position. Checking a category or changing a color rebuilds the variant list
 * from the current colors and keeps the selected position, and each selection change repaints the
 * sample. Reading Value combines the selected variant with both colors, or uses the category's
 * first variant when nothing is selected, and asks the workbook's styles to create the fill.
 */
using GrapeCity.Core;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.UI;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    internal partial class FillEffectsControl : UserControl, IDialogControl
    {
        /// <summary>
        /// Supplies the workbook used to resolve colors and create fills, and is attached to both
        /// color combos. It is stored first because InitUI and every variant builder read its
        /// Workbook.
        /// </summary>
        BelnoRex _spread;

        /// <summary>
        /// Shared localized string table for this control's captions and category names.
        /// </summary>
        private ResourceManager resourceManager
        {
            get { return UI.ResourceManagers.FillEffectsControl; }
        }

        /// <summary>
        /// The fill is applied last, after InitUI has wired the color and selection handlers, so
        /// any color change raised while loading reaches the refresh logic.
        /// </summary>
        public FillEffectsControl(BelnoRex spread, Spreadsheet.Fill fill)
        {
            this._spread = spread;
            InitializeComponent();
            InitResources();
            InitUI();

            this.Value = fill;
        }

        /// <summary>
        /// Replaces the tab, group box and label captions with localized strings looked up by key.
        /// </summary>
        private void InitResources()
        {
            this.tabeItemGradient.Header = this.resourceManager.GetString("tabGradient.Text");
            this.groupBoxColors.Header = this.resourceManager.GetString("grColors.Text");
            this.groupBoxShadingStyles.Header = this.resourceManager.GetString("grShadingStyle.Text");
            this.groupBoxVariants.Header = this.resourceManager.GetString("grVariants.Text");
            this.textBlockSample.Content = this.resourceManager.GetString("lblSample.Text");
            this.textBlockColor1.Content = this.resourceManager.GetString("lblPatternColor1.Text");
            this.textBlockColor2.Content = this.resourceManager.GetString("lblPatternColor2.Text");
        }

        /// <summary>
        /// Adds the five categories in a fixed order, attaches and sets both color combos, checks
        /// Horizontal, and fills the variants once. Only after that does it subscribe to events.
        /// </summary>
        private void InitUI()
        {
            FillEffectCategoryItem horizoantal = new FillEffectCategoryItem(resourceManager.GetString("rdHoriziontal.Text"), FillEffectCategory.Horizontal);
            FillEffectCategoryItem vertical = new FillEffectCategoryItem(resourceManager.GetString("rdVertical.Text"), FillEffectCategory.Vertical);
            FillEffectCategoryItem diagonalUp = new FillEffectCategoryItem(resourceManager.GetString("rdDiagonalup.Text"), FillEffectCategory.DiagonalUp);
            FillEffectCategoryItem diagonalDown = new FillEffectCategoryItem(resourceManager.GetString("rdDiagonaldown.Text"), FillEffectCategory.DiagonalDown);
            FillEffectCategoryItem fromCenter = new FillEffectCategoryItem(resourceManager.GetString("rdFromCenter.Text"), FillEffectCategory.FromCenter);

            this.fillEffectsList.Items.Add(horizoantal);
            this.fillEffectsList.Items.Add(vertical);
            this.fillEffectsList.Items.Add(diagonalUp);
            this.fillEffectsList.Items.Add(diagonalDown);
            this.fillEffectsList.Items.Add(fromCenter);

            this.color1Combo.AttachSpread(_spread, false);
            this.color2Combo.AttachSpread(_spread, false);
            // Defaults are set before SelectedColorChanged is subscribed below, so they trigger no
            // refresh. The explicit refresh after the Horizontal check builds the list once with
            // these colors.
            this.color1Combo.SelectedColor = GrapeCity.Spreadsheet.Color.FromThemeColor(GrapeCity.Core.ThemeColors.Background1);
            this.color2Combo.SelectedColor = GrapeCity.Spreadsheet.Color.FromThemeColor(GrapeCity.Core.ThemeColors.Accent1, 0);

            horizoantal.IsChecked = true;
            // If the list has no selection yet, as when it is first filled, the new variants stay
            // unselected and the sample shows the first one. This matches what Value returns when
            // nothing is selected.
            RefreshFillEffectsListBox();

            // Registered on the control itself, so Checked from any ToggleButton inside it bubbles
            // here. GotFocus from any element reaches the focus handler, which acts only on
            // RadioButtons.
            this.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(this.FillEffectCategoryChecked));
            this.AddHandler(GotFocusEvent, new RoutedEventHandler(this.FillEffectCategoryFocused));

            this.fillEffectsListBox.SelectionChanged += FillEffectsListBox_SelectionChanged;

            this.color1Combo.SelectedColorChanged += ColorCombo_SelectedColorChanged;
            this.color2Combo.SelectedColorChanged += ColorCombo_SelectedColorChanged;
        }

        /// <summary>
        /// Variant items carry the colors read when they were built, so a color change rebuilds
        /// them instead of editing the existing ones.
        /// </summary>
        private void ColorCombo_SelectedColorChanged(object sender, RoutedEventArgs e)
        {
            RefreshFillEffectsListBox();
        }


        public System.Windows.Input.ICommand Command
        {
            get;
            set;
        }

        /// <summary>
        /// The getter builds a new gradient fill on each read. The setter accepts only a
        /// Spreadsheet.Fill and ignores anything else, including null.
        /// </summary>
        public object Value
        {
            get
            {
                // With nothing selected, the first variant of the checked category is used, the
                // same one the sample shows in that state.
                FillEffect fillEffect = this.fillEffectsListBox.SelectedItem == null
                    ? GetFillEffectItems(GetCurrentFillCategory())[0].FillEffect
                    : ((FillEffectItem)this.fillEffectsListBox.SelectedItem).FillEffect;

                GradientFillEffect gradientFillEffect = FillEffectHelper.GetGradientFillEffect(fillEffect, color1Combo.GetGCSelectedColor(), color2Combo.GetGCSelectedColor());
                // The spread's Workbook is cast to Workbook to reach Styles, which creates the
                // returned fill object.
                return ((Workbook)this._spread.Workbook).Styles.CreateGradientFill(gradientFillEffect);
            }
            set
            {
                if (value is GrapeCity.Spreadsheet.Fill)
                {
                    Fill fill = (Fill)value;
                    this.UpdateUI(fill);
                }
            }

        }

        /// <summary>
        /// Always accepts the current choice.
        /// </summary>
        public bool ValidateValue()
        {
            return true;
        }

        /// <summary>
        /// Reverses the variant mapping: gradient type, stop count and angle pick a category and a
        /// list position. Linear gradients with three stops go to position 2. Otherwise 315, 225,
        /// 180 and 270 degrees go to position 1, and 135, 45, 0 and 90 go to position 0. A centred
        /// path gradient becomes FromCenter.
        /// </summary>
        private void GradientFillEffectToForm(GradientFillEffect gradientFillEffect)
        {
            // Default when no case below matches, such as an unlisted angle or an off-centre path
            // gradient; the list position is then left unchanged.
            FillEffectCategory fillEffectCategory = FillEffectCategory.Horizontal;

            switch (gradientFillEffect.GradientType)
            {
                case GradientType.Linear:
                    // Example: a linear gradient with three stops at 45 degrees selects position 2
                    // and checks DiagonalUp. With two stops, 225 degrees gives position 1 and 45
                    // degrees gives position 0, both also DiagonalUp.
                    if (gradientFillEffect.Count == 3)
                    {
                        // The position is set on the list as it currently stands. Angles other
                        // than 135, 45, 0 and 90 still set it, but they leave the category at
                        // Horizontal.
                        this.fillEffectsListBox.SelectedIndex = 2;

                        if (gradientFillEffect.Degree == 135)
                        {
                            fillEffectCategory = FillEffectCategory.DiagonalDown;
                        }
                        else if (gradientFillEffect.Degree == 45)
                        {
                            fillEffectCategory = FillEffectCategory.DiagonalUp;
                        }
                        else if (gradientFillEffect.Degree == 0)
                        {
                            fillEffectCategory = FillEffectCategory.Vertical;
                        }
                        else if (gradientFillEffect.Degree == 90)
                        {
                            fillEffectCategory = FillEffectCategory.Horizontal;
                        }
                    }
                    else
                    {
                        if (gradientFillEffect.Degree == 315)
                        {
                            fillEffectCategory = FillEffectCategory.DiagonalDown;
                            this.fillEffectsListBox.SelectedIndex = 1;
                        }
                        else if (gradientFillEffect.Degree == 225)
                        {
                            fillEffectCategory = FillEffectCategory.DiagonalUp;
                            this.fillEffectsListBox.SelectedIndex = 1;
                        }
                        else if (gradientFillEffect.Degree == 180)
                        {
                            fillEffectCategory = FillEffectCategory.Vertical;
                            this.fillEffectsListBox.SelectedIndex = 1;
                        }
                        else if (gradientFillEffect.Degree == 270)
                        {
                            fillEffectCategory = FillEffectCategory.Horizontal;
                            this.fillEffectsListBox.SelectedIndex = 1;
                        }
                        else if (gradientFillEffect.Degree == 135)
                        {
                            fillEffectCategory = FillEffectCategory.DiagonalDown;
                            this.fillEffectsListBox.SelectedIndex = 0;
                        }
                        else if (gradientFillEffect.Degree == 45)
                        {
                            fillEffectCategory = FillEffectCategory.DiagonalUp;
                            this.fillEffectsListBox.SelectedIndex = 0;
                        }
                        else if (gradientFillEffect.Degree == 0)
                        {
                            fillEffectCategory = FillEffectCategory.Vertical;
                            this.fillEffectsListBox.SelectedIndex = 0;
                        }
                        else if (gradientFillEffect.Degree == 90)
                        {
                            fillEffectCategory = FillEffectCategory.Horizontal;
                            this.fillEffectsListBox.SelectedIndex = 0;
                        }
                    }
                    break;
                case GradientType.Path:
                    // Only a path whose four edges all sit at 0.5 counts as centred. For example,
                    // Left 0.5 with Top 0.4 falls through and keeps Horizontal.
                    if (gradientFillEffect.Top == gradientFillEffect.Left
                        && gradientFillEffect.Left == gradientFillEffect.Right
                        && gradientFillEffect.Right == gradientFillEffect.Bottom
                        && gradientFillEffect.Left == 0.5
                        )
                    {
                        this.fillEffectsListBox.SelectedIndex = 0;
                        fillEffectCategory = FillEffectCategory.FromCenter;
                    }
                    break;
            }

            // Positions are set before the categories are re-checked. RefreshFillEffectsListBox
            // keeps the current SelectedIndex, so any refresh that follows carries the position
            // into the new category's list. Only items whose state actually flips raise
            // PropertyChanged.
            foreach (FillEffectCategoryItem item in this.fillEffectsList.Items)
            {
                if (item.FillEffectCategory == fillEffectCategory)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        private void UpdateUI(Fill fill)
        {
            // Fills without a gradient effect leave the controls at their defaults.
            if (fill.HasGradientEffect)
            {
                GradientFillEffect gradientFillEffect = ((Workbook)this._spread.Workbook).Styles.GetGradientEffect(fill);
                // The first two stops supply the two colors. A single-stop gradient keeps the
                // current colors but is still mapped to a category.
                if (gradientFillEffect.Count > 1)
                {
                    this.color1Combo.SelectedColor = gradientFillEffect[0].Color;
                    this.color2Combo.SelectedColor = gradientFillEffect[1].Color;
                }
                this.GradientFillEffectToForm(gradientFillEffect);
            }
        }

        /// <summary>
        /// Moving focus onto a category radio button checks it, so focus alone, such as from the
        /// keyboard, selects that category.
        /// </summary>
        public void FillEffectCategoryFocused(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as RadioButton;
            if (item != null)
            {
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Runs for Checked from any ToggleButton in the control. The category is read back from
        /// the items' IsChecked, not from the sender.
        /// </summary>
        public void FillEffectCategoryChecked(object sender, RoutedEventArgs e)
        {
            RefreshFillEffectsListBox();
        }

        /// <summary>
        /// Scans every item, so if several were checked the last one in list order wins. With none
        /// checked it returns Horizontal.
        /// </summary>
        private FillEffectCategory GetCurrentFillCategory()
        {
            FillEffectCategory fillEffectCategory = FillEffectCategory.Horizontal;
            foreach (FillEffectCategoryItem item in this.fillEffectsList.Items)
            {
                if (item.IsChecked)
                {
                    fillEffectCategory = item.FillEffectCategory;
                }
            }
            return fillEffectCategory;
        }

        private void FillEffectsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as when ItemsSource is replaced, leaves the sample alone;
            // RefreshFillEffectsListBox repaints it itself.
            if (this.fillEffectsListBox.SelectedItem != null)
            {
                var item = this.fillEffectsListBox.SelectedItem as FillEffectItem;
                RefreshSampleFillEffect(item);
            }
        }

        /// <summary>
        /// Rebuilds the variants for whichever category is checked now.
        /// </summary>
        private void RefreshFillEffectsListBox()
        {
            FillEffectCategory fillEffectCategory = this.GetCurrentFillCategory();
            RefreshFillEffectsListBox(fillEffectCategory);
        }

        private void RefreshFillEffectsListBox(FillEffectCategory fillEffectCategory)
        {
            FillEffectItem[] items = this.GetFillEffectItems(fillEffectCategory);
            // Replacing ItemsSource drops the old selection, so the index is read first. All
            // direction lists have three variants, so the same position carries over: variant 2 of
            // Horizontal becomes variant 2 of Vertical. A position past the end falls back to 0.
            int currentIndex = this.fillEffectsListBox.SelectedIndex;
            this.fillEffectsListBox.ItemsSource = items;
            int index = -1;
            if (items != null && items.Length > 0)
            {
                if (currentIndex != -1 && currentIndex < items.Length)
                {
                    index = currentIndex;
                }
                else
                {
                    index = 0;
                }
            }

            // An unselected list stays unselected; only an existing selection moves to the kept or
            // clamped position. Example: position 2 in Horizontal, switching to FromCenter with
            // one variant, fails 2 < 1, so index becomes 0.
            if (currentIndex != -1)
            {
                this.fillEffectsListBox.SelectedIndex = index;
            }

            // Repainted explicitly because, when the list has no selection, no SelectionChanged
            // fires to show the first variant.
            this.RefreshSampleFillEffect(items[index]);
        }

        /// <summary>
        /// Copies the variant's effect and both colors onto the sample element, then invalidates
        /// measure and arrange so it lays out and redraws with them.
        /// </summary>
        private void RefreshSampleFillEffect(FillEffectItem item)
        {
            this.sampleFillEffect.FillEffect = item.FillEffect;
            this.sampleFillEffect.Color1 = item.Color1;
            this.sampleFillEffect.Color2 = item.Color2;
            this.sampleFillEffect.InvalidateMeasure();
            this.sampleFillEffect.InvalidateArrange();
        }

        /// <summary>
        /// Horizontal, Vertical, DiagonalUp and DiagonalDown each give three variants, and
        /// FromCenter gives one. Any other category gives null.
        /// </summary>
        private FillEffectItem[] GetFillEffectItems(FillEffectCategory fillEffectCategory)
        {
            FillEffectItem[] items = null;
            switch (fillEffectCategory)
            {
                case FillEffectCategory.Horizontal:
                    items = this.GetHorizontalFillEffects();
                    break;
                case FillEffectCategory.Vertical:
                    items = this.GetVerticalFillEffects();
                    break;
                case FillEffectCategory.DiagonalUp:
                    items = this.GetDiagonalUpFillEffects();
                    break;
                case FillEffectCategory.DiagonalDown:
                    items = this.GetDiagonalDownFillEffects();
                    break;
                case FillEffectCategory.FromCenter:
                    items = this.GetCenterFillEffects();
                    break;
            }

            return items;
        }

        /// <summary>
        /// Reads both combos' selections and converts them to WPF colors through the workbook. It
        /// then builds three Horizontal variants that share those colors. Each call makes fresh
        /// items, which is how color changes reach the list; the builders below follow the same
        /// pattern.
        /// </summary>
        private FillEffectItem[] GetHorizontalFillEffects()
        {
            var workBook = (Workbook)this._spread.Workbook;
            Color currentColor1 = SpreadsheetHelper.ToPlatformColor(color1Combo.GetGCSelectedColor(), workBook);
            Color currentColor2 = SpreadsheetHelper.ToPlatformColor(color2Combo.GetGCSelectedColor(), workBook);
            var item = new FillEffectItem()
            {
                Name = "Horizontal1",
                FillEffect = FillEffect.Horizontal1,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            var item2 = new FillEffectItem()
            {
                Name = "Horizontal2",
                FillEffect = FillEffect.Horizontal2,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };
            var item3 = new FillEffectItem()
            {
                Name = "Horizontal3",
                FillEffect = FillEffect.Horizontal3,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            return new[] { item, item2, item3 };
        }


        /// <summary>
        /// Three Vertical variants, with positions 0 to 2 holding variants 1 to 3 in the current
        /// colors.
        /// </summary>
        private FillEffectItem[] GetVerticalFillEffects()
        {
            var workBook = (Workbook)this._spread.Workbook;
            Color currentColor1 = SpreadsheetHelper.ToPlatformColor(color1Combo.GetGCSelectedColor(), workBook);
            Color currentColor2 = SpreadsheetHelper.ToPlatformColor(color2Combo.GetGCSelectedColor(), workBook);
            var item = new FillEffectItem()
            {
                Name = "Vertical1",
                FillEffect = FillEffect.Vertical1,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            var item2 = new FillEffectItem()
            {
                Name = "Vertical2",
                FillEffect = FillEffect.Vertical2,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };
            var item3 = new FillEffectItem()
            {
                Name = "Vertical13",
                FillEffect = FillEffect.Vertical3,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            return new[] { item, item2, item3 };
        }

        /// <summary>
        /// Three DiagonalUp variants, with positions 0 to 2 holding variants 1 to 3 in the current
        /// colors.
        /// </summary>
        private FillEffectItem[] GetDiagonalUpFillEffects()
        {
            var workBook = (Workbook)this._spread.Workbook;
            Color currentColor1 = SpreadsheetHelper.ToPlatformColor(color1Combo.GetGCSelectedColor(), workBook);
            Color currentColor2 = SpreadsheetHelper.ToPlatformColor(color2Combo.GetGCSelectedColor(), workBook);
            var item = new FillEffectItem()
            {
                Name = "DiagnoalUp1",
                FillEffect = FillEffect.DiagonalUp1,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            var item2 = new FillEffectItem()
            {
                Name = "DiagnoalUp2",
                FillEffect = FillEffect.DiagonalUp2,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };
            var item3 = new FillEffectItem()
            {
                Name = "DiagnoalUp3",
                FillEffect = FillEffect.DiagonalUp3,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            return new[] { item, item2, item3 };
        }

        /// <summary>
        /// Three DiagonalDown variants, with positions 0 to 2 holding variants 1 to 3 in the
        /// current colors.
        /// </summary>
        private FillEffectItem[] GetDiagonalDownFillEffects()
        {
            var workBook = (Workbook)this._spread.Workbook;
            Color currentColor1 = SpreadsheetHelper.ToPlatformColor(color1Combo.GetGCSelectedColor(), workBook);
            Color currentColor2 = SpreadsheetHelper.ToPlatformColor(color2Combo.GetGCSelectedColor(), workBook);
            var item = new FillEffectItem()
            {
                Name = "DiagnoalDown1",
                FillEffect = FillEffect.DiagonalDown1,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            var item2 = new FillEffectItem()
            {
                Name = "DiagnoalDown2",
                FillEffect = FillEffect.DiagonalDown2,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };
            var item3 = new FillEffectItem()
            {
                Name = "DiagnoalDown3",
                FillEffect = FillEffect.DiagonalDown3,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            return new[] { item, item2, item3 };
        }

        /// <summary>
        /// Builds four FromCorner variants that share the current colors.
        /// </summary>
        private FillEffectItem[] GetCornerFillEffects()
        {
            var workBook = (Workbook)this._spread.Workbook;
            Color currentColor1 = SpreadsheetHelper.ToPlatformColor(color1Combo.GetGCSelectedColor(), workBook);
            Color currentColor2 = SpreadsheetHelper.ToPlatformColor(color2Combo.GetGCSelectedColor(), workBook);
            var item = new FillEffectItem()
            {
                Name = "FromCorner1",
                FillEffect = FillEffect.FromCorner1,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            var item2 = new FillEffectItem()
            {
                Name = "FromCorner2",
                FillEffect = FillEffect.FromCorner2,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };
            var item3 = new FillEffectItem()
            {
                Name = "FromCorner3",
                FillEffect = FillEffect.FromCorner3,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            var item4 = new FillEffectItem()
            {
                Name = "FromCorner4",
                FillEffect = FillEffect.FromCorner4,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            return new[] { item, item2, item3, item4 };
        }

        /// <summary>
        /// FromCenter has a single variant, so any kept position above 0 is clamped to 0 while this
        /// category is shown.
        /// </summary>
        private FillEffectItem[] GetCenterFillEffects()
        {
            var workBook = (Workbook)this._spread.Workbook;
            Color currentColor1 = SpreadsheetHelper.ToPlatformColor(color1Combo.GetGCSelectedColor(), workBook);
            Color currentColor2 = SpreadsheetHelper.ToPlatformColor(color2Combo.GetGCSelectedColor(), workBook);
            var item = new FillEffectItem()
            {
                Name = "FromCenter",
                FillEffect = FillEffect.FromCenter,
                Color1 = currentColor1,
                Color2 = currentColor2,
            };

            return new[] { item };
        }

        /// <summary>
        /// Does no further work and always reports success.
        /// </summary>
        public bool Execute()
        {
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {

        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }

    /// <summary>
    /// One category choice: a localized Name, its category, and a checked flag that raises
    /// PropertyChanged when it changes.
    /// </summary>
    internal class FillEffectCategoryItem : INotifyPropertyChanged
    {
        private bool _isChecked;

        public FillEffectCategoryItem(string name, FillEffectCategory category)
        {
            this.Name = name;
            this.FillEffectCategory = category;
        }

        public string Name { get; set; }
        public FillEffectCategory FillEffectCategory { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Equal values are ignored, so re-checking an already checked item raises no
                // event.
                if (value != this.IsChecked)
                {
                    _isChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing when no handler is subscribed.
        /// </summary>
        private void RaisePropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    /// <summary>
    /// One variant entry: the effect plus the two WPF colors it was built with, used as a list
    /// entry and to paint the sample.
    /// </summary>
    internal class FillEffectItem
    {
        public string Name { get; set; }

        public FillEffect FillEffect { get; set; }

        public Color Color1 { get; set; }

        public Color Color2 { get; set; }
    }
}
