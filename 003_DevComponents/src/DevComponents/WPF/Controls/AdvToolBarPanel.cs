using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents the StackPanel that orders <see cref="ToolBar"/> controls horizontally or vertically within a <see cref="ToolBarTray"/>.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class AdvToolBarPanel : ToolBarPanel
    {
        /// <summary>
        /// Extra length given to each child along the orientation. It is null when no child
        /// stretches, and otherwise indexed like InternalChildren.
        /// </summary>
        private double[] _stretchArray;

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="constraint">The available size that parent element can give to the child elements.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Free space beyond the base layout is shared equally among stretching children.
            // Desired size grows by that share, less whatever would push a child past its
            // maximum length along the orientation.
            Size constraintSize = base.MeasureOverride(constraint);

            double availableSpace = Orientation == Orientation.Horizontal ? constraint.Width - constraintSize.Width : constraint.Height - constraintSize.Height;
            _stretchArray = null;
            // Infinite constraints and leftover space under 1 unit give no stretching.
            if (!double.IsInfinity(availableSpace) && availableSpace >= 1)
            {
                double stretch = UpdateStretchArray(availableSpace);
                if (stretch > 0)
                {
                    for (int i = 0; i < _stretchArray.Length; i++)
                    {
                        if (_stretchArray[i] > 0)
                        {
                            // The as cast yields null only for non-FrameworkElement children, and
                            // those always keep a zero share in UpdateStretchArray.
                            FrameworkElement element = InternalChildren[i] as FrameworkElement;
                            // This check uses the length and maximum along the orientation.
                            double desired = Orientation == Orientation.Horizontal ? element.DesiredSize.Width : element.DesiredSize.Height;
                            double max = Orientation == Orientation.Horizontal ? element.MaxWidth : element.MaxHeight;
                            if (desired + _stretchArray[i] > max)
                                stretch -= desired + _stretchArray[i] - max;
                        }
                    }

                    if (Orientation == Orientation.Horizontal)
                        constraintSize.Width += stretch;
                    else
                        constraintSize.Height += stretch;
                }
            }

            return constraintSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="arrangeSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double size = 0;
            Rect rect = new Rect(arrangeSize);
            int count = InternalChildren.Count;
            for (int i = 0; i < count; i++)
            {
                UIElement element = InternalChildren[i];
                if (Orientation == Orientation.Horizontal)
                {
                    // Each child starts where the previous one ended. size holds the previous
                    // child's length until it is replaced.
                    rect.X += size;
                    size = element.DesiredSize.Width;
                    if (_stretchArray != null)
                    {
                        size += _stretchArray[i];
                        FrameworkElement frameworkElement = element as FrameworkElement;
                        if (frameworkElement != null && size > frameworkElement.MaxWidth)
                            size = frameworkElement.MaxWidth;
                    }
                    rect.Width = size;
                    rect.Height = System.Math.Max(arrangeSize.Height, element.DesiredSize.Height);
                }
                else
                {
                    rect.Y += size;
                    size = element.DesiredSize.Height;
                    if (_stretchArray != null)
                    {
                        size += _stretchArray[i];
                        FrameworkElement frameworkElement = element as FrameworkElement;
                        if (frameworkElement != null && size > frameworkElement.MaxHeight)
                            size = frameworkElement.MaxHeight;
                    }
                    rect.Height = size;
                    rect.Width = System.Math.Max(arrangeSize.Width, element.DesiredSize.Width);
                }

                element.Arrange(rect);
            }

            return arrangeSize;
        }
        /// <summary>
        /// Rebuilt on every measure, so the arrange pass uses the shares from the last measure.
        /// Example: 90 free with three stretching children gives 30 each.
        /// </summary>
        private double UpdateStretchArray(double availableSpace)
        {
            _stretchArray = null;
            if (availableSpace <= 1)
                return 0;
            int stretchChildrenCount = 0;
            int count = InternalChildren.Count;
            for (int i = 0; i < count; i++)
            {
                FrameworkElement child = InternalChildren[i] as FrameworkElement;
                if (child != null)
                {
                    bool stretch = false;
                    if (Orientation == Orientation.Horizontal)
                    {
                        if (child.HorizontalAlignment == HorizontalAlignment.Stretch)
                            stretch = true;
                    }
                    else if (child.VerticalAlignment == VerticalAlignment.Stretch)
                        stretch = true;

                    if (stretch)
                    {
                        stretchChildrenCount++;
                        if (_stretchArray == null)
                            _stretchArray = new double[count];
                        _stretchArray[i] = 1;
                    }
                }
            }
            if (stretchChildrenCount > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    _stretchArray[i] *= availableSpace / stretchChildrenCount;
                }
                return availableSpace;
            }
            return 0;
        }
    }
}
