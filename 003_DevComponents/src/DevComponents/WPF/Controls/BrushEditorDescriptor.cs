using System;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a descriptor that can be used to describe brush editing.
    /// </summary>
    public class BrushEditorDescriptor : EditorDescriptor
    {
        /// <summary>
        /// -1 marks the type as not yet chosen, so a merge can fill it in. Reading Type defaults it
        /// to ThreeState.
        /// </summary>
        EditorType _EditorType = (EditorType)(-1);

        /// <summary>
        /// Gets the style used to represent the property value.
        /// </summary>
        /// <param name="property">The <see cref="PropertyGridItem"/> to get the style for.</param>
        /// <returns>The style used to represent the property value.</returns>
        public override Style GetEditorStyle(PropertyGridItem property)
        {
            return property.TryFindResource(PropertyGridEditor.DefaultBrushEditorStyleKey) as Style;
        }

        internal override void MergeFrom(EditorDescriptor descriptor)
        {
            // Shared editor flags merge first, and then the brush editor type is merged only if it
            // was never set or read.
            base.MergeFrom(descriptor);
            BrushEditorDescriptor brushDescriptor = descriptor as BrushEditorDescriptor;
            if (brushDescriptor != null && _EditorType == (EditorType) (-1))
                _EditorType = brushDescriptor._EditorType;
        }

        /// <summary>
        /// Gets or sets the editing type for the property.
        /// </summary>
        public EditorType Type
        {
            get
            {
                if (_EditorType == (EditorType)(-1))
                    _EditorType = EditorType.ThreeState;
                return _EditorType;
            }
            set
            {
                _EditorType = value;
            }
        }

        public enum EditorType
        {
            /// <summary>
            /// Specifies that the color is represented by a drop-down window for color editing.
            /// </summary>
            DropDown,
            /// <summary>
            /// Specifies that the property is represented by a single brush object.
            /// </summary>
            InRow,
            /// <summary>
            /// Specifies that the property can contain a solid color and gradient fills.
            /// </summary>
            ThreeState,
            /// <summary>
            /// Specifies that the property is represented by a single brush object.
            /// </summary>
            InCategory
        }
    }
}
