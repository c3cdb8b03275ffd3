// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A shape: a drawn figure with optional text, which can be selected, moved and sized.</summary>
    public partial class Shape : DrawingObject, IThreeDFormat
    {
        public Shape()
        {
            ShowSelection = true;
            ShowRotation = true;
            ShowAdjustHandles = true;
            Selectable = true;
            AdjustHandles = new System.Collections.Generic.List<AdjustHandle>();
            ConnectionSites = new System.Collections.Generic.List<ConnectionSite>();
            Brush = new GrapeCity.Drawing.Brush(0xFF4472C4);
        }

        /// <summary>The colour of text that has none of its own: white on a filled shape, black on one without fill.</summary>
        public GrapeCity.Drawing.Brush GetDefaultTextFill()
        {
            return new GrapeCity.Drawing.Brush(Brush != null && Brush.Visible ? 0xFFFFFFFF : 0xFF000000);
        }

        /// <summary>The shape's fill; a new shape is filled with the first accent colour of the default theme.</summary>
        public GrapeCity.Drawing.Brush Brush { get; set; }

        public override ShapeType Type
        {
            get { return ShapeType.Shape; }
        }

        /// <summary>Whether selecting the shape shows its selection handles.</summary>
        public bool ShowSelection { get; set; }

        /// <summary>Whether the selected shape shows its rotation handle.</summary>
        public bool ShowRotation { get; set; }

        /// <summary>Whether the selected shape shows the handles of its adjustments.</summary>
        public bool ShowAdjustHandles { get; set; }

        /// <summary>Whether clicking the shape selects it; a shape that is not passes the click to its group.</summary>
        public bool Selectable { get; set; }

        /// <summary>For a 3-D shape: its outline is laid along the depth (x becomes z) instead of across the face.</summary>
        public bool UseXAsZ { get; }

        public System.Collections.Generic.IList<AdjustHandle> AdjustHandles { get; }

        public System.Collections.Generic.IList<ConnectionSite> ConnectionSites { get; }

        /// <summary>The frame of the chart the shape belongs to (itself, or a group it is in), or null.</summary>
        public DrawingObject FindChartShape()
        {
            for (DrawingObject o = this; o != null; o = o.Parent)
            {
                GraphicFrame frame = o as GraphicFrame;
                if (frame != null && frame.GraphicObject is Charts.ChartObject)
                {
                    return frame;
                }
            }
            return null;
        }

        /// <summary>A connector joins two shapes; it has no rotation handle or bounds of its own.</summary>
        public bool Connector { get; }

        /// <summary>The macro or hyperlink run when the shape is clicked, if any.</summary>
        public string Action { get; }

        public bool IsAssignedAction()
        {
            return !string.IsNullOrEmpty(Action);
        }


        // A shape is its own 3-D format: these read and write its ThreeD settings.

        double IThreeDFormat.RotationX
        {
            get { return ThreeD.RotationX; }
            set { ThreeD.RotationX = value; }
        }

        double IThreeDFormat.RotationY
        {
            get { return ThreeD.RotationY; }
            set { ThreeD.RotationY = value; }
        }

        double IThreeDFormat.RotationZ
        {
            get { return ThreeD.RotationZ; }
            set { ThreeD.RotationZ = value; }
        }

        double IThreeDFormat.Depth
        {
            get { return ThreeD.Depth; }
            set { ThreeD.Depth = value; }
        }

        double IThreeDFormat.Z
        {
            get { return ThreeD.Z; }
            set { ThreeD.Z = value; }
        }

        double IThreeDFormat.ContourWidth
        {
            get { return ThreeD.ContourWidth; }
            set { ThreeD.ContourWidth = value; }
        }

        GrapeCity.Spreadsheet.Charts.Drawing.LightRigType IThreeDFormat.PresetLighting
        {
            get { return ThreeD.PresetLighting; }
            set { ThreeD.PresetLighting = value; }
        }

        GrapeCity.Spreadsheet.Charts.Drawing.LightRigDirection IThreeDFormat.PresetLightingDirection
        {
            get { return ThreeD.PresetLightingDirection; }
            set { ThreeD.PresetLightingDirection = value; }
        }

        GrapeCity.Drawing.PresetCamera IThreeDFormat.PresetCamera
        {
            get { return ThreeD.PresetCamera; }
            set { ThreeD.PresetCamera = value; }
        }

        Point3D IThreeDFormat.CameraPosition
        {
            get { return ThreeD.CameraPosition; }
            set { ThreeD.CameraPosition = value; }
        }

        double IThreeDFormat.CameraWidth
        {
            get { return ThreeD.CameraWidth; }
            set { ThreeD.CameraWidth = value; }
        }

        GrapeCity.Spreadsheet.Color IThreeDFormat.ExtrusionColor
        {
            get { return ThreeD.ExtrusionColor; }
            set { ThreeD.ExtrusionColor = value; }
        }

        GrapeCity.Spreadsheet.Color IThreeDFormat.ContourColor
        {
            get { return ThreeD.ContourColor; }
            set { ThreeD.ContourColor = value; }
        }
    }
}
