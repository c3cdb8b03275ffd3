/*
 * Selection frame for notes: the plain gray rectangle drawn with aliased, pixel-snapped edges, and
 * never a move handle.
 */
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal class NoteBoundaryAdorner : BoundaryAdorner
    {
        internal NoteBoundaryAdorner(ShapeAdorner shapeAdorner)
            : base(shapeAdorner)
        {
            SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
        }

        protected override Color Color => base.Color;

        protected override bool ShouldAppearMoveHandler()
        {
            return false;
        }
    }
}
