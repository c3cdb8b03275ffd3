// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Shapes grouped so that they move and size as one.</summary>
    public partial class GroupShape : Shape
    {
        private readonly List<DrawingObject> _children = new List<DrawingObject>();

        /// <summary>Whether a shape inside the group (at any depth) is selected.</summary>
        public bool ContainsSelectedChild()
        {
            return GetSelectedChild().Count > 0;
        }

        /// <summary>The selected shapes inside the group, at any depth.</summary>
        public List<DrawingObject> GetSelectedChild()
        {
            var selected = new List<DrawingObject>();
            foreach (DrawingObject child in _children)
            {
                if (child.Selected)
                {
                    selected.Add(child);
                }
                GroupShape group = child as GroupShape;
                if (group != null)
                {
                    selected.AddRange(group.GetSelectedChild());
                }
            }
            return selected;
        }
    }
}
