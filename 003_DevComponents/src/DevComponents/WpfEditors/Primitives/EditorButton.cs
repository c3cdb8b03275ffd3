using System.Windows;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a button for editors.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorButton : System.Windows.Controls.Button
    {
        static EditorButton()
        {
            // Makes the theme style keyed by EditorButton apply to this type and to subclasses
            // that do not override it; without this the plain Button style is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorButton), new FrameworkPropertyMetadata(typeof(EditorButton)));
        }

        #region Dependency Properties

        /// <summary>
        /// Gets or sets whether the button IsChecked.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            // A change redraws the button; nothing in this class toggles it.
            set { SetValue(IsCheckedProperty, value); }
        }
        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(EditorButton), 
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion
    }
}
