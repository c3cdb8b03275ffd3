using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a group of inputs that work together to enter date, time and calendar values.
    /// </summary>
    [DesignTimeVisible(false)]
    public class DateTimeGroup:EditorInputGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeGroup"/> class.
        /// </summary>
        public DateTimeGroup()
            : base()
        {
        }
    }
}
