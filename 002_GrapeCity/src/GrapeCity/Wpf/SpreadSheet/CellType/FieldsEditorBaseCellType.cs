using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// The base of the cell types whose editor is made of fields (the mask): their editors take
    /// the cell type's input method settings, and the arrow keys move between fields only while
    /// the editor handles the navigation keys.
    /// </summary>
    public abstract class FieldsEditorBaseCellType : EditBaseCellType
    {
        protected FieldsEditorBaseCellType()
        {
        }

        private protected FieldsEditorBaseCellType(FieldsEditorBaseCellType source) :
                base(source)
        {
        }

        /// <summary>
        /// Whether the cell type's editor edits field by field.
        /// </summary>
        internal abstract bool UsesFieldEditing
        {
            get;
        }

        internal override void PrepareEditElement(FrameworkElement element)
        {
            this.ApplyInputMethodSettings(element);
            base.PrepareEditElement(element);
        }

        /// <summary>
        /// Gives an element the input method settings the cell type sets (IsInputMethodEnabled,
        /// ImeState, ImeConversionMode, ImeSentenceMode, InputScope); those left unset are cleared
        /// back to the element's own.
        /// </summary>
        internal void ApplyInputMethodSettings(FrameworkElement element)
        {
            this.ApplyInputMethodSetting(element, "IsInputMethodEnabled", InputMethod.IsInputMethodEnabledProperty);
            this.ApplyInputMethodSetting(element, "ImeState", InputMethod.PreferredImeStateProperty);
            this.ApplyInputMethodSetting(element, "ImeConversionMode", InputMethod.PreferredImeConversionModeProperty);
            this.ApplyInputMethodSetting(element, "ImeSentenceMode", InputMethod.PreferredImeSentenceModeProperty);
            this.ApplyInputMethodSetting(element, "InputScope", InputMethod.InputScopeProperty);
        }

        private void ApplyInputMethodSetting(FrameworkElement element, string name, DependencyProperty property)
        {
            if (this.IsValueSet(name))
            {
                element.SetValue(property, this.GetValue(name, null));
            }
            else
            {
                element.ClearValue(property);
            }
        }

        /// <summary>
        /// Who handles the arrow keys in a fields editor: when the editor does, Left and Right
        /// move the caret and between fields and never leave; otherwise they leave the editor at
        /// either end of its text, so the spreadsheet moves to the next cell.
        /// </summary>
        internal static void ApplyNavigationKeys(EditBase editor, ProcessNavigationKeys keys)
        {
            if (((editor == null) 
                        || (editor.Editor == null)))
            {
                return;
            }
            editor.Editor.ExitOnLeftRightKey = ((keys == ProcessNavigationKeys.Editor) 
                        ? ExitOnLeftRightKey.None : ExitOnLeftRightKey.Both);
        }
    }
}
