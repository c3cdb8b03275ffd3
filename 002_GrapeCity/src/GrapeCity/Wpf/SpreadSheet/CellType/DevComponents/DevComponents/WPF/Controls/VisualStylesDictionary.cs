using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    public partial class VisualStylesDictionary : ResourceDictionary
    {
        /// <summary>
        /// Resource dictionary currently merged for the active style; kept so it can be removed
        /// when the style changes.
        /// </summary>
        private VisualStyle _VisualStyle;
        private ResourceDictionary _VisualStyleResources;

        public VisualStylesDictionary()
        {
            InitializeComponent();

            // The implicit styles are merged once here and stay merged whatever visual style is
            // chosen later.
            ResourceDictionary r = this["ImplicitStylesDictionary"] as ResourceDictionary;
            base.MergedDictionaries.Add(r);
        }

        public VisualStyle VisualStyle
        {
            get { return _VisualStyle; }
            set
            {
                if (value != _VisualStyle)
                {
                    // Runs before the field is updated, so it sees both the old and new style;
                    // setting the same style again does nothing.
                    SetVisualStyle(_VisualStyle, value);
                    _VisualStyle = value;
                }
            }
        }

        private void SetVisualStyle(VisualStyle oldStyle, VisualStyle newStyle)
        {
            // Take out the previous style's resources first so two style dictionaries are never
            // merged at the same time.
            if (_VisualStyleResources != null)
            {
                base.MergedDictionaries.Remove(_VisualStyleResources);
            }

            _VisualStyleResources = null;

            // Office 2010 styles are checked first; any style with a known skin colour gets the
            // Office resources with that colour.
            Office2010SkinColor office2010SkinColor = VisualStyleManager.GetOffice2010SkinColor(newStyle);
            if (office2010SkinColor != Office2010SkinColor.Unknown)
            {
                _VisualStyleResources = new Office2010VisualStyleResources(office2010SkinColor);
            }
            else if (newStyle == VisualStyle.VisualStudio2010)
            {
                _VisualStyleResources = new VisualStudio2010VisualStyleResources();
            }
            else if (newStyle == VisualStyle.WindowsExplorer)
            {
                _VisualStyleResources = new WindowsExplorerVisualStyleResources();
            }

            // Styles with no matching dictionary leave only the implicit styles merged.
            if (_VisualStyleResources != null)
            {
                base.MergedDictionaries.Add(_VisualStyleResources);
            }
        }
    }
}
