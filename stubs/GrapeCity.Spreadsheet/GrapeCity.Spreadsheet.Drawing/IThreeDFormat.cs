// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.Charts.Drawing;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>How a shape is drawn in 3-D: its rotation, extrusion, outline, lighting and camera. Sizes are in points, angles in degrees.</summary>
    public partial interface IThreeDFormat
    {
        double RotationX { get; set; }

        double RotationY { get; set; }

        double RotationZ { get; set; }

        /// <summary>How far the shape is extruded.</summary>
        double Depth { get; set; }

        /// <summary>How far the shape's face stands out from the sheet.</summary>
        double Z { get; set; }

        double ContourWidth { get; set; }

        LightRigType PresetLighting { get; set; }

        LightRigDirection PresetLightingDirection { get; set; }

        GrapeCity.Drawing.PresetCamera PresetCamera { get; set; }

        Point3D CameraPosition { get; set; }

        double CameraWidth { get; set; }

        /// <summary>The colour of the extruded sides; automatic follows the shape's fill.</summary>
        GrapeCity.Spreadsheet.Color ExtrusionColor { get; set; }

        /// <summary>The colour of the outline around the 3-D shape; automatic follows the shape's line.</summary>
        GrapeCity.Spreadsheet.Color ContourColor { get; set; }
    }
}
