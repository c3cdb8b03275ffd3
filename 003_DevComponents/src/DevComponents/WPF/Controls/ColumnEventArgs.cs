using System;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Names the column a ColumnDefinitionCollection event is about.
    /// </summary>
    public class ColumnEventArgs : EventArgs
    {
        public ColumnEventArgs(ColumnDefinition column)
        {
            Column = column;
        }

        public ColumnDefinition Column { get; private set; }
    }

    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);
}
