/*
 * Supplies WPF binding converters that do arithmetic and circle geometry on bound values, plus a
 * drag handler for AdvTree nodes. The arithmetic converters add to or multiply a number,
 * Thickness, CornerRadius, Point, Size or Rect by a parameter. The circle converters turn a
 * fraction of a turn into a point on an ellipse, measured clockwise from the top. Most converters
 * are one-way and throw from ConvertBack. The drag handler works out what is being dragged once,
 * caches it in Data, and later removes those same items from their source collection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Adds the parameter, converted to double, to every numeric component of the bound value. A
    /// null value yields the int 0, and an int value yields a double sum, so 3 with parameter "2"
    /// gives 5.0.
    /// </summary>
    public class AdditionConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return 0;

            Type valueType = value.GetType();
            // The parameter is converted before the type switch, so a parameter that
            // System.Convert.ChangeType cannot turn into a double throws before any value type is
            // checked.
            double doubleValue = (double)System.Convert.ChangeType(parameter, typeof(double));

            if (valueType == typeof(double))
                return (double)value + doubleValue;
            else if (valueType == typeof(int))
                return (int)value + doubleValue;
            else if (valueType == typeof(Thickness))
            {
                var thicknessValue = (Thickness)value;
                // The same amount goes onto all four sides, so Thickness(1,2,3,4) with parameter 2
                // becomes Thickness(3,4,5,6).
                return new Thickness(thicknessValue.Left + doubleValue, thicknessValue.Top + doubleValue,
                    thicknessValue.Right + doubleValue, thicknessValue.Bottom + doubleValue);
            }
            else if (valueType == typeof(CornerRadius))
            {
                CornerRadius cornerRadiusValue = (CornerRadius)value;
                return new CornerRadius(cornerRadiusValue.TopLeft + doubleValue, cornerRadiusValue.TopRight + doubleValue,
                    cornerRadiusValue.BottomRight + doubleValue, cornerRadiusValue.BottomLeft + doubleValue);
            }
            else if (valueType == typeof(Point))
            {
                Point pointValue = (Point)value;
                return new Point(pointValue.X + doubleValue, pointValue.Y + doubleValue);
            }
            else if (valueType == typeof(Size))
            {
                Size sizeValue = (Size)value;
                return new Size(sizeValue.Width + doubleValue, sizeValue.Height + doubleValue);
            }
            else if (valueType == typeof(Rect))
            {
                Rect rectValue = (Rect)value;
                // The same amount is added to Left, Top, Width and Height, so both the position
                // and the size of the Rect change.
                return new Rect(rectValue.Left + doubleValue, rectValue.Top + doubleValue, rectValue.Width + doubleValue,
                    rectValue.Height + doubleValue);
            }
            else
            {
                // For any other type, reflection looks up a static method named op_Add and invokes
                // it with the value and the double. When that lookup returns null, an
                // InvalidOperationException naming the type is thrown.
                string addOpName = "op_Add";
                var addOpMethod = valueType.GetMethod(addOpName, System.Reflection.BindingFlags.Static);
                if (addOpMethod != null)
                    return addOpMethod.Invoke(null, new object[] { value, doubleValue });
                else
                    throw new InvalidOperationException(String.Format("Don't know how to add to object of type {0}", valueType));
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Turns a bool into text, using Yes/No when the parameter contains a "Y" in any case and
    /// True/False otherwise. For example, parameter "yesno" turns true into "Yes".
    /// </summary>
    public class BooleanToStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter counts as no "Y", so the True/False wording is used. The value
            // itself is cast to bool, so it must be a boxed bool.
            bool yesNo = parameter != null && ((string)parameter).IndexOf("Y", StringComparison.OrdinalIgnoreCase) >= 0;

            if ((bool)value) return yesNo ? "Yes" : "True";
            else return yesNo ? "No" : "False";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string sValue = (string)value;
            // Only the exact strings "True" and "Yes" give true. Every other string, including
            // "yes" or "No", gives false.
            return sValue == "True" || sValue == "Yes";
        }
    }

    /// <summary>
    /// Halves the bound width to get a corner radius and rounds only the two corners on the side
    /// named by the parameter. For example, width 20 with "Left" gives CornerRadius(10,0,0,10). Any
    /// other parameter rounds all four corners.
    /// </summary>
    internal class BorderWidthToRoundCornerConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double r = (double)value / 2;
            switch ((string)parameter)
            {
                case "Top": return new CornerRadius(r, r, 0, 0);
                case "Right": return new CornerRadius(0, r, r, 0);
                case "Bottom": return new CornerRadius(0, 0, r, r);
                case "Left": return new CornerRadius(r, 0, 0, r);
            }

            return new CornerRadius(r);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the element only when the bound double is at least the parameter, and collapses it
    /// otherwise. Equality counts as visible.
    /// </summary>
    internal class ValueToVisibilityGTEConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The threshold is parsed with en-US rules, so the parameter always uses a dot as the
            // decimal mark, whatever culture the binding passes in.
            double compareValue = double.Parse((string)parameter, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            if ((double)value >= compareValue) return System.Windows.Visibility.Visible;

            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns true when the bound double is at least the threshold parsed from the parameter with
    /// en-US rules, for example 0.5 &gt;= "0.5".
    /// </summary>
    internal class ValueToBooleanGTEConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double compareValue = double.Parse((string)parameter, System.Globalization.CultureInfo.GetCultureInfo("en-US"));

            return (double)value >= compareValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps a fraction of a full turn onto an ellipse whose radii come from the parameter, parsed
    /// by Size.Parse, or default to 0.5 each. The ellipse fits a box from the origin to twice those
    /// radii. With the defaults, 0 gives (0.5,0) at the top, 0.25 gives (1,0.5) and 0.5 gives
    /// (0.5,1).
    /// </summary>
    internal class NormalizedValueToPointOnCircleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Initialize radii.
            Size radii = new Size(0.5, 0.5);
            if (parameter != null)
                radii = Size.Parse((string)parameter);

            double nvalue = (double)value;
            // A value of exactly 1 is pulled back to 0.9999, so a full turn ends just short of the
            // start point instead of landing on the same point as 0.
            if (nvalue == 1) nvalue = 0.9999;
            double angle = 2 * Math.PI * nvalue;
            double x = radii.Width * Math.Sin(angle) + radii.Width;
            // The cosine is negated because WPF's y axis points down. This puts angle 0 at the top
            // and makes the angle grow clockwise.
            double y = -radii.Height * Math.Cos(angle) + radii.Height;
            return new Point(x, y);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/// <summary>
/// Like the normalized circle converter, but the radii come from the bound Point and the fraction
/// comes from the parameter, given as a double or an en-US string. For example, radii (10,10) with
/// 0.25 give (20,10). A null value gives the origin.
/// </summary>
internal class PointOnCircleConverter : System.Windows.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return new Point(0, 0);

        Point radiusPoint = (Point)value;
        double cnvalue = 0;
        if (parameter is double)
            cnvalue = (double)parameter;
        else
            cnvalue = double.Parse((string)parameter, System.Globalization.CultureInfo.GetCultureInfo("en-US"));

        double angle = 2 * Math.PI * cnvalue;
        double x = radiusPoint.X * Math.Sin(angle) + radiusPoint.X;
        double y = -radiusPoint.Y * Math.Cos(angle) + radiusPoint.Y;
        return new Point(x, y);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// values[0] is a Point that serves as both the centre and the default radii, and values[1] is the
/// fraction of a turn. An optional values[2] sets one radius for both axes. For example, centre
/// (50,50), fraction 0.5 and radius 40 give (50,90).
/// </summary>
internal class MultiValuePointOnCircleConverter : System.Windows.Data.IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // When the first value is missing or is not a Point, the origin is returned before the
        // remaining values are cast.
        if (values[0] == null || values[0].GetType() != typeof(Point))
            return new Point(0, 0);

        Point radii = (Point)values[0];
        var angularPosition = (double)values[1];
        Size radiiToUse;
        if (values.Length > 2)
        {
            var radius = (double)values[2];
            radiiToUse = new Size(radius, radius);
        }
        else
        {
            radiiToUse = new Size(radii.X, radii.Y);
        }

        // An exact full turn is nudged below 1, so the end point stays just short of the start
        // point rather than matching it.
        if (angularPosition == 1)
            angularPosition = 0.9999999;

        double angle = 2 * Math.PI * angularPosition;
        double x = radiiToUse.Width * Math.Sin(angle) + radii.X;
        double y = -radiiToUse.Height * Math.Cos(angle) + radii.Y;
        return new Point(x, y);
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Returns 2πr for the bound radius, scaled by an optional en-US numeric parameter. For
    /// example, radius 10 with "0.5" gives about 31.42. The result is a double, except when the
    /// radius is zero.
    /// </summary>
    internal class RadiusToCircumferenceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double circumference = 2 * Math.PI * (double)value; // r*2*PI = circumference

            // Handle case of zero radius to avoid non-zero thickness edge.
            if (circumference == 0)
                return new GridLength(1, GridUnitType.Star);
            else
            {
                if (parameter != null)
                    circumference *= double.Parse((string)parameter, System.Globalization.CultureInfo.GetCultureInfo("en-US"));

                return circumference;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/// <summary>
/// Turns a diameter into a Point at its half, for example 100 into (50,50). ConvertBack doubles X
/// to recover the diameter and ignores Y.
/// </summary>
internal class HalfValueToPointConverter : System.Windows.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var radius = (double)value / 2;
        return new Point(radius, radius);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return ((Point)value).X * 2;
    }
}

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Puts the bound double on the side of a Thickness that the parameter names. A "-" prefix
    /// negates it, for example 5 with "-Top" gives Thickness(0,-5,0,0). A bare "-" negates all
    /// sides, and a null, non-string or unknown parameter gives a uniform Thickness.
    /// </summary>
    public class DoubleToThicknessConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var d = (double)value;
            switch (parameter as string)
            {
                case "Top": return new Thickness(0, d, 0, 0);
                case "Left": return new Thickness(d, 0, 0, 0);
                case "Right": return new Thickness(0, 0, d, 0);
                case "Bottom": return new Thickness(0, 0, 0, d);
                case "-Top": return new Thickness(0, -d, 0, 0);
                case "-Left": return new Thickness(-d, 0, 0, 0);
                case "-Right": return new Thickness(0, 0, -d, 0);
                case "-Bottom": return new Thickness(0, 0, 0, -d);
                case "-": return new Thickness(-d);
            }

            return new Thickness(d);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Mirrors the addition converter but multiplies every component by the parameter. For example,
    /// Size(10,4) with "1.5" gives Size(15,6), and a null value yields the int 0.
    /// </summary>
    public class MultiplicationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return 0;

            double doubleValue = (double)System.Convert.ChangeType(parameter, typeof(double));
            Type valueType = value.GetType();

            if (valueType == typeof(double))
                return (double)value * doubleValue;
            else if (valueType == typeof(int))
                return (int)value * doubleValue;
            else if (valueType == typeof(Thickness))
            {
                var thicknessValue = (Thickness)value;
                return new Thickness(thicknessValue.Left * doubleValue, thicknessValue.Top * doubleValue,
                    thicknessValue.Right * doubleValue, thicknessValue.Bottom * doubleValue);
            }
            else if (valueType == typeof(CornerRadius))
            {
                CornerRadius cornerRadiusValue = (CornerRadius)value;
                return new CornerRadius(cornerRadiusValue.TopLeft * doubleValue, cornerRadiusValue.TopRight * doubleValue,
                    cornerRadiusValue.BottomRight * doubleValue, cornerRadiusValue.BottomLeft * doubleValue);
            }
            else if (valueType == typeof(Point))
            {
                Point pointValue = (Point)value;
                return new Point(pointValue.X * doubleValue, pointValue.Y * doubleValue);
            }
            else if (valueType == typeof(Size))
            {
                Size sizeValue = (Size)value;
                return new Size(sizeValue.Width * doubleValue, sizeValue.Height * doubleValue);
            }
            else if (valueType == typeof(Rect))
            {
                Rect rectValue = (Rect)value;
                // Position and size are both scaled, so the Rect is scaled about the origin rather
                // than about its own corner.
                return new Rect(rectValue.Left * doubleValue, rectValue.Top * doubleValue, rectValue.Width * doubleValue,
                    rectValue.Height * doubleValue);
            }
            else
            {
                // Any other type falls back to a static op_Multiply found by reflection. When none
                // is returned, an InvalidOperationException is thrown.
                string addOpName = "op_Multiply";
                var addOpMethod = valueType.GetMethod(addOpName, System.Reflection.BindingFlags.Static);
                if (addOpMethod != null)
                    return addOpMethod.Invoke(null, new object[] { value, doubleValue });
                else
                    throw new InvalidOperationException(String.Format("Don't know how to multiply object of type {0}", valueType));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Drag support for AdvTree that takes the dragged data from the node under the drag source and
    /// removes it from its tree when the source must give it up.
    /// </summary>
    public class AdvTreeDragHandler : DragHandler
    {
        private object _data;
        private AdvTreeNode _SourceNode;

        public override object Data
        {
            get
            {
                // The data is computed on first access and cached. When GetData returns null,
                // nothing is cached and the lookup runs again on the next access.
                if (_data == null)
                    _data = GetData();
                return _data;
            }
        }

        public AdvTreeNode SourceNode { get { return _SourceNode; } private set { _SourceNode = value; } }

        protected override void RemoveDataFromSource()
        {
            AdvTreeNode _OriginalSourceNode;
            ItemsCollection _OriginalSourceItems;

            // A single dragged item is removed from its parent node's Items, or from the tree's
            // Items when it is a top-level node.
            if (Data.GetType().IsEnumerable() == false)
            {
                // The node is found again from OriginalDragSource, so this step depends on the
                // drag source still being inside the node's visual tree.
                _OriginalSourceNode = OriginalDragSource.GetVisualParent<AdvTreeNode>();
                _OriginalSourceItems = _OriginalSourceNode.ParentNode != null ? _OriginalSourceNode.ParentNode.Items : _OriginalSourceNode.ParentTree.Items;
                _OriginalSourceItems.Remove(Data);
            }
            else
            {
                // For an enumerable payload, each item is mapped back to its node container
                // through the tree's ItemContainerManager. Items with no container are skipped,
                // and the rest are removed through the tree.
                var tree = OriginalDragSource.GetVisualParent<AdvTree>();
                foreach (var item in (dynamic)Data)
                {
                    var container = tree.ItemContainerManager.ContainerFromItem(item, false);
                    if (container != null)
                        tree.Remove((AdvTreeNode)container);
                }
            }
        }

        private object GetData()
        {
            // Stores the node found under the drag source in SourceNode as a side effect, so
            // SourceNode is set only once Data has been read.
            SourceNode = OriginalDragSource.GetVisualParent<AdvTreeNode>();
            if (SourceNode != null)
            {
                // A drag that starts on a selected node, in a tree that allows multiple selection
                // and with more than one item selected, carries the tree's SelectedItems
                // collection. Otherwise, only the node's own Item is carried.
                if (SourceNode.IsSelected && SourceNode.ParentTree.SelectionMode != System.Windows.Controls.SelectionMode.Single && SourceNode.ParentTree.SelectedItems.Count > 1) return SourceNode.ParentTree.SelectedItems;
                else
                    return SourceNode.Item;
            }

            return null;
        }
    }
}
