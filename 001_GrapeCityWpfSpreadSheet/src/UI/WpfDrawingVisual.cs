using System.Windows.Media;
using GrapeCity.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
	/// <summary>
	/// The WPF visual the engine renders a shape into when it copies the shape as a picture.
	/// </summary>
	internal sealed class WpfDrawingVisual : DrawingVisual, IDrawingVisual
	{
	}
}
