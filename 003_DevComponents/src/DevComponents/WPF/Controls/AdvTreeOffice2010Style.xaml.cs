/*
 * Resource dictionary that applies an Office 2010 skin to the tree. It merges a nested dictionary
 * for the chosen color, which it looks up in its own entries by one of three
 * ComponentResourceKeys. The constructor can first merge a shared VisualStylesDictionary, then
 * loads the XAML content, then merges the table for the starting color. Changing SkinColor removes
 * the old color's table before merging the new one. When the shared dictionary exists, its
 * VisualStyle is kept matched to the current color.
 */
using System.Windows;

namespace DevComponents.WPF.Controls
{
    using System.Windows.Controls;

    public partial class AdvTreeOffice2010Style : AdvTreeVisualStyleDictionary
    {
        /// <summary>
        /// Keys under which a ResourceDictionary for each skin color is looked up by SetColorTable
        /// and RemoveColorTable.
        /// </summary>
        public static readonly ComponentResourceKey BlueSkinKey =
            new ComponentResourceKey(typeof (AdvTreeOffice2010Style), "BlueSkinKey");

        public static readonly ComponentResourceKey SilverSkinKey =
            new ComponentResourceKey(typeof (AdvTreeOffice2010Style), "SilverSkinKey");

        public static readonly ComponentResourceKey BlackSkinKey =
            new ComponentResourceKey(typeof (AdvTreeOffice2010Style), "BlackSkinKey");

        /// <summary>
        /// Null unless the constructor was asked to merge the common styles.
        /// </summary>
        private VisualStylesDictionary _commonDictionary;

        private Office2010SkinColor _skinColor;

        public AdvTreeOffice2010Style(Office2010SkinColor color, bool mergeCommon)
        {
            _skinColor = color;
            // The common dictionary is added first, so color tables merged later take precedence
            // over it, because WPF searches merged dictionaries from last to first.
            if (mergeCommon)
            {
                _commonDictionary = new VisualStylesDictionary();
                this.MergedDictionaries.Add(_commonDictionary);
            }

            // The color table is merged after InitializeComponent so the key lookup sees the
            // entries loaded from XAML.
            this.InitializeComponent();
            this.SetColorTable(color);
        }

        public Office2010SkinColor SkinColor
        {
            get { return _skinColor; } 
            set
            {
                // Setting the same color again does nothing, so a table is never merged twice.
                if (this._skinColor != value)
                {
                    this.RemoveColorTable(this._skinColor);
                    this._skinColor = value;
                    this.SetColorTable(this._skinColor);
                }
            }
        }

        private void SetColorTable(Office2010SkinColor forColor)
        {
            var resourceKey = GetSkinColorResourceKey(forColor);

            if (resourceKey is not null)
            {
                // A key missing from this dictionary leaves both the merged dictionaries and the
                // common style unchanged.
                if (this.Contains(resourceKey))
                {
                    this.MergedDictionaries.Add(this[resourceKey] as ResourceDictionary);
                    if (this._commonDictionary is not null)
                        _commonDictionary.VisualStyle = GetVisualStyle(forColor);
                }
            }
        }

        private void RemoveColorTable(Office2010SkinColor forColor)
        {
            var resourceKey = GetSkinColorResourceKey(forColor);

            if (resourceKey is not null)
            {
                if (this.Contains(resourceKey))
                    MergedDictionaries.Remove(this[resourceKey] as ResourceDictionary);
            }
        }

        /// <summary>
        /// Maps the three known colors to their keys. Any other value gives null, and both
        /// SetColorTable and RemoveColorTable then do nothing.
        /// </summary>
        private static ComponentResourceKey GetSkinColorResourceKey(Office2010SkinColor color)
        {
            ComponentResourceKey retval = null;
            switch (color)
            {
                case Office2010SkinColor.Blue:
                    retval = BlueSkinKey;
                    break;
                case Office2010SkinColor.Black:
                    retval = BlackSkinKey;
                    break;
                case Office2010SkinColor.Silver:
                    retval = SilverSkinKey;
                    break;
            }

            return retval;
        }

        /// <summary>
        /// Any color other than Blue or Silver maps to Office2010Black, including values that have
        /// no resource key.
        /// </summary>
        private static VisualStyle GetVisualStyle(Office2010SkinColor color)
        {
            VisualStyle retval;
            if (color == Office2010SkinColor.Blue)
                retval = VisualStyle.Office2010Blue;
            else if (color == Office2010SkinColor.Silver)
                retval = VisualStyle.Office2010Silver;
            else
                retval = VisualStyle.Office2010Black;

            return retval;
        }
    }
}
