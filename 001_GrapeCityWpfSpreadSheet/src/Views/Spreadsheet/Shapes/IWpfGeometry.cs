using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
	/// <summary>
	/// A shape geometry already turned into WPF: the visual shape draws it with its fill layers
	/// and outline, then lets it add its own line ends.
	/// </summary>
	internal interface IWpfGeometry
	{
		/// <summary>The WPF geometry to fill and stroke.</summary>
		Geometry GetGeometry();

		/// <summary>
		/// Draws the arrowheads or other line ends <paramref name="gcPen"/> asks for, with
		/// <paramref name="pen"/> (its WPF form); geometries without open ends draw nothing.
		/// </summary>
		void DrawLineCap(DrawingContext dc, GrapeCity.Drawing.Pen gcPen, Pen pen);

		/// <summary>
		/// Splits the outline into the parallel lines of a compound (double, triple ...) line
		/// style. <paramref name="thicknessScale"/> gives each line's share of the pen width.
		/// Geometries that cannot be split return null, and are drawn with a single stroke.
		/// </summary>
		Geometry[] GetLineCompound(GrapeCity.Drawing.Pen pen, out double[] thicknessScale)
		{
			thicknessScale = null;
			return null;
		}
	}
}
