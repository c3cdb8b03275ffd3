using System;
using System.Collections;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// An editor descriptor to create an editor which allows users to edit Lists of primitives (strings and any other value types)
	/// </summary>
	public class PrimitiveCollectionEditorDescriptor : EditorDescriptor
   {
      private static PrimitiveCollectionConverter _PrimitiveCollectionConverter;
      private string _Text;

      /// <summary>
      /// Initializes a new instance of the <see cref="PrimitiveCollectionEditorDescriptor"/> class.
      /// </summary>
      public PrimitiveCollectionEditorDescriptor()
      {
         // Lists are edited through a dedicated editor, not by typing in the cell, so the cell
         // shows Text until in-cell editing is enabled.
         EnableInCellEditing = false;
      }

      public override Style GetEditorStyle(PropertyGridItem property)
      {
         return property.TryFindResource(PropertyGridEditor.DefaultPrimitiveTypeCollectionEditorStyleKey) as Style;
      }

      /// <summary>
      /// Copy definition values to the current, used to copy a shared technique to be editable
      /// </summary>
      /// <param name="editorDescriptor">source to copy from</param>
      internal override void MergeFrom(EditorDescriptor editorDescriptor)
      {
         var pcEditorDescriptor = editorDescriptor as PrimitiveCollectionEditorDescriptor;
         if (pcEditorDescriptor != null)
         {
            // Only an unset Text is filled in, so a value set on this instance survives the merge.
            if (_Text == null)
            {
               Text = pcEditorDescriptor.Text;
            }
         }

         base.MergeFrom(editorDescriptor);
      }

      /// <summary>
      /// A ValueConverter to join items in a list together using , as a delimiter
      /// </summary>
      public override IValueConverter ToStringValueConverter
      {
         get
         {
            if (_ValueConverter == null)
            {
               // One converter instance is shared by every list descriptor; the per-property
               // settings come from the converter parameter.
               _ValueConverter = _PrimitiveCollectionConverter ?? (_PrimitiveCollectionConverter = new PrimitiveCollectionConverter());
            }
            return base.ToStringValueConverter;
         }
      }

      /// <summary>
      /// Text to display when the list contains no values
      /// </summary>
      public string Text
      {
         get
         {
            if (_Text == null)
            {
               _Text = "(List)";
            }

            return _Text;
         }
         set { _Text = value; }
      }

      /// <summary>
      /// Gets or sets whether values will have whitespace trimmed from the start and end
      /// </summary>
      public bool TrimWhiteSpace { get; set; }

      #region class PrimitiveCollectionConverter

      /// <summary>
      /// A ValueConverter to join items in a list together using , as a delimiter
      /// </summary>
      private class PrimitiveCollectionConverter : IValueConverter
      {
         /// <summary>
         /// Returns a string representing a List of values joined together with , as seperators
         /// </summary>
         public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
            var editorDescriptor = GetEditorDescriptor(parameter as PropertyGridProperty);
            // When in-cell editing is off, the placeholder text is always shown, even for a
            // non-empty list.
            if (editorDescriptor != null && !editorDescriptor.EnableInCellEditing)
            {
               return editorDescriptor.Text;
            }

            var list = value as IList; 
            if (list != null)
            {
               if (list.Count > 0)
               {
                  var builder = new StringBuilder();
                  foreach (var item in list)
                  {
                     builder.Append(item);
                     builder.Append(", ");
                  }

                  var lst = builder.ToString();
                  if (lst != null)
                     if (lst.Length > 0)
                        return lst.Remove(lst.Length - 2);
               }
            }

            if (editorDescriptor != null)
            {
               return editorDescriptor.Text;
            }

            // This is reached only without a descriptor and with a value that is not a non-empty
            // list; a null value throws here.
            return value.ToString();
         }

         public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
            var p = parameter as PropertyGridProperty;
            if (p != null)
            {
               var editorDescriptor = GetEditorDescriptor(p);
               var list = p.Value as IList;
               // When the property holds no list, a new one of the declared type is created. A
               // type that is not an IList yields null.
               if (list == null)
                  list = Activator.CreateInstance(p.PropertyType) as IList;

               if (list == null)
                  return null;

               // The existing list is cleared in place before parsing, so an empty entry or the
               // placeholder text empties it even though null is returned.
               list.Clear();

               var text = (string) value;
               if (string.IsNullOrEmpty(text) || text == editorDescriptor.Text)
                  return null;

               var memberType = p.PropertyType.GetCollectionMemberType();
               // Empty entries are dropped, so "1,,2" gives two items. Every item is trimmed,
               // regardless of TrimWhiteSpace.
               var values = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

               if (values != null && values.Length > 0)
               {
                  foreach (var v in values)
                  {
                     object conversion = v.Trim();
                     if (memberType != typeof(string))
                        conversion = System.Convert.ChangeType(conversion, memberType);

                     list.Add(conversion);
                  }

               }
               return list;
            }
            return null;
         }

         private PrimitiveCollectionEditorDescriptor GetEditorDescriptor(PropertyGridProperty property)
         {
            if (property != null)
            {
               return property.EditorDescriptor as PrimitiveCollectionEditorDescriptor;
            }
            return null;
         }
      }

      #endregion
   }
}
