// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.Charts.Drawing;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>The 3-D settings of a shape; a new shape is flat, seen straight on, lit by three lights from the top left.</summary>
    public partial class ThreeDFormat : IThreeDFormat
    {
        public ThreeDFormat()
        {
            PresetLighting = LightRigType.ThreePoint;
            PresetLightingDirection = LightRigDirection.TopLeft;
            PresetCamera = GrapeCity.Drawing.PresetCamera.OrthographicFront;
            ExtrusionColor = GrapeCity.Spreadsheet.Color.Auto;
            ContourColor = GrapeCity.Spreadsheet.Color.Auto;
        }

        public double RotationX { get; set; }

        public double RotationY { get; set; }

        public double RotationZ { get; set; }

        public double Depth { get; set; }

        public double Z { get; set; }

        public double ContourWidth { get; set; }

        public LightRigType PresetLighting { get; set; }

        public LightRigDirection PresetLightingDirection { get; set; }

        public GrapeCity.Drawing.PresetCamera PresetCamera { get; set; }

        public Point3D CameraPosition { get; set; }

        public double CameraWidth { get; set; }

        /// <summary>The colour of the extruded sides; automatic follows the shape's fill.</summary>
        public GrapeCity.Spreadsheet.Color ExtrusionColor { get; set; }

        /// <summary>The colour of the outline around the 3-D shape; automatic follows the shape's line.</summary>
        public GrapeCity.Spreadsheet.Color ContourColor { get; set; }
    }
}
