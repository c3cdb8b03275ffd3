using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Lays a character mask control's boxes out in a row, each box drawn by its own visuals, and
    /// draws the caret. The row is shifted left by the editor's viewport offset so the caret
    /// stays in view.
    /// </summary>
    public class CharBoxPresenter : FrameworkElement
    {
        private readonly VisualCollection _children;
        private readonly Rectangle _caret = new Rectangle();
        private readonly List<Size> _boxSizes = new List<Size>();
        private GcCharMask _owner;
        private double _realLayoutOffset;
        private Rect _caretRect = Rect.Empty;
        private bool _isArranging;

        public CharBoxPresenter()
        {
            _children = new VisualCollection(this);
            _caret.Width = 1.0;
            _caret.Fill = SystemColors.ControlTextBrush;
            _caret.Visibility = Visibility.Collapsed;
            _caret.IsHitTestVisible = false;
            _children.Add(_caret);
            ClipToBounds = true;
        }

        internal GcCharMask Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// How far the row is shifted left in the last arrange.
        /// </summary>
        internal double RealLayoutOffset
        {
            get { return _realLayoutOffset; }
        }

        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _children[index];
        }

        /// <summary>
        /// Takes the owner's boxes again: each box joins the owner, shows its current character
        /// and adds its visuals; the caret stays on top.
        /// </summary>
        internal void SyncCharBox()
        {
            _children.Clear();
            if (_owner != null)
            {
                foreach (CellEditorBase box in _owner.CharBoxes)
                {
                    box._y = _owner;
                    foreach (FrameworkElement visual in box.Visuals)
                    {
                        _children.Add(visual);
                    }
                    RecommendedValueEditor input = box as RecommendedValueEditor;
                    if (input != null)
                    {
                        input.UpdateContent();
                    }
                    box.UpdateForeground();
                }
            }
            _children.Add(_caret);
            InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Puts the caret at the left (or, with right, the right) edge of the box at pos; a pos
        /// outside the boxes hides it.
        /// </summary>
        internal void UpdateCaret(int pos, bool right)
        {
            if (_owner == null || pos < 0 || pos >= _owner.CharBoxes.Count || !_owner.IsKeyboardFocusWithin)
            {
                _caretRect = Rect.Empty;
                _caret.Visibility = Visibility.Collapsed;
                return;
            }
            Rect bounds = _owner.CharBoxes[pos].Bounds;
            double x = right ? bounds.Right : bounds.Left;
            _caretRect = new Rect(x, bounds.Top, 1.0, Math.Max(0.0, bounds.Height));
            _caret.Visibility = Visibility.Visible;
            if (!_isArranging)
            {
                InvalidateArrange();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0.0;
            double height = 0.0;
            _boxSizes.Clear();
            if (_owner != null)
            {
                foreach (CellEditorBase box in _owner.CharBoxes)
                {
                    Size size = box.ComputeDesiredSize(availableSize);
                    _boxSizes.Add(size);
                    width += size.Width;
                    height = Math.Max(height, size.Height);
                    foreach (FrameworkElement visual in box.Visuals)
                    {
                        visual.Measure(size);
                    }
                }
            }
            _caret.Measure(new Size(1.0, height));
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _isArranging = true;
            try
            {
                ArrangeBoxes(finalSize);
            }
            finally
            {
                _isArranging = false;
            }
            _caret.Arrange(_caretRect.IsEmpty ? new Rect(0.0, 0.0, 0.0, 0.0) : _caretRect);
            return finalSize;
        }

        private void ArrangeBoxes(Size finalSize)
        {
            _realLayoutOffset = 0.0;
            if (_owner != null && _owner.Editor != null)
            {
                _realLayoutOffset = _owner.Editor.ViewportOffset.X;
            }
            double x = -_realLayoutOffset;
            if (_owner != null)
            {
                for (int i = 0; i < _owner.CharBoxes.Count; i++)
                {
                    CellEditorBase box = _owner.CharBoxes[i];
                    Size size = i < _boxSizes.Count ? _boxSizes[i] : box.ComputeDesiredSize(finalSize);
                    Rect rect = new Rect(x, 0.0, size.Width, finalSize.Height);
                    box.ArrangeVisuals(rect);
                    x += size.Width;
                }
                _owner.Editor.UpdateCaretVisual();
            }
        }
    }
}
