/*
 * Maps a property's type to the editor descriptor used to edit it, keeping one shared descriptor
 * per descriptor class in this collection. The indexer finds a descriptor by its exact class and,
 * on first request, creates it and adds it to the set, so later lookups return the same instance.
 * GetDescriptorForType tests the property type in a fixed order and picks the first match, falling
 * back to the plain EditorDescriptor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a collection of <see cref="EditorDescriptor"/> objects that specify strategy for editing objects of common types.
    /// </summary>
    public class EditorDescriptorSet : ObservableCollection<EditorDescriptor>
    {
        #region public EditorDescriptor this[Type editorDescriptorType] { get; }

        /// <summary>
        /// Gets the EditorDescriptor of the specified type.
        /// </summary>
        /// <param name="editorDescriptorType"></param>
        /// <returns></returns>
        public EditorDescriptor this[Type editorDescriptorType]
        {
            get
            {
                // Matches the exact runtime class only, so a subclass instance never answers for
                // its base class; with duplicates the last one added wins.
                EditorDescriptor descriptor = this.Where(ed => ed.GetType() == editorDescriptorType).LastOrDefault();
                // A type not derived from EditorDescriptor yields null rather than a new entry,
                // and creation needs a public parameterless constructor.
                if (descriptor == null && typeof(EditorDescriptor).IsAssignableFrom(editorDescriptorType))
                {
                    descriptor = (EditorDescriptor) Activator.CreateInstance(editorDescriptorType);
                    this.Add(descriptor);
                }
                return descriptor;
            }
        }
        #endregion
        #region public virtual EditorDescriptor GetDescriptorForType(Type propertyType) { ... }

        /// <summary>
        /// Returns the EditorDescriptor for the property type.
        /// </summary>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public virtual EditorDescriptor GetDescriptorForType(Type propertyType)
        {
            if (propertyType == null)
                return this[typeof(EditorDescriptor)];

            // For Nullable<T> the checks below also test the underlying type, so bool? gets the
            // same BooleanEditorDescriptor as bool.
            bool nullable = propertyType.IsNullable();
            if (propertyType == typeof(bool) || (nullable && Nullable.GetUnderlyingType(propertyType) == typeof(bool)))
            {
                return this[typeof(BooleanEditorDescriptor)];
            }

            // Booleans and enums are value types, so these checks must run before the value-type
            // check further down.
            if (propertyType.IsEnum || (nullable && Nullable.GetUnderlyingType(propertyType).IsEnum))
            {
                return this[typeof(EnumEditorDescriptor)];
            }

            if (propertyType == typeof(Color) || (nullable && Nullable.GetUnderlyingType(propertyType) == typeof(Color)))
            {
                return this[typeof(ColorEditorDescriptor)];
            }

            // Only a property declared exactly as Brush matches; a property declared as a Brush
            // subclass falls through.
            if (propertyType == typeof(Brush))
            {
                return this[typeof(BrushEditorDescriptor)];
            }

            if (StaticMemberPicker.KnownClassTypes.ContainsKey(propertyType))
            {
                // Built fresh on each call and not added to the set.
                return new SelectorEditorDescriptor()
                    {
                        PossibleValuesSource = StaticMemberPicker.KnownClassTypes[propertyType]
                    };
            }

            if (propertyType.IsValueType || (nullable && Nullable.GetUnderlyingType(propertyType).IsValueType))
            {
                return this[typeof(ValueTypeEditorDescriptor)];   
            }

            if(propertyType.IsCollection())
            {
                Type collectionMemberType = propertyType.GetCollectionMemberType();
                if (collectionMemberType != null)
                {
                    if (propertyType.IsList())
                    {
                        // A List<int>, for example, gets the primitive collection editor, while a
                        // list of other classes gets the general one.
                        if (IsPrimitiveType(collectionMemberType))
                            return this[typeof(PrimitiveCollectionEditorDescriptor)];

                        return this[typeof(CollectionEditorDescriptor)];
                    }

                    if (propertyType.IsArray && IsPrimitiveType(collectionMemberType))
                        return this[typeof(PrimitiveCollectionEditorDescriptor)];
                }

                // Also fresh and unshared, with in-cell editing switched off.
                return new EditorDescriptor() { EnableInCellEditing = false };
            }
            
            return this[typeof(EditorDescriptor)];
        }

        private bool IsPrimitiveType(Type type)
        {
            if (type == null)
                return false;

            // Besides CLR primitives, string and decimal count as primitive members.
            return type.IsPrimitive || type.Equals(typeof(string)) || type.Equals(typeof(decimal));
        }

        #endregion
    }
}
