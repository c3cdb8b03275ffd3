using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// An editor descriptor which enables a choice of values to be selected (Enum, List, Array, etc.)
	/// </summary>
	public class SelectorEditorDescriptor : EditorDescriptor
   {
      private IList _PossibleValues;
      private Type _PossibleValuesSource;
      /// <summary>
      /// -1 marks the editor type as not set, so the getter defaults it to DropDown.
      /// </summary>
      private EditorType _Type = (EditorType)(-1);

      /// <summary>
      /// Selectors do not allow in-cell typing unless PrepareEditor turns it on for auto-complete.
      /// </summary>
      public SelectorEditorDescriptor() : base(false)
      {
      }

      public SelectorEditorDescriptor(params object[] possibleValues)
         : this()
      {
         _PossibleValues = possibleValues;
      }

      public override Style GetEditorStyle(PropertyGridItem property)
      {
         // An explicit list of values wins over a source type; with neither, null is returned and
         // the default style applies.
         if (PossibleValues != null && PossibleValues.Count > 0)
            return property.TryFindResource(PropertyGridEditor.DefaultSelectorEditorStyleKey) as Style;
         else if (PossibleValuesSource != null)
            return property.TryFindResource(PropertyGridEditor.DefaultStaticMemberEditorStyleKey) as Style;

         return null;
      }

      protected internal override void PrepareEditor(PropertyGridEditor editor)
      {
         if (AutoComplete != AutoCompleteOptions.None)
         {
            // Auto-complete needs typed input, so it forces in-cell editing and falls back to the
            // possible values for suggestions.
            EnableInCellEditing = true;
            if (AutoCompleteList == null)
               AutoCompleteList = PossibleValues;
         }
         base.PrepareEditor(editor);
      }

      /// <summary>
      /// Type of editor UI to use when editing
      /// </summary>
      public enum EditorType
      {
         /// <summary>
         /// DevComponents.WPF.Controls.ComboBoxEx dropdown will be shown
         /// </summary>
         DropDown,
         /// <summary>
         /// Inlined editor will be displayed without popup shown first
         /// </summary>
         InLine,
      }

      /// <summary>
      /// Gets the possible values for this Editor - these could be any value from an Enum, List, etc. to display for selection
      /// </summary>
      public IList PossibleValues
      {
         get
         {
            if (_PossibleValues == null)
            {
               // Created on first read, so callers can add values without a null check.
               _PossibleValues = new List<object>();
            }
            return _PossibleValues;
         }
      }

      /// <summary>
      /// Gets or sets the static enumeration type that contains the values that should be used as the possible values for the editor
      /// </summary>
      /// <remarks>Each enumerated value will be shown in the possible values and available in the drop down for editing.</remarks>
      public Type PossibleValuesSource
      {
         get { return _PossibleValuesSource; }
         set { _PossibleValuesSource = value; }
      }

      public EditorType Type
      {
         get
         {
            if (_Type == (EditorType)(-1))
            {
               _Type = EditorType.DropDown;
            }
            return _Type;
         }
         set { _Type = value; }
      }
   }
}
