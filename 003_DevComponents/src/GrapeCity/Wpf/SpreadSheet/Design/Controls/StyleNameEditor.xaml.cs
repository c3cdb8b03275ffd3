/*
 * Code-behind for a user control tied to style names. A SelectedName change or the control
 * becoming visible calls SetIsChecked with a StyleNameSource. Mouse handlers on the template's
 * canvas are gated by CanClose, and leaving the canvas calls ReFreshBackground with -1. When the
 * control is hidden, any popup width limit is lifted. A fixed set of opaque colors and a derived
 * index are kept as private state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Design.Controls;
using System.ComponentModel;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    [DesignTimeVisible(false)]
    internal partial class StyleNameEditor : UserControl
    {
        /// <summary>
        /// Every change of SelectedName goes through OnInputChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedNameProperty =
            DependencyProperty.Register("SelectedName", typeof(string), typeof(StyleNameEditor),
            new PropertyMetadata(OnInputChanged));

        public static readonly DependencyProperty MyParentProperty =
     DependencyProperty.Register("MyParent", typeof(object), typeof(StyleNameEditor));

        public string SelectedName
        {
            get
            {
                return (string)GetValue(SelectedNameProperty);
            }
            set
            {
                SetValue(SelectedNameProperty, value);

            }
        }

        Popup MyPopup;
        bool CanClose = true;

        /// <summary>
        /// Each read builds a new StyleNameSource instance, so callers never share one between
        /// calls.
        /// </summary>
        internal StyleNameSource StyleSource
        {
            get
            {
                return new StyleNameSource();
            }
        }

        /// <summary>
        /// Passes a source to SetIsChecked and then sets IsSelectedCell back to true, whatever the
        /// new value is.
        /// </summary>
        private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var child = d as StyleNameEditor;
            if (child != null)
            {
                if (child.StyleSource != null)
                {
                    child.SetIsChecked(child.StyleSource);
                }
                child.IsSelectedCell = true;
            }
        }
        public object MyParent
        {
            get
            {
                return (object)GetValue(MyParentProperty);
            }
            set
            {
                SetValue(MyParentProperty, value);
            }
        }

        #region 公共方法

        /// <summary>
        /// Read-only view of _derivedIndex, which starts at -1.
        /// </summary>
        private int SelectedIndex
        {
            get
            {
                return _derivedIndex;
            }
        }
        #endregion

        #region 私有变量
        /// <summary>
        /// All six colors are fully opaque (A = 255) and fixed per instance.
        /// </summary>
        System.Windows.Media.Color _lightOrangeColor = new Color() { A = 255, R = 194, G = 119, B = 43 };
        System.Windows.Media.Color _orangeColor = new Color() { A = 255, R = 248, G = 210, B = 115 };
        System.Windows.Media.Color _deepOrangeColor = new Color() { A = 255, R = 241, G = 203, B = 86 };
        System.Windows.Media.Color _paleOrangeColor = new Color() { A = 255, R = 250, G = 227, B = 139 };
        Color _whiteWithGrayColor = new Color() { A = 255, R = 240, G = 242, B = 245 };
        Color _grayColor = new Color() { A = 255, R = 211, G = 211, B = 211 };
        int _derivedIndex = -1;
        private bool IsSelectedCell = true;
        #endregion

        public StyleNameEditor()
        {
            InitializeComponent();
            Init();
        }
        private void Init()
        {

        }
        #region 事件

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // While CanClose is false, mouse movement and mouse leave do nothing.
            if (CanClose == false)
            {
                return;
            }
            var moseOverObject = e.OriginalSource as UIElement;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CanClose == false)
            {
                return;
            }
            // -1 is the same value _derivedIndex starts with.
            ReFreshBackground(-1);
        }

        private void StyleNameEditor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the boolean IsVisible value: true on show, false on hide.
            if ((bool)e.NewValue)
            {
                SetIsChecked(StyleSource);
            }
            else
            {
                if (MyPopup != null)
                {
                    // Clears any width cap on the popup when the editor is hidden, so it does not
                    // carry over to the next showing.
                    MyPopup.MaxWidth = double.PositiveInfinity;
                }
            }
        }

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var moseOverObject = e.OriginalSource as UIElement;
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void BelnoRex_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region private method
        private void ReFreshBackground(int derivedIndex)
        {
        }

        private void SetIsChecked(StyleNameSource styleNameSource)
        {
        }

        #endregion

    }
}
