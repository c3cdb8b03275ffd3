using System;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a description for a DataFormField. 
    /// </summary>
    public class DataFormFieldDescriptor
    {
        /// <summary>
        /// Plain holder with no validation; any field may stay null, and nothing here checks that
        /// PropertyType matches the property named by PropertyName.
        /// </summary>
        string _displayName;
        string _propertyName;
        Type _propertyType;
        EditorSettings _editorSettings;

        /// <summary>
        /// Gets or sets the display name displayed in the label of the editor.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the property bound to the editor.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        /// <summary>
        /// Gets or sets the type of the property bound to the editor.
        /// </summary>
        /// <value>The type of the property.</value>
        public Type PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; }
        }

        /// <summary>
        /// Gets or sets the editor settings.
        /// </summary>
        /// <value>The editor settings.</value>
        public EditorSettings EditorSettings
        {
            get { return _editorSettings; }
            set { _editorSettings = value; }
        }
    }
}
