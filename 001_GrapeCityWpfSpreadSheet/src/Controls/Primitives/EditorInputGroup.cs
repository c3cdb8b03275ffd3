using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Controls.Primitives
{
    /// <summary>
    /// The group of input parts of an input control. Its read-only state is inherited by every
    /// item in it, so one setting covers them all.
    /// </summary>
    internal class EditorInputGroup : EditorGroup
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(EditorInputGroup),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
    }
}
