using System.Collections.Generic;
namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides custom colors when one of the Office 2010 skin themes is applied to the <see cref="PropertyGrid"/> control.
    /// </summary>
    public partial class PropertyGridOffice2010Style : PropertyGridVisualStyleDictionary
    {
        /// <summary>
        /// Gets resource name for Office 2010 blue skin color scheme.
        /// </summary>
        public static readonly System.Windows.ComponentResourceKey BlueSkinKey = new System.Windows.ComponentResourceKey(typeof(PropertyGridOffice2010Style), "BlueSkinKey");
        /// <summary>
        /// Gets resource name for Office 2010 silver skin color scheme.
        /// </summary>
        public static readonly System.Windows.ComponentResourceKey SilverSkinKey = new System.Windows.ComponentResourceKey(typeof(PropertyGridOffice2010Style), "SilverSkinKey");
        /// <summary>
        /// Gets resource name for Office 2010 black skin color scheme.
        /// </summary>
        public static readonly System.Windows.ComponentResourceKey BlackSkinKey = new System.Windows.ComponentResourceKey(typeof(PropertyGridOffice2010Style), "BlackSkinKey");

        /// <summary>
        /// Non-null only when the common styles were merged. It receives the VisualStyle that
        /// matches the active skin.
        /// </summary>
        private VisualStylesDictionary _commonDictionary;

        /// <summary>
        /// Initializes a new instance of the PropertyGridOffice2010Style class.
        /// </summary>
        public PropertyGridOffice2010Style(Office2010SkinColor color, bool includeCommon)
        {
            if (includeCommon)
            {
                _commonDictionary = new VisualStylesDictionary();
                // The common dictionary is merged before InitializeComponent, so resources
                // declared in the XAML are added after it.
                MergedDictionaries.Add(_commonDictionary);
            }

            InitializeComponent();

            // The setter only switches when the value differs. If color equals the field's default
            // value, no skin dictionary is merged.
            this.SkinColor = color;
        }

        /// <summary>
        /// Gets or sets the skin color.
        /// </summary>
        public Office2010SkinColor SkinColor
        {
            get
            {
                return _SkinColor;
            }
            set
            {
                if (_SkinColor != value)
                {
                    // The old skin is removed before the new one is added, so two skin
                    // dictionaries are never merged at once.
                    this.DisableSkin(_SkinColor);
                    _SkinColor = value;
                    this.EnableSkin(_SkinColor);
                }
            }
        }
        private Office2010SkinColor _SkinColor;

        private void EnableSkin(Office2010SkinColor color)
        {
            object key = GetSkinKey(color);
            // Unknown colours, and keys that are missing from the XAML, are ignored without
            // raising an error.
            if (key != null && this.Contains(key))
            {
                MergedDictionaries.Add((System.Windows.ResourceDictionary)this[key]);
                if (_commonDictionary != null)
                    _commonDictionary.VisualStyle = GetVisualStyle(color);
            }
        }

        private void DisableSkin(Office2010SkinColor color)
        {
            object key = GetSkinKey(color);
            if (key != null && this.Contains(key))
            {
                MergedDictionaries.Remove((System.Windows.ResourceDictionary)this[key]);
            }
        }

        private static System.Windows.ComponentResourceKey GetSkinKey(Office2010SkinColor color)
        {
            System.Windows.ComponentResourceKey key = null;
            switch (color) { case Office2010SkinColor.Blue: key = BlueSkinKey; break; case Office2010SkinColor.Black: key = BlackSkinKey; break; case Office2010SkinColor.Silver: key = SilverSkinKey; break; }
            return key;
        }

        private static VisualStyle GetVisualStyle(Office2010SkinColor color)
        {
            // Any colour other than Blue or Silver maps to Office2010Black.
            return color == Office2010SkinColor.Blue ? VisualStyle.Office2010Blue : color == Office2010SkinColor.Silver ? VisualStyle.Office2010Silver : VisualStyle.Office2010Black;
        }
    }
}
