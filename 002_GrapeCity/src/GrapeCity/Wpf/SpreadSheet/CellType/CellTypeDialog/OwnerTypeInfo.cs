using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The type whose property a dialog page edits, with the name it is shown by.
    /// </summary>
    internal sealed class OwnerTypeInfo
    {
        public OwnerTypeInfo(Type type, string name)
        {
            this.Type = type;
            this.Name = name;
        }

        public Type Type { get; private set; }

        public string Name { get; private set; }
    }
}
