using System;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    public class ColorEditorDescriptor : ValueTypeEditorDescriptor
    {
        /// <summary>
        /// Gets the style used to represent the property value.
        /// </summary>
        /// <param name="property">The <see cref="PropertyGridItem"/> to get the style for.</param>
        /// <returns>The style used to represent the property value.</returns>
        public override Style GetEditorStyle(PropertyGridItem property)
        {
            return property.TryFindResource(PropertyGridEditor.DefaultColorEditorStyleKey) as Style;
        }

        /// <summary>
        /// Base flags merge first. The color editor type is copied only if it was never set or
        /// read, because reading Type fixes it at ThreeState.
        /// </summary>
        internal override void MergeFrom(EditorDescriptor descriptor)
        {
            base.MergeFrom(descriptor);
            ColorEditorDescriptor colorDescriptor = descriptor as ColorEditorDescriptor;
            if (colorDescriptor != null && _EditorType == (EditorType) (-1))
                _EditorType = colorDescriptor._EditorType;
        }

        /// <summary>
        /// Gets or sets the editing type for the property.
        /// </summary>
        public EditorType Type
        {
            get
            {
                if (_EditorType == (EditorType) (-1))
                    _EditorType = EditorType.ThreeState;
                return _EditorType;
            }
            set
            {
                _EditorType = value;
            }
        }

        EditorType _EditorType = (EditorType) (-1);

        /// <summary>
        /// Specifies the editing technique for provided color value.
        /// </summary>
        public enum EditorType
        {
            /// <summary>
            /// Specifies that the color value will be edited in a drop-down window.
            /// </summary>
            DropDown,
            /// <summary>
            /// Specifies that the property is represented by a single color object.
            /// </summary>
            InRow,
            /// <summary>
            /// Specifies that the property can contain a solid color, or a color object that represents a system color.
            /// </summary>
            ThreeState,
            /// <summary>
            /// Specifies that the property is represented by a single color object.
            /// </summary>
            InCategory
        }
    }
}
