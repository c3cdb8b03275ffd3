using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// Describes the property a dialog page edits: its owner, type and name.
    /// </summary>
    internal sealed class PropertyDescriptorInfo
    {
        public PropertyDescriptorInfo(OwnerTypeInfo owner, Type propertyType, string name)
        {
            this.Owner = owner;
            this.PropertyType = propertyType;
            this.Name = name;
        }

        public OwnerTypeInfo Owner { get; private set; }

        public Type PropertyType { get; private set; }

        public string Name { get; private set; }
    }
}
