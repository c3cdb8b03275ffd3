/*
 * Adds attached properties to TextBox: masked input, select-all on focus or load, rejection of
 * non-numeric input, Enter-to-update, format rebinding, autocomplete and a text push. Most change
 * callbacks find the real TextBox, then get or create its TextBoxHelper through a weakly held
 * registry and set the matching helper property. Each helper setter attaches or detaches its own
 * event handlers on that box. Work that needs a loaded box is handed to a Loaded handler while the
 * box isn't loaded yet. StringFormat uses no helper; it rebuilds the Text binding directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;


namespace DevComponents.WPF.Controls
{
   public static partial class TextBoxBehavior
   {
      /// <summary>
      /// Created lazily by GetHelper on first use; maps each TextBox to its TextBoxHelper through
      /// weak references.
      /// </summary>
      private static HelperRegistry<TextBox> _helpers;

      /// <summary>
      /// A non-null mask creates the box's helper; a null, empty or whitespace mask removes masked
      /// input from an existing helper. Only TextBox targets are acted on.
      /// </summary>
      public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached(
          "Mask", typeof(string), typeof(TextBoxBehavior), new UIPropertyMetadata(null, OnMaskChanged));

      public static string GetMask(DependencyObject obj)
      {
         return (string)obj.GetValue(MaskProperty);
      }

      public static void SetMask(DependencyObject obj, string value)
      {
         obj.SetValue(MaskProperty, value);
      }

      /// <summary>
      /// Acts as a one-way push: each change to a non-null value overwrites the real TextBox's
      /// text, moves the caret to the end and focuses the box, while null is ignored. Change
      /// callbacks fire only when the value changes, so setting the same string a second time does
      /// nothing.
      /// </summary>
      public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(
          "Text", typeof(string), typeof(TextBoxBehavior), new UIPropertyMetadata(null, OnTextChanged));

      public static string GetText(DependencyObject obj)
      {
         return (string)obj.GetValue(TextProperty);
      }

      public static void SetText(DependencyObject obj, string value)
      {
         obj.SetValue(TextProperty, value);
      }

      /// <summary>
      /// Routed into TextBoxHelper.StringFormat, which stores it as the helper's initial-text value
      /// and uses it to decide whether a Loaded handler is needed.
      /// </summary>
      public static readonly DependencyProperty InitialTextProperty = DependencyProperty.RegisterAttached(
          "InitialText", typeof(string), typeof(TextBoxBehavior), new UIPropertyMetadata(null, OnInitialTextChanged));

      public static string GetInitialText(DependencyObject obj)
      {
         return (string)obj.GetValue(InitialTextProperty);
      }

      public static void SetInitialText(DependencyObject obj, string value)
      {
         obj.SetValue(InitialTextProperty, value);
      }

      public static readonly DependencyProperty SelectAllOnFocusProperty = DependencyProperty.RegisterAttached(
          "SelectAllOnFocus", typeof(bool), typeof(TextBoxBehavior), new UIPropertyMetadata(false, OnSelectAllOnFocusChanged));

      public static bool GetSelectAllOnFocus(DependencyObject obj)
      {
         return (bool)obj.GetValue(SelectAllOnFocusProperty);
      }

      public static void SetSelectAllOnFocus(DependencyObject obj, bool value)
      {
         obj.SetValue(SelectAllOnFocusProperty, value);
      }

      public static readonly DependencyProperty SelectAllOnLoadProperty = DependencyProperty.RegisterAttached(
          "SelectAllOnLoad", typeof(bool), typeof(TextBoxBehavior), new UIPropertyMetadata(false, OnSelectAllOnLoadChanged));

      public static bool GetSelectAllOnLoad(DependencyObject obj)
      {
         return (bool)obj.GetValue(SelectAllOnLoadProperty);
      }

      public static void SetSelectAllOnLoad(DependencyObject obj, bool value)
      {
         obj.SetValue(SelectAllOnLoadProperty, value);
      }

      /// <summary>
      /// When non-null, typed input is swallowed if the resulting text is not a number of this
      /// type; acts only on TextBox targets.
      /// </summary>
      public static readonly DependencyProperty RejectNonNumericValuesForTypeProperty = DependencyProperty.RegisterAttached(
          "RejectNonNumericValuesForType", typeof(Type), typeof(TextBoxBehavior), new UIPropertyMetadata(null, OnRejectNonNumericTypeChanged));

      public static Type GetRejectNonNumericValuesForType(TextBox obj)
      {
         return (Type)obj.GetValue(RejectNonNumericValuesForTypeProperty);
      }

      public static void SetRejectNonNumericValuesForType(TextBox obj, Type value)
      {
         obj.SetValue(RejectNonNumericValuesForTypeProperty, value);
      }

      /// <summary>
      /// When true, Enter or Return writes the Text binding to its source and reads it back.
      /// </summary>
      public static readonly DependencyProperty UpdateOnEnterProperty = DependencyProperty.RegisterAttached(
          "UpdateOnEnter", typeof(bool), typeof(TextBoxBehavior), new UIPropertyMetadata(false, OnUpdateOnEnterChanged));

      public static bool GetUpdateOnEnter(TextBox obj)
      {
         return (bool)obj.GetValue(UpdateOnEnterProperty);
      }

      public static void SetUpdateOnEnter(TextBox obj, bool value)
      {
         obj.SetValue(UpdateOnEnterProperty, value);
      }

      /// <summary>
      /// Unlike the other properties this one uses no helper: it rebuilds the Text binding with
      /// this format. A null value is ignored, so clearing the property leaves the last format in
      /// place.
      /// </summary>
      public static readonly DependencyProperty StringFormatProperty = DependencyProperty.RegisterAttached(
         "StringFormat", typeof(string), typeof(TextBoxBehavior), new PropertyMetadata(null, OnStringFormatChanged));

      public static string GetStringFormat(TextBox obj)
      {
         return (string)obj.GetValue(StringFormatProperty);
      }

      public static void SetStringFormat(TextBox obj, string value)
      {
         obj.SetValue(StringFormatProperty, value);
      }

      /// <summary>
      /// One-shot Loaded handler: it unsubscribes itself first so a later reload doesn't rebind
      /// again, then retries the rebinding with the property's current value.
      /// </summary>
      private static void AdaptStringFormat(object sender, RoutedEventArgs e)
      {
         TextBox textBox = (TextBox)sender;
         textBox.Loaded -= AdaptStringFormat;
         AdaptStringFormat(textBox, GetStringFormat(textBox));
      }

      /// <summary>
      /// Returns false when Text has no binding yet, and the caller then decides whether to retry.
      /// A Binding can't be changed once it is in use, so a fresh one is built from the current
      /// binding's settings with only StringFormat replaced.
      /// </summary>
      private static bool AdaptStringFormat(TextBox textBox, string stringFormat)
      {
         BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
         if (bindingExpression == null)
         {
            return false;
         }

         Binding parentBinding = bindingExpression.ParentBinding;
         if (parentBinding == null)
         {
            return false;
         }

         Binding binding = new Binding()
         {
            Path = parentBinding.Path,
            Mode = parentBinding.Mode,
            Converter = parentBinding.Converter,
            ConverterParameter = parentBinding.ConverterParameter,
            ConverterCulture = parentBinding.ConverterCulture,
            FallbackValue = parentBinding.FallbackValue,
            TargetNullValue = parentBinding.TargetNullValue,
            BindingGroupName = parentBinding.BindingGroupName,
            UpdateSourceTrigger = parentBinding.UpdateSourceTrigger,
            ValidatesOnDataErrors = parentBinding.ValidatesOnDataErrors,
            ValidatesOnExceptions = parentBinding.ValidatesOnExceptions,
            NotifyOnValidationError = parentBinding.NotifyOnValidationError,
            NotifyOnSourceUpdated = parentBinding.NotifyOnSourceUpdated,
            NotifyOnTargetUpdated = parentBinding.NotifyOnTargetUpdated,
            StringFormat = stringFormat,
         };

         // A Binding accepts only one of RelativeSource, ElementName and Source, so the first one
         // set on the old binding is carried over; with none set, the new binding resolves against
         // the DataContext as the old one did.
         if (parentBinding.RelativeSource != null)
         {
            binding.RelativeSource = parentBinding.RelativeSource;
         }
         else if (parentBinding.ElementName != null)
         {
            binding.ElementName = parentBinding.ElementName;
         }
         else if (parentBinding.Source != null)
         {
            binding.Source = parentBinding.Source;
         }

         if (parentBinding.ValidationRules != null && parentBinding.ValidationRules.Count > 0)
         {
            foreach (ValidationRule validationRule in parentBinding.ValidationRules)
            {
               binding.ValidationRules.Add(validationRule);
            }
         }

         // SetBinding replaces the old expression, so Text is refreshed from the source with the
         // new format.
         textBox.SetBinding(TextBox.TextProperty, binding);

         return true;
      }


      /// <summary>
      /// Off by default; any other value creates the helper and makes it react to text changes
      /// against AutoCompleteList.
      /// </summary>
      public static readonly DependencyProperty AutoCompleteOptionsProperty = DependencyProperty.RegisterAttached(
         "AutoCompleteOptions", typeof(AutoCompleteOptions), typeof(TextBoxBehavior), new PropertyMetadata(AutoCompleteOptions.Off, OnAutoCompleteOptionsChanged));

      public static AutoCompleteOptions GetAutoCompleteOptions(DependencyObject obj)
      {
         return (AutoCompleteOptions)obj.GetValue(AutoCompleteOptionsProperty);
      }

      public static void SetAutoCompleteOptions(DependencyObject obj, AutoCompleteOptions value)
      {
         obj.SetValue(AutoCompleteOptionsProperty, value);
      }

      /// <summary>
      /// The candidate list for autocomplete; items are compared through Convert.ToString. It has
      /// no default or callback, so a new list takes effect on the next typed character.
      /// </summary>
      public static readonly DependencyProperty AutoCompleteListProperty = DependencyProperty.RegisterAttached(
         "AutoCompleteList", typeof(IList), typeof(TextBoxBehavior));

      /// <summary>
      /// Returns null when the value is unset or is not an IList, and autocomplete then does
      /// nothing.
      /// </summary>
      public static IList GetAutoCompleteList(FrameworkElement obj)
      {
         object value = obj.GetValue(AutoCompleteListProperty);
         return value as IList;
      }

      public static void SetAutoCompleteList(FrameworkElement obj, IList value)
      {
         obj.SetValue(AutoCompleteListProperty, value);
      }

      #region Attached Properties Implementation...

      /// <summary>
      /// Resolves the TextBox an attached property should act on: the element itself, or a TextBox
      /// found below it. If nothing is found and the element isn't loaded yet, it calls
      /// DispatcherHelper.WaitForPriority with ContextIdle before searching again, so a template
      /// applied in the meantime can supply the box. May return null.
      /// </summary>
      private static TextBox GetRealTextControl(FrameworkElement element)
      {
          if (element == null)
              return null;

         TextBox box = element as TextBox;
         if (box != null)
            return box;

         // Find the first text box decedant.
         box = element.GetFirstDescendent<TextBox>(null);
         if (box != null)
            return box;

         if (element.IsLoaded == false)
         {
            DispatcherHelper.WaitForPriority(DispatcherPriority.ContextIdle);

            // try again after idle process
            box = element.GetFirstDescendent<TextBox>(null);
         }

         return box;
      }

      private partial class TextBoxHelper : IElementProvider<TextBox>
      {
         /// <summary>
         /// The one box this helper serves; every handler the helper installs is attached to it,
         /// and the registry matches helpers by it.
         /// </summary>
         private TextBox _textBox;
         /// <summary>
         /// Set while the helper itself rewrites Text for autocomplete, so HandleTextChanged
         /// ignores the TextChanged events that those writes raise.
         /// </summary>
         private bool _ignorePropertyChange;

         /// <summary>
         /// These flags make sure the Loaded and PreviewKeyDown handlers are each attached at most
         /// once, even though several settings share them.
         /// </summary>
         private bool _loadedHandlerIsInstalled;
         private bool _handlersAreInstalled;

         /// <summary>
         /// Index where the user's typed prefix ends and the autocompleted tail begins; -1 until
         /// the first match. It is clamped to the text length when text is removed, and used to
         /// reselect the tail after a rejected edit.
         /// </summary>
         private int _startPositionOfPropertyThatAffectsBehaviorAppearance = -1;

         /// <summary>
         /// Null whenever no mask is active; the input and key handlers test it to decide whether
         /// masking applies.
         /// </summary>
         private MaskedTextProvider _maskProvider;
         private bool _selectAll;
         private bool _selectAllOnLoad;
         /// <summary>
         /// Holds the value set through the StringFormat property below, which the InitialText
         /// attached property feeds; blank text is stored as null.
         /// </summary>
         private string _initialText;
         private bool _updateOnEnter;
         private Type _rejectType;
         private AutoCompleteOptions _autoComplete;

         public TextBoxHelper(TextBox textBox)
         {
            this._textBox = textBox;
         }

         public TextBox Element { get { return this._textBox; } }


         /// <summary>
         /// Setting a mask always builds a fresh provider, with '_' as the prompt and prompt
         /// characters accepted as input. The key-down hook is reorganized only after _maskProvider
         /// changes, because OrganizeKeyDownEventsGrabber reads Mask. On a loaded box the current
         /// text is refitted at once; otherwise the work waits for the Loaded handler.
         /// </summary>
         public string Mask
         {
            get { return this._maskProvider == null ? null : this._maskProvider.Mask; }
            set
            {
               if (string.IsNullOrWhiteSpace(value))
               {
                  if (this._maskProvider != null)
                  {
                     this._textBox.PreviewTextInput -= MaskedTextBox_PreviewTextInput;
                     this._maskProvider = null;
                  }
               }
               else
               {
                  // Subscribe only on the change from no mask to a mask, so changing one mask to
                  // another doesn't attach the handler twice.
                  if (this._maskProvider == null)
                  {
                     // Do hooking
                     this._textBox.PreviewTextInput += MaskedTextBox_PreviewTextInput;
                  }

                  this._maskProvider = new MaskedTextProvider(value, CultureInfo.CurrentUICulture, true, '_', ' ', false);
               }

               this.OrganizeKeyDownEventsGrabber();

               if (this._textBox.IsLoaded)
               {
                  if (this._maskProvider != null)
                  {
                     this.TrySetTextWithMask();
                  }
               }
               else
               {
                  this.InstallOrRemoveLoadedEvent();
               }
            }
         }

         /// <summary>
         /// Subscribes to GotKeyboardFocus only while enabled. If the box already has focus when
         /// the setting is enabled, no focus event will come, so SelectAll is queued at Input
         /// priority instead.
         /// </summary>
         public bool SelectAllOnFocus
         {
            get { return this._selectAll; }
            set
            {
               if (value != this._selectAll)
               {
                  this._selectAll = value;

                  if (this._selectAll)
                  {
                     this._textBox.GotKeyboardFocus += HandleGotKeyboardFocus;

                     if (this._textBox.IsKeyboardFocused)
                     {
                        this._textBox.Dispatcher.BeginInvoke(
                              new Action(this._textBox.SelectAll), DispatcherPriority.Input);
                     }
                  }
                  else
                  {
                     this._textBox.GotKeyboardFocus -= HandleGotKeyboardFocus;
                  }
               }
            }
         }

         /// <summary>
         /// Selection on load is done by the Loaded handler, which is attached only while the box
         /// isn't loaded.
         /// </summary>
         public bool SelectAllOnLoad
         {
            get { return this._selectAllOnLoad; }
            set
            {
               if (value != this._selectAllOnLoad)
               {
                  this._selectAllOnLoad = value;
                  this.InstallOrRemoveLoadedEvent();
               }
            }
         }

         public string StringFormat
         {
            get { return this._initialText; }
            set
            {
               if (value != this._initialText)
               {
                  // normalize specified value
                  if (string.IsNullOrWhiteSpace(value))
                  {
                     value = null;
                  }

                  this._initialText = value;
                  this.InstallOrRemoveLoadedEvent();
               }
            }
         }

         /// <summary>
         /// Shares the single PreviewKeyDown handler with the mask; setting it re-evaluates whether
         /// that handler is needed.
         /// </summary>
         public bool UpdateOnEnter
         {
            get { return this._updateOnEnter; }
            set
            {
               this._updateOnEnter = value;
               this.OrganizeKeyDownEventsGrabber();
            }
         }

         /// <summary>
         /// A non-null type adds RejectingMaskKeyDown to PreviewTextInput, and null removes it.
         /// </summary>
         public Type RejectNonNumericType
         {
            get { return this._rejectType; }
            set
            {
               this._rejectType = value;

               if (this._rejectType != null)
               {
                  this._textBox.PreviewTextInput += this.RejectingMaskKeyDown;
               }
               else
               {
                  this._textBox.PreviewTextInput -= this.RejectingMaskKeyDown;
               }
            }
         }

         /// <summary>
         /// Only a change between Off and a non-Off value alters the TextChanged subscription;
         /// switching between non-Off modes only changes how HandleTextChanged compares text and
         /// whether free text is allowed.
         /// </summary>
         public AutoCompleteOptions AutoCompleteMode
         {
            get { return this._autoComplete; }
            set
            {
               if (value != this._autoComplete)
               {
                  this._autoComplete = value;

                  if (this._autoComplete != AutoCompleteOptions.Off)
                  {
                     this._textBox.TextChanged += this.HandleTextChanged;
                  }
                  else
                  {
                     this._textBox.TextChanged -= this.HandleTextChanged;
                  }
               }
            }
         }

         #region Mask implementation...

         /// <summary>
         /// Takes over all typed input while a mask is set. The edit is applied to the
         /// MaskedTextProvider, the box's text is rebuilt from it, and the event is marked handled
         /// so the TextBox never inserts the characters itself.
         /// </summary>
         private void MaskedTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
         {
            if (this._maskProvider == null)
            {
               return;
            }

            // A caret at the end is pulled back onto the last character, then FixPos moves it
            // forward to the next editable position, skipping mask literals.
            int pos = this._textBox.SelectionStart;
            if (pos >= this._textBox.Text.Length)
            {
               pos = this._textBox.Text.Length - 1;
            }

            pos = FixPos(this._maskProvider, pos);

            if (this._textBox.SelectionLength > 0)
            {
               // when there is any selection, it will replace the current cursor 
               // character with entered character.
               string text = this._textBox.Text;
               text = text.Remove(pos, Math.Min(this._textBox.SelectionLength, text.Length - pos));
               text = text.Insert(pos, e.Text);

               // First the whole edited text is tried. If the provider rejects it, only the caret
               // position is overwritten, the rest of the selection is filled with spaces, and the
               // provider's test position becomes the new caret.
               if (this._maskProvider.Set(text))
               {
                  pos++;
               }
               else if (this._maskProvider.Replace(e.Text, pos))
               {
                  MaskedTextResultHint testPositionHint;
                  this._maskProvider.Replace(" ", pos + 1, pos + this._textBox.SelectionLength, out pos, out testPositionHint);
               }
            }
            else
            {
               // With Insert toggled on, typing overwrites; otherwise it inserts and shifts later
               // characters, and falls back to overwriting when the shift doesn't fit the mask.
               if (Keyboard.IsKeyToggled(Key.Insert))
               {
                  // If nothing selected and insert mode is on, replace with next character                        
                  if (this._maskProvider.Replace(e.Text, pos))
                  {
                     pos++;
                  }
               }
               else if (this._maskProvider.InsertAt(e.Text, pos))
               {
                  pos++;
               }
               else if (this._maskProvider.Replace(e.Text, pos))
               {
                  pos++;
               }
            }

            // Example: with mask "(000)" and the caret on the '(' at 0, FixPos moves it to 1.
            // Typing 5 inserts there and pos becomes 2. The text is rebuilt as "(5__)" with the
            // caret at 2.
            pos = FixPos(this._maskProvider, pos);

            // Apply caret changes...
            TryReplaceText(pos);

            e.Handled = true;
         }

         /// <summary>
         /// Returns the first editable position at or after pos, or pos unchanged when the provider
         /// finds none.
         /// </summary>
         private static int FixPos(MaskedTextProvider provider, int pos)
         {
            int newPos = provider.FindEditPositionFrom(pos, true);
            if (newPos == -1)
            {
               return pos;
            }
            return newPos;
         }

         /// <summary>
         /// Handles keys that don't arrive as text input. It is installed while UpdateOnEnter is
         /// true or a mask is set, so each part checks its own setting.
         /// </summary>
         private void MaskedTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
         {
            // Try updating binding when Enter is pressed...
            if (this._updateOnEnter)
            {
               if (e.Key == Key.Enter || e.Key == Key.Return)
               {
                  BindingExpression be = this._textBox.GetBindingExpression(TextBox.TextProperty);

                  if (be != null)
                  {
                     // Writes the text to the source, then reads it back so the box shows the
                     // source's value, for example with a binding StringFormat applied.
                     be.UpdateSource();
                     be.UpdateTarget();
                  }
               }
            }

            // Apply mask changes...
            if (this._maskProvider == null)
            {
               return;
            }

            // Delete removes the character at the next editable position and shifts later ones
            // left; with the caret at the end of the text, the key is left to the TextBox.
            if (e.Key == Key.Delete)
            {
               if (this._textBox.SelectionStart < this._textBox.Text.Length)
               {
                  int pos = FixPos(this._maskProvider, this._textBox.SelectionStart);
                  if (this._maskProvider.RemoveAt(pos))
                  {
                     TryReplaceText(pos);
                  }

                  e.Handled = true;
               }
            }
            else if (e.Key == Key.Space)
            {
               // Space is inserted through the provider, and the key is consumed even when the
               // insert fails.
               int pos = FixPos(this._maskProvider, this._textBox.SelectionStart);
               if (this._maskProvider.InsertAt(" ", pos))
               {
                  TryReplaceText(pos);
               }

               e.Handled = true;
            }
            else if (e.Key == Key.Back)
            {
               // Backspace removes the character just before the caret, without FixPos, and leaves
               // the caret at that index; at position 0 the key is not handled.
               if (this._textBox.SelectionStart > 0)
               {
                  int pos = this._textBox.SelectionStart - 1;

                  if (this._maskProvider.RemoveAt(pos))
                  {
                     TryReplaceText(pos);
                  }

                  e.Handled = true;
               }
            }
         }

         /// <summary>
         /// Fits the box's existing text into a newly set mask. Whenever VerifyString fails, a
         /// space is inserted at the failing position and the check repeats. The loop stops on
         /// success or when the failing position no longer moves forward. If it never succeeds, the
         /// text is left as it was.
         /// </summary>
         private void TrySetTextWithMask()
         {
            MaskedTextResultHint resultHint;
            int testPosition = 0;

            string text = this._textBox.Text;
            int prevTestPosition = -1;
            bool succeeded=false;

            while(!(succeeded=this._maskProvider.VerifyString(text, out testPosition, out resultHint)) && testPosition > prevTestPosition)
            {
               // Add new space to the correct position.                        
               text=text.Insert(testPosition, " ");
               prevTestPosition = testPosition;
            }

            if (succeeded)
            {
               // Now set the text according to mask.
               this._maskProvider.Set(text);
               this.TryReplaceText(0);
            }
         }

         /// <summary>
         /// Shows the provider's whole content with prompts and literals, so the text always spans
         /// the full mask, then places the caret.
         /// </summary>
         private void TryReplaceText(int pos)
         {
            this._textBox.Text = this._maskProvider.ToString(true, true, 0, this._maskProvider.Length);
            this._textBox.SelectionStart = pos;
         }

         #endregion

         /// <summary>
         /// When focus comes from a left click, the box captures the mouse and swallows the coming
         /// button-up, so that button-up can't be processed by the TextBox and change the fresh
         /// select-all.
         /// </summary>
         private void HandleGotKeyboardFocus(object sender, RoutedEventArgs e)
         {
            if (this.SelectAllOnFocus)
            {
               if (Mouse.LeftButton == MouseButtonState.Pressed)
               {
                  // get capture and wait for mouse to be released
                  if (this._textBox.CaptureMouse())
                  {
                     this._textBox.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(this.HandleMouseLeftButtonUpEvent));
                  }
               }

               this._textBox.SelectAll();
            }
         }

         /// <summary>
         /// Runs once per captured click: it consumes the button-up, then removes itself and
         /// releases capture. RemoveHandler works with a new delegate because delegates over the
         /// same target and method compare equal.
         /// </summary>
         private void HandleMouseLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
         {
            e.Handled = true;

            this._textBox.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(this.HandleMouseLeftButtonUpEvent));
            this._textBox.ReleaseMouseCapture();
         }


         /// <summary>
         /// Checks the current text plus the typed characters against the numeric type. The
         /// candidate is the text with the selection replaced by the input at the caret.
         /// </summary>
         private void RejectingMaskKeyDown(object sender, TextCompositionEventArgs e)
         {
            TextBox textBox = (TextBox)sender;
            Type type = this._rejectType;

            // Example: with text "12", the caret at 2 and nothing selected, typing "a" gives
            // "12a"; if IsNumber reports false for the type, the input is marked handled and
            // dropped.
            string newText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);

            // Nothing has been added
            if (newText.Length == 0)
            {
               return;
            }

            e.Handled = ! newText.IsNumber(type);
         }

         #region Auto complete implementation...

         /// <summary>
         /// Autocompletes on each addition: the first list item that starts with the whole current
         /// text replaces it, and the appended tail is selected so further typing overwrites it.
         /// </summary>
         private void HandleTextChanged(object sender, TextChangedEventArgs e)
         {
            // Skips the TextChanged events raised by the helper's own Text writes below and in
            // HandleWithoutAnyFreeText.
            if (this._ignorePropertyChange)
            {
               return;
            }

            IList source = TextBoxBehavior.GetAutoCompleteList(this._textBox);
            if (source == null)
            {
               return;
            }

            // Verify new char(s) added only...
            bool addText = false;
            foreach (TextChange textChange in e.Changes)
            {
               if (textChange.AddedLength > 0)
               {
                  addText = true;
                  break;
               }
            }

            // Deletions don't autocomplete; they only keep the stored start position within the
            // shortened text.
            if (! addText)
            {
               // No text added but bounds changed...
               if (this._startPositionOfPropertyThatAffectsBehaviorAppearance > this._textBox.Text.Length)
               {
                  this._startPositionOfPropertyThatAffectsBehaviorAppearance = this._textBox.Text.Length;
               }

               return;
            }

            string text = this._textBox.Text;
            bool foundAny = false;
            foreach (object item in source)
            {
               string itemText = Convert.ToString(item);
               StringComparison stringComparison = (this.AutoCompleteMode & AutoCompleteOptions.DontConvertCase) == AutoCompleteOptions.DontConvertCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

               // Example: with the list {"Apple"} and "ap" typed without DontConvertCase, the
               // match ignores case. The start position becomes 2, the text becomes "Apple" in the
               // list's casing, and "ple" is selected.
               if (itemText.StartsWith(text, stringComparison))
               {
                  foundAny = true;

                  this._startPositionOfPropertyThatAffectsBehaviorAppearance = text.Length;
                  // The flag is raised around the Text write because that write fires TextChanged
                  // again and would re-enter this method.
                  this._ignorePropertyChange = true;
                  this._textBox.Text = itemText;
                  this._textBox.Select(this._startPositionOfPropertyThatAffectsBehaviorAppearance, itemText.Length - this._startPositionOfPropertyThatAffectsBehaviorAppearance);
                  this._ignorePropertyChange = false;
                  break;
               }
            }

            // Without FreeText, input that matches no item is undone. The undo is queued on the
            // dispatcher so it runs after this TextChanged event has finished, not inside it.
            if (! foundAny && (this.AutoCompleteMode & AutoCompleteOptions.FreeText) != AutoCompleteOptions.FreeText)
            {
               this._textBox.Dispatcher.BeginInvoke(new Action(HandleWithoutAnyFreeText));
            }
         }

         /// <summary>
         /// Reverts the last edit and, if a start position was recorded, reselects the
         /// autocompleted tail from there. The flag is reset in finally so an exception during Undo
         /// doesn't leave autocomplete switched off.
         /// </summary>
         private void HandleWithoutAnyFreeText()
         {
            this._ignorePropertyChange = true;

            try
            {
               this._textBox.Undo();

               string text=this._textBox.Text;
               if (! string.IsNullOrEmpty(text) && this._startPositionOfPropertyThatAffectsBehaviorAppearance >= 0)
               {
                  this._textBox.Select(this._startPositionOfPropertyThatAffectsBehaviorAppearance, text.Length - this._startPositionOfPropertyThatAffectsBehaviorAppearance);
               }
            }
            finally
            {
               this._ignorePropertyChange = false;
            }
         }

         #endregion

         /// <summary>
         /// Keeps exactly one PreviewKeyDown subscription while Enter handling or a mask needs it,
         /// and none otherwise.
         /// </summary>
         private void OrganizeKeyDownEventsGrabber()
         {
            bool needHandlers = this._updateOnEnter || this.Mask != null;

            if (this._handlersAreInstalled && !needHandlers)
            {
               this._textBox.PreviewKeyDown -= this.MaskedTextBox_PreviewKeyDown;
               this._handlersAreInstalled = false;
            }
            else if (!this._handlersAreInstalled && needHandlers)
            {
               this._textBox.PreviewKeyDown += this.MaskedTextBox_PreviewKeyDown;
               this._handlersAreInstalled = true;
            }
         }

         /// <summary>
         /// The Loaded handler is needed only before the box loads, and only for select-all on
         /// load, the initial-text value or a mask. Once the box is loaded, setters do their work
         /// directly or not at all.
         /// </summary>
         private void InstallOrRemoveLoadedEvent()
         {
            bool needLoadedEvent = !this._textBox.IsLoaded && (this.SelectAllOnLoad || this.StringFormat != null || this.Mask != null);

            if (this._loadedHandlerIsInstalled && ! needLoadedEvent)
            {
               this._textBox.Loaded -= this.LoadedHandler;
               this._loadedHandlerIsInstalled = false;
            }
            else if (!this._loadedHandlerIsInstalled && needLoadedEvent)
            {
               this._textBox.Loaded += this.LoadedHandler;
               this._loadedHandlerIsInstalled = true;
            }
         }
      }


      /// <summary>
      /// Returns the box's registered helper and creates and registers one only when create is
      /// true, so switching a feature off on a box without a helper allocates nothing. Returns null
      /// for a null box, or when no helper exists and create is false.
      /// </summary>
      private static TextBoxHelper GetHelper(TextBox textBox, bool create)
      {
         if (textBox == null)
         {
            return null;
         }

         if (_helpers == null)
         {
            _helpers = new HelperRegistry<TextBox>();
         }

         TextBoxHelper helper = _helpers.FindHelper(textBox) as TextBoxHelper;
         if (helper == null && create)
         {
            helper = new TextBoxHelper(textBox);

            _helpers.Register(helper);
         }

         return helper;
      }


      private static void OnMaskChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
      {
         TextBox box = obj as TextBox;
         if (box == null)
         {
            return;
         }

         // A helper is created only for a non-null mask; null passed to an existing helper clears
         // its mask.
         TextBoxHelper helper = GetHelper(box, e.NewValue != null);
         if (helper != null)
         {
            helper.Mask = (string)e.NewValue;
         }
      }

      private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
      {
         string text = e.NewValue as string;
         if (text == null)
         {
            return;
         }

         // Get the real text control... This is because cases that textbox
         // is a child control of another control.
         TextBox textBox = GetRealTextControl((FrameworkElement)obj);
         if (textBox != null)
         {
            textBox.Text = text;
            textBox.SelectionStart = text.Length;
            textBox.SelectionLength = 0;

            // If Focus returns false, it is retried once at ApplicationIdle priority on the
            // current thread's dispatcher.
            if (! textBox.Focus())
            {
               Dispatcher.CurrentDispatcher.BeginInvoke(new Func<bool>(textBox.Focus), DispatcherPriority.ApplicationIdle);
            }
         }
      }

      /// <summary>
      /// Reaches the real TextBox the same way the Text property does and stores the value through
      /// the helper's StringFormat setter; a null value doesn't create a helper.
      /// </summary>
      static void OnInitialTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         TextBox textBox = GetRealTextControl((FrameworkElement)d);
         if (textBox != null)
         {
            TextBoxHelper setterHelper = GetHelper(textBox, e.NewValue != null);
            if (setterHelper != null)
            {
               setterHelper.StringFormat = (string)e.NewValue;
            }
         }
      }

      private static void OnSelectAllOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         TextBox textBox = d as TextBox;
         if (textBox != null)
         {
            // Only create a helper if we need it.
            bool value = (bool)e.NewValue;
            TextBoxHelper helper = GetHelper(textBox, value);
            if (helper != null)
            {
               helper.SelectAllOnFocus = value;
            }
         }
      }

      private static void OnSelectAllOnLoadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         TextBox textBox = d as TextBox;
         if (textBox != null)
         {
            // Only create a helper if we need it.
            bool value = (bool)e.NewValue;
            TextBoxHelper helper = GetHelper(textBox, value);
            if (helper != null)
            {
               helper.SelectAllOnLoad = value;
            }
         }
      }

      private static void OnRejectNonNumericTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         TextBox textBox = d as TextBox;
         if (textBox != null)
         {
            // Only create a helper if we need it.
            TextBoxHelper helper = GetHelper(textBox, e.NewValue != null);
            if (helper != null)
            {
               helper.RejectNonNumericType = (Type)e.NewValue;
            }
         }
      }

      /// <summary>
      /// Casts directly, so a target that isn't a TextBox throws InvalidCastException; a helper is
      /// created only when the value is true.
      /// </summary>
      private static void OnUpdateOnEnterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
      {
         TextBox textBox = (TextBox)obj;

         bool value = (bool)e.NewValue;
         TextBoxHelper helper = GetHelper(textBox, value);
         if (helper != null)
         {
            helper.UpdateOnEnter = value;
         }
      }

      private static void OnStringFormatChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
      {
         string stringFormat = e.NewValue as string;
         if (stringFormat == null)
         {
            return;
         }

         TextBox box = (TextBox)obj;
         // With no binding yet on a box that isn't loaded, the rebinding is retried once on
         // Loaded; a loaded box without a binding gets no retry.
         if (!AdaptStringFormat(box, stringFormat) && box.IsLoaded == false)
         {
            // wait to try again after ui update to handle binding after
            // say a Combobox.SelectedItem change, which is somewhat common
            box.Loaded += AdaptStringFormat;
         }
      }

      /// <summary>
      /// Like the Text property, finds a TextBox inside composite controls; a target that isn't a
      /// FrameworkElement yields null and is ignored.
      /// </summary>
      private static void OnAutoCompleteOptionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
      {
         TextBox textBox = GetRealTextControl(obj as FrameworkElement);
         if (textBox != null)
         {
            // Only create a helper if we need it.
            AutoCompleteOptions value = (AutoCompleteOptions)e.NewValue;
            TextBoxHelper helper = GetHelper(textBox, value != AutoCompleteOptions.Off);
            if (helper != null)
            {
               helper.AutoCompleteMode = value;
            }
         }
      }

      #endregion
   }
}
