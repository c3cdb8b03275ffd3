namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides visual style information for the PropertyGrid control for Visual Studio 2010 theme.
    /// </summary>
    public partial class PropertyGridVS2010Style : PropertyGridVisualStyleDictionary
    {
        /// <summary>
        /// Creates a new instance of PropertyGridVS2010Style class.
        /// </summary>
        public PropertyGridVS2010Style(bool mergeCommon)
        {
            // The shared visual styles are merged before the XAML content loads, so this theme's
            // own resources are added after them.
            if (mergeCommon)
                MergedDictionaries.Add(new VisualStylesDictionary());
            InitializeComponent();
        }
    }
}
