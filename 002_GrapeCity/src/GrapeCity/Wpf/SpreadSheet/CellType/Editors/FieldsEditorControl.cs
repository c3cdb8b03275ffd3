using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// An input control made of fields (number, date and time): its editor is a FieldsEditor and
    /// its fields and display fields live in its logical tree.
    /// </summary>
    public abstract class FieldsEditorControl : EditBase
    {
        /// <summary>
        /// By how much a spin changes a field; fields add themselves as owners.
        /// </summary>
        public static readonly DependencyProperty SpinIncrementProperty = DependencyProperty.Register(
            "SpinIncrement", typeof(int), typeof(FieldsEditorControl), new FrameworkPropertyMetadata(1));

        /// <summary>
        /// Coerces a value that was never set to null, so "not set" and "set to the default" stay
        /// apart.
        /// </summary>
        internal static object CoerceNullForUnsetValue(DependencyObject d, object value)
        {
            return value == DependencyProperty.UnsetValue ? null : value;
        }

        public int SpinIncrement
        {
            get { return (int)GetValue(SpinIncrementProperty); }
            set { SetValue(SpinIncrementProperty, value); }
        }

        internal FieldsEditor FieldsEditor
        {
            get { return Editor as FieldsEditor; }
        }

        internal FieldsEditor InnerEditor
        {
            get { return Editor as FieldsEditor; }
        }

        /// <summary>
        /// The layers that show the alternate text and the display fields take the control's
        /// font and the alternate text colour.
        /// </summary>
        internal void EnsureAlternateTextAttachedProperties(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }
            foreach (DependencyProperty property in new DependencyProperty[] { TextElement.FontFamilyProperty, TextElement.FontSizeProperty, TextElement.FontStyleProperty, TextElement.FontWeightProperty, TextElement.FontStretchProperty })
            {
                element.SetBinding(property, new System.Windows.Data.Binding { Source = this, Path = new PropertyPath(property) });
            }
        }

        /// <summary>
        /// Adds a field to the logical tree so it inherits the control's properties.
        /// </summary>
        internal void AddLogicalField(object field)
        {
            AddLogicalChild(field);
        }

        internal void RemoveLogicalField(object field)
        {
            RemoveLogicalChild(field);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                FieldsEditor editor = FieldsEditor;
                if (editor == null)
                {
                    return base.LogicalChildren;
                }
                return editor.GetLogicalChildren();
            }
        }
    }

    /// <summary>
    /// A control with a drop-down part.
    /// </summary>
    internal interface IDropDown
    {
        bool AllowDropDownOpen { get; }

        bool AutoOpenDropDown { get; }

        bool IsDropDownOpen { get; set; }
    }
}
