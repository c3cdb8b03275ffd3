/*
 * Edits a collection of primitive values in a multi-line text box, one item per line. Assigning
 * Collection fills CollectionType, which in turn fills CollectionMemberType, but each only when it
 * is still unset. Applying the template wires up the text box, fills it from the collection, and
 * marks every later text edit as pending. When the text box loses focus, pending text is parsed
 * line by line into a typed List and copied into the existing array or list, or into a new
 * instance when there is none. Escape reloads the text from the collection and drops pending
 * edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text;

namespace DevComponents.WPF.Controls
{
   /// <summary>
   /// Represents an editor that shows a collection of primitive values as lines of text.
   /// </summary>
   [DesignTimeVisible(false)]
   public class PrimitiveTypeCollectionEditor : Control
   {
      #region Fields

      /// <summary>
      /// Template part named TextBox; it is looked up only after the collection type passes the
      /// support check in OnApplyTemplate.
      /// </summary>
      private TextBox _textBox;
      /// <summary>
      /// Dirty flag: set by every TextChanged, cleared after the text box is filled from the
      /// collection and before text is written back, so each edit is parsed at most once.
      /// </summary>
      private bool _collectionChanged;
      /// <summary>
      /// True once this editor has created the collection itself (a new array or a
      /// default-constructed list); from then on, empty text sets Collection to null rather than
      /// keeping an empty instance.
      /// </summary>
      private bool _collectionInstantiated;

      #endregion

      static PrimitiveTypeCollectionEditor()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(PrimitiveTypeCollectionEditor), new FrameworkPropertyMetadata(typeof(PrimitiveTypeCollectionEditor)));
      }

      #region Public properties

      /// <summary>
      /// Identifies the <see cref="Collection"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty CollectionProperty = DependencyProperty.Register("Collection", typeof(object), typeof(PrimitiveTypeCollectionEditor), new PropertyMetadata(null,
         delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
         {
            // Takes CollectionType from the value's runtime type only when none is set, so an
            // explicit type is kept; that change may in turn fill CollectionMemberType.
            if (e.NewValue != null)
            {
               PrimitiveTypeCollectionEditor _editor = (PrimitiveTypeCollectionEditor)d;
               if (_editor.CollectionType == null)
                  _editor.CollectionType = e.NewValue.GetType();
            }
         },
         delegate(DependencyObject d, object baseValue)
         {
            // A string is coerced to null because it enumerates as characters, and PopulateTextBox
            // would otherwise show one character per line.
            return baseValue is String ? null : baseValue;
         }
      ));

      /// <summary>
      /// Gets or sets an object of the collection type for which the editor was created.
      /// </summary>
      /// <value>An object of the collection type for which the editor was created.</value>
      public object Collection
      {
         get { return (object)GetValue(CollectionProperty); }
         // SetCurrentValue changes the value without replacing a binding or style setter on the
         // property; the other setters below work the same way.
         set { SetCurrentValue(CollectionProperty, value); }
      }

      /// <summary>
      /// Identifies the <see cref="CollectionType"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty CollectionTypeProperty = DependencyProperty.Register("CollectionType", typeof(Type), typeof(PrimitiveTypeCollectionEditor), new PropertyMetadata(null,
         delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
         {
            if (e.NewValue != null)
            {
               PrimitiveTypeCollectionEditor _editor = (PrimitiveTypeCollectionEditor)d;
               // Derived only when unset, so an explicitly given member type wins; while it stays
               // null, PopulateList returns nothing and no text is written back.
               if (_editor.CollectionMemberType == null)
                  _editor.CollectionMemberType = ((Type)e.NewValue).GetCollectionMemberType();
            }
         }
      ));

      /// <summary>
      /// Gets or sets the <see cref="Type"/> of the collection.
      /// </summary>
      /// <value>The <see cref="Type"/> of the collection.</value>
      public Type CollectionType
      {
         get { return (Type)GetValue(CollectionTypeProperty); }
         set { SetCurrentValue(CollectionTypeProperty, value); }
      }

      /// <summary>
      /// Identifies the <see cref="CollectionMemberType"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty CollectionMemberTypeProperty = DependencyProperty.Register("CollectionMemberType", typeof(Type), typeof(PrimitiveTypeCollectionEditor));

      /// <summary>
      /// Gets or sets the <see cref="Type"/> of the member of the collection.
      /// </summary>
      /// <value>The <see cref="Type"/> of the member of the collection.</value>
      public Type CollectionMemberType
      {
         get { return (Type)GetValue(CollectionMemberTypeProperty); }
         set { SetCurrentValue(CollectionMemberTypeProperty, value); }
      }

      /// <summary>
      /// Identifies the <see cref="TrimWhiteSpace"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty TrimWhiteSpaceProperty =
          DependencyProperty.Register("TrimWhiteSpace", typeof(bool), typeof(PrimitiveTypeCollectionEditor),
            new UIPropertyMetadata(false));

      /// <summary>
      /// Gets or sets whether to trim whitespace from the beginning and end of each line.
      /// </summary>
      /// <value><b>True</b> to trim whitespace from the beginning and end of each line, otherwise <b>false</b>. The default value is <b>false</b>.</value>
      public bool TrimWhiteSpace
      {
         get { return (bool)GetValue(TrimWhiteSpaceProperty); }
         set { SetCurrentValue(TrimWhiteSpaceProperty, value); }
      }

      #endregion

      #region Base class overrides

      /// <summary>
      /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
      /// </summary>
      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         // An unsupported type disables the whole control and skips all wiring, so text is never
         // written back.
         if (!CollectionTypeIsSupported)
         {
            IsEnabled = false;
            return;
         }

         _textBox = GetTemplateChild("TextBox") as TextBox;
         // The resize thumb is optional; without it the editor keeps its size.
         Thumb _resizeThumb = GetTemplateChild("ResizeThumb") as Thumb;
         if (_resizeThumb != null)
            _resizeThumb.DragDelta += ResizeThumb_DragDelta;

         _textBox.Loaded += TextBox_Loaded;
         _textBox.LostFocus += TextBox_LostFocus;
         _textBox.TextChanged += TextBox_TextChanged;

         // Filled here and again from TextBox_Loaded; each fill resets the dirty flag.
         PopulateTextBox();
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         base.OnKeyDown(e);

         // Escape rebuilds the text from the collection and clears the dirty flag, so the
         // LostFocus that follows writes nothing.
         if (e.Key == Key.Escape)
            PopulateTextBox();
      }

      #endregion

      #region Private methods

      private bool CollectionTypeIsSupported
      {
         get
         {
             // A null collection is still supported when the editor can build one: PopulateArray
             // creates arrays at the parsed length, and other types need a public parameterless
             // constructor for CreateCollectionInstance.
             if (CollectionType == null || !CollectionType.IsCollection())
                  return false;

             if (Collection == null)
             {
                  if (CollectionType.IsArray)
                      return true;
                  if (CollectionType.GetConstructor(Type.EmptyTypes) == null)
                      return false;
             }

              return true;
         }
      }

      private void PopulateTextBox()
      {
         // Items are appended in their string form and separated with Environment.NewLine, so [1,
         // 2, 3] becomes three lines, with the caret placed at the end.
         IEnumerable _enumerable = Collection as IEnumerable;
         if (_enumerable != null)
         {
            bool _firstLine = true;
            StringBuilder _sb = new StringBuilder();
            foreach (var _item in _enumerable)
            {
               if (!_firstLine)
                  _sb.AppendLine();
               _firstLine = false;

               _sb.Append(_item);
            }

            _textBox.Text = _sb.ToString();
            _textBox.CaretIndex = _textBox.Text.Length;
         }
         else
            _textBox.Text = String.Empty;

         // Cleared last because assigning Text above raises TextChanged, which sets the flag
         // again.
         _collectionChanged = false;
      }

      private void PopulateCollection()
      {
         if (!_collectionChanged)
            return;

         // Cleared first, so a later LostFocus without new edits does nothing.
         _collectionChanged = false;

         IList _list = PopulateList();

         // Empty or unparsable text resets a collection that this editor created to null; a
         // collection supplied from outside is emptied in place instead, and an array is replaced
         // by a zero-length one.
         if (_collectionInstantiated)
         {
            if (_list == null || _list.Count == 0)
            {
               Collection = null;
               return;
            }
         }

         // Arrays are checked first; a type that matches none of the three branches is left
         // unchanged.
         if (CollectionType.IsArray)
            PopulateArray(_list ?? new ArrayList());
         else if (CollectionType.IsGenericList())
            PopulateGenericList(_list);
         else if (CollectionType.IsList())
            PopulateList(_list);

         // When the editor is hosted in a property grid, the row's editor refreshes its value
         // string so it shows the new contents.
         var it = DataContext as PropertyGridProperty;
         if (it != null)
         {
            var itemContainer = it.ParentCollection.OwnerGrid.FindContainer(it, false);
            if (itemContainer != null)
               itemContainer.Editor.UpdateValueString();
         }
      }

      private void PopulateArray(IList itemList)
      {
         Array _array = Collection as Array;
         // Arrays cannot change length, so a mismatch creates a new array of the member type and
         // replaces Collection; for example, an existing 3-element array with 2 parsed lines
         // becomes a new 2-element array. When the lengths are equal, the array is overwritten in
         // place.
         if (_array == null || _array.Length != itemList.Count)
         {
            _collectionInstantiated = true;
            _array = Array.CreateInstance(CollectionMemberType, itemList.Count);
            Collection = _array;
         }

         if (_array != null)
         {
            for (int _index = 0; _index < itemList.Count; _index++)
            {
               object _item = itemList[_index];
               _array.SetValue(_item, _index);
            }
         }
      }

      private void PopulateGenericList(IList itemList)
      {
         object _list = Collection;
         if (_list == null)
            Collection = _list = CreateCollectionInstance();

         if (_list == null)
            return;

         // dynamic binds Count, Clear, Insert, Add and RemoveAt on the concrete list at run time,
         // since its element type is known only from CollectionMemberType.
         dynamic _collection = _list;

         if (itemList == null || itemList.Count == 0)
         {
            _collection.Clear();
            return;
         }

         // Makes the first n entries match itemList: existing [1, 2, 3] with items [1, 3] keeps 1,
         // inserts 3 before 2 to give [1, 3, 2, 3], and the tail loop then trims it to [1, 3].
         for (int _index = 0; _index < itemList.Count; _index++)
         {
            dynamic _item = itemList[_index];

            if (_collection.Count > _index)
            {
               if (!_item.Equals(_collection[_index]))
               {
                  _collection.Insert(_index, _item);
               }
            }
            else
            {
               _collection.Add(_item);
            }
         }

         // Walks backward so each RemoveAt leaves the indexes still to be visited unchanged.
         for (int _index = _collection.Count - 1; _index >= itemList.Count; _index--)
         {
            _collection.RemoveAt(_index);
         }
      }

      private void PopulateList(IList itemList)
      {
         object _list = Collection;
         if (_list == null)
            Collection = _list = CreateCollectionInstance();

         IList _collection = _list as IList;
         if (_collection == null)
            return;

         if (itemList == null || itemList.Count == 0)
         {
            _collection.Clear();
            return;
         }

         for (int _index = 0; _index < itemList.Count; _index++)
         {
            if (_collection.Count > _index)
            {
               // Entries are compared with the object != operator, that is, by reference; any
               // mismatch inserts the new item and shifts the old one right, and the tail removal
               // below drops whatever was pushed past the new count.
               if (_collection[_index] != itemList[_index])
               {
                  _collection.Insert(_index, itemList[_index]);
               }
            }
            else
            {
               _collection.Add(itemList[_index]);
            }
         }

         for (int _index = _collection.Count - 1; _index >= itemList.Count; _index--)
         {
            _collection.RemoveAt(_index);
         }
      }

      private object CreateCollectionInstance()
      {
         object _result = null;
         // Without a public parameterless constructor nothing is created, and both list writers
         // then return without writing.
         if (CollectionType.GetConstructor(Type.EmptyTypes) != null)
         {
            _result = Activator.CreateInstance(CollectionType);
            _collectionInstantiated = true;
         }

         return _result;
      }

      private IList PopulateList()
      {
          Type _memberType = CollectionMemberType;
          if (_memberType == null)
              return null;

          // Empty text yields null rather than an empty list; PopulateCollection treats the two
          // alike.
          String _text = _textBox.Text;
          if (String.IsNullOrEmpty(_text))
              return null;

          bool _isString = _memberType == typeof(String);

          // Builds a List of the member type so parsed values keep their real type when copied
          // into the target.
          var _genericListType = typeof(List<>).MakeGenericType(_memberType);
          var _genericList = (dynamic)Activator.CreateInstance(_genericListType);

          // Splitting on '\n' leaves a trailing '\r' from CRLF line endings, which is stripped
          // below.
          String[] _lines = _text.Split('\n');
          foreach (String _line in _lines)
          {
              // String lines keep their whitespace and blank lines unless TrimWhiteSpace is set:
              // lines 'a', '' and ' b ' stay three strings, or become just 'a' and 'b' when
              // trimming.
              if (_isString)
              {
                  String _s = _line.TrimEnd('\r');
                  if (TrimWhiteSpace)
                  {
                      _s = _s.Trim();
                      if (String.IsNullOrWhiteSpace(_s))
                          continue;
                  }

                  _genericList.Add(_s);
              }
              else
              {
                  // Other member types are always trimmed and blank lines dropped, and a line that
                  // fails conversion is skipped; for example, int lines '1', 'x' and '3' give [1,
                  // 3].
                  String _s = _line.Trim();
                  if (!String.IsNullOrWhiteSpace(_s))
                  {
                      try
                      {
                          dynamic _value = Convert.ChangeType(_s, _memberType);
                          _genericList.Add(_value);
                      }
                      catch (FormatException)
                      {
                      }
                      catch (OverflowException)
                      {
                      }
                  }
              }
          }

          return _genericList;
      }

       #endregion

       #region EventHandlers

       private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
       {
           // Width grows as the thumb moves left, and a host Popup is shifted by the same amount:
           // ActualWidth 200 with a change of -20 gives width 220 and moves the popup 20 to the
           // left.
           double _minWidth = MinWidth;
           double _widthDelta = e.HorizontalChange;
           double _width = ActualWidth - _widthDelta;
           Popup _popup = null;

           if (_widthDelta != 0)
           {
               _popup = this.GetVisualParent<Popup>(includeLogicals: true);
               if (_popup != null)
                   _minWidth = Math.Max(_minWidth, _popup.MinWidth);

               // Clamped to the larger of the control's and the popup's MinWidth, with the delta
               // recomputed from the clamped width: ActualWidth 200, MinWidth 250 and a change of
               // +30 give width 250 and a delta of -50.
               if (_minWidth > _width)
               {
                   _width = _minWidth;
                   _widthDelta = ActualWidth - _width;
               }

               if (_popup != null)
                    _popup.HorizontalOffset += _widthDelta;
           }

           Width = _width;

           // Height follows the drag directly, with a floor of 10.
           Height = Math.Max(10, ActualHeight + e.VerticalChange);
       }

       private void TextBox_Loaded(object sender, RoutedEventArgs e)
       {
           PopulateTextBox();
       }

       private void TextBox_LostFocus(object sender, RoutedEventArgs e)
       {
           // Writes back only after an edit, so moving focus away without typing leaves the
           // collection untouched.
           if (_collectionChanged)
               PopulateCollection();
       }

       private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
       {
          _collectionChanged = true;
       }

       #endregion
   }
}
