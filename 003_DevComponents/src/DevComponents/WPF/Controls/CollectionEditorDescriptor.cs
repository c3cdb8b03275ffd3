using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a descriptor that can be used to describe collections that can be edited using collection editor.
    /// </summary>
    public class CollectionEditorDescriptor : EditorDescriptor
    {
        #region Private Fields

        /// <summary>
        /// This sentinel means no custom text was given. In that case the default converter formats
        /// the value instead of showing fixed text.
        /// </summary>
        private const string NoValueText = "TEXT_UNSET_VALUE";
        private static CollectionTextConverter _CollectionDisplayTextConverter;
        private string _Text;
        private string _TitleText;
        private IList _NewItemTypes;
        private PropertyDefinitionCollection _MemberPropertyDefinitionCollection;
        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CollectionEditorDescriptor class.
        /// </summary>
        public CollectionEditorDescriptor()
        {
            // Collections are edited in a dialog, not typed in the cell.
            EnableInCellEditing = false;
            Text = NoValueText;
            Title = "Collection Editor";
        }

        /// <summary>
        /// Initializes a new instance of the CollectionEditorDescriptor class.
        /// </summary>
        /// <param name="newItemTypes">Types of the new items.</param>
        public CollectionEditorDescriptor(params Type[] newItemTypes)
            : this()
        {
            _NewItemTypes = newItemTypes;
            // The title names only the first type, so an empty argument list throws here.
            Title = "Collection Editor: " + newItemTypes[0].Name;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Gets the style used to represent the property value.
        /// </summary>
        /// <param name="property">The <see cref="PropertyGridItem"/> to get the style for.</param>
        /// <returns>The style used to represent the property value.</returns>
        public override Style GetEditorStyle(PropertyGridItem property)
        {
            return property.TryFindResource(PropertyGridEditor.DefaultCollectionEditorStyleKey) as Style;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the <see cref="IValueConverter"/> to use to convert the property value to a string.
        /// </summary>
        public override IValueConverter ToStringValueConverter
        {
            get
            {
                // Once custom text is set, the cell shows that text for every value instead of the
                // formatted collection.
                if (Text != NoValueText && _ValueConverter == null)
                {
                    if (_CollectionDisplayTextConverter == null)
                        _CollectionDisplayTextConverter = new CollectionTextConverter();
                    _ValueConverter = _CollectionDisplayTextConverter;
                }
                return base.ToStringValueConverter;
            }
        }

        /// <summary>
        /// Gets or sets the default displayed string for the in-cell editor.
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        /// <summary>
        /// Gets or sets the tile to use for the collection editor dialog.
        /// </summary>
        public string Title
        {
            get { return _TitleText; }
            set { _TitleText = value; }
        }

        /// <summary>
        /// Gets the type of the new items that can be added in the collection editor.
        /// </summary>
        public IList NewItemTypes
        {
            get
            {
                if (_NewItemTypes == null)
                    _NewItemTypes = new List<Type>();
                return _NewItemTypes;
            }
        }

        /// <summary>
        /// Gets or sets the property definitions used to populate PropertyGrid for collection editor.
        /// </summary>
        public PropertyDefinitionCollection PropertyGridPropertyDefinitions
        {
            get { return _MemberPropertyDefinitionCollection; }
            set { _MemberPropertyDefinitionCollection = value; }
        }

        #endregion
        /// <summary>
        /// IValueConverter implementation for collection values.
        /// </summary>
        private class CollectionTextConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                PropertyGridProperty gridProperty = parameter as PropertyGridProperty;
                if (gridProperty != null)
                {
                    CollectionEditorDescriptor desc = gridProperty.EditorDescriptor as CollectionEditorDescriptor;
                    if (desc != null)
                    {
                        return desc.Text;
                    }
                }

                // Shown when there is no collection descriptor to supply the text.
                return "(Collection)";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
