// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A shape drawn as a 3-D mesh (a 3-D chart's walls and series): triangles, or line pairs for grid lines.</summary>
    public partial class ThreeDGeometryShape : Shape
    {
        public List<Point3D> Geometry3DPositions { get; } = new List<Point3D>();

        /// <summary>Three indices into the positions for each triangle of the mesh.</summary>
        public int[] TriangleIndices { get; }

        /// <summary>Whether the positions are line pairs (grid lines) rather than triangles.</summary>
        public bool IsGridLines { get; }
    }
}
