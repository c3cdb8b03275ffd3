/*
 * Shows a value and lets it be edited in place, keeping typed text apart from the bound value
 * until a commit. ContentString is bound two-way to the control's own Content with an explicit
 * trigger, plus a converter and a validation rule taken from EditorSettings. Typed text marks a
 * pending change. A commit pushes the text into Content, then pushes Content into Content's own
 * binding source, and then raises ChangeCommitted. Enter, losing keyboard focus and a dialog that
 * returns true all commit; Escape and a cancelled dialog re-read both bindings. Private flags
 * shared by these methods keep the echo of a pushed value from counting as a new edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace DevComponents.WPF.Controls
{
	[DesignTimeVisible(false)]
	public partial class EditingContentControl : ContentControl
	{
        #region Static

        /// <summary>
        /// Theme resource keys are scoped to this type, so styles and brushes can be looked up by
        /// these fields from XAML or code.
        /// </summary>
        public static readonly ComponentResourceKey DefaultEditingTemplateKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultEditingTemplateKey");
		public static readonly ComponentResourceKey DefaultEnumEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultEnumEditorStyleKey");
		public static readonly ComponentResourceKey DefaultBooleanEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultBooleanEditorStyleKey");
		public static readonly ComponentResourceKey DefaultNumericEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultNumericEditorStyleKey");
		public static readonly ComponentResourceKey DefaultDateEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultDateEditorStyleKey");
		/// <summary>
		/// The resource id string here is DefaultTimeEditorStyleKey, not the field's name, so
		/// resources must be keyed through this field.
		/// </summary>
		public static readonly ComponentResourceKey DefaultTimeOfDayEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultTimeEditorStyleKey");
		public static readonly ComponentResourceKey DefaultDialogWindowEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultDialogWindowEditorStyleKey");
		public static readonly ComponentResourceKey DefaultDataFormEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultDataFormEditorStyleKey");
		public static readonly ComponentResourceKey DefaultSelectorEditorStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DefaultSelectorEditorStyleKey");
		public static readonly ComponentResourceKey TextBoxStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "TextBoxStyleKey");
		public static readonly ComponentResourceKey DropDownBorderStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "DropDownBorderStyleKey");
		public static readonly ComponentResourceKey EditingTextBoxSelectionBrushKey = new ComponentResourceKey(typeof(EditingContentControl), "EditingTextBoxSelectionBrushKey");
		public static readonly ComponentResourceKey EditingBorderBrushKey = new ComponentResourceKey(typeof(EditingContentControl), "EditingBorderBrushKey");
		public static readonly ComponentResourceKey EditingBackgroundKey = new ComponentResourceKey(typeof(EditingContentControl), "EditingBackgroundKey");
		public static readonly ComponentResourceKey EditingBorderThicknessKey = new ComponentResourceKey(typeof(EditingContentControl), "EditingBorderThicknessKey");
		public static readonly ComponentResourceKey EditingForegroundKey = new ComponentResourceKey(typeof(EditingContentControl), "EditingForegroundKey");
		public static readonly ComponentResourceKey ToggleButtonGlyphBrushKey = new ComponentResourceKey(typeof(EditingContentControl), "ToggleButtonGlyphBrushKey");
		public static readonly ComponentResourceKey ToggleButtonStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "ToggleButtonStyleKey");
		public static readonly ComponentResourceKey ButtonStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "ButtonStyleKey");
		public static readonly ComponentResourceKey CheckBoxStyleKey = new ComponentResourceKey(typeof(EditingContentControl), "CheckBoxStyleKey");

		#endregion

		/// <summary>
		/// Handlers receive the shared ChangeCommittedEventArgs, which carries the value before the
		/// pending edit and the value that was committed.
		/// </summary>
		public delegate void ChangeCommittedEventHandler(object sender, ChangeCommittedEventArgs e);

		public event ChangeCommittedEventHandler ChangeCommitted
		{
			add { AddHandler(ChangeCommittedEvent, value); }
			remove { RemoveHandler(ChangeCommittedEvent, value); }
		}

		/// <summary>
		/// Raised from _CommitPendingChanges only after Content has been pushed to an active
		/// binding, and it bubbles up to ancestors.
		/// </summary>
		public static readonly RoutedEvent ChangeCommittedEvent =
			EventManager.RegisterRoutedEvent("ChangeCommitted", RoutingStrategy.Bubble,
				typeof(ChangeCommittedEventHandler), typeof(EditingContentControl));

		/// <summary>
		/// Raised while IsEditing is being coerced; a handler that sets Handled makes the coercion
		/// return the opposite of the requested value.
		/// </summary>
		public static readonly RoutedEvent IsEditingChangingEvent = EventManager.RegisterRoutedEvent(
			"IsEditingChanging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditingContentControl));

		public event RoutedEventHandler IsEditingChanging
		{
			add { AddHandler(IsEditingChangingEvent, value); }
			remove { RemoveHandler(IsEditingChangingEvent, value); }
		}

		public static readonly RoutedEvent IsEditingChangedEvent = EventManager.RegisterRoutedEvent(
			"IsEditingChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditingContentControl));

		public event RoutedEventHandler IsEditingChanged
		{
			add { AddHandler(IsEditingChangedEvent, value); }
			remove { RemoveHandler(IsEditingChangedEvent, value); }
		}

		/// <summary>
		/// Like most setters here, this one uses SetCurrentValue, so assigning from code keeps any
		/// binding or style value that feeds the property.
		/// </summary>
		public bool AlwaysShowTextBox
		{
			get { return (bool)GetValue(AlwaysShowTextBoxProperty); }
			set { SetCurrentValue(AlwaysShowTextBoxProperty, value); }
		}

		/// <summary>
		/// When EditorSettings is set and nothing else supplies a value, _ReplaceContentBinding
		/// binds this property to the settings' property of the same name.
		/// </summary>
		public static readonly DependencyProperty AlwaysShowTextBoxProperty = DependencyProperty.Register(
				"AlwaysShowTextBox", typeof (bool), typeof (EditingContentControl), new UIPropertyMetadata(false));
		
		public bool CommitOnContentChanged
		{
			get { return (bool)GetValue(CommitOnContentChangedProperty); }
			set { SetCurrentValue(CommitOnContentChangedProperty, value); }
		}

		/// <summary>
		/// When true, every accepted change to Content is committed at once from OnContentChanged
		/// instead of waiting for Enter or loss of focus.
		/// </summary>
		public static readonly DependencyProperty CommitOnContentChangedProperty =
			DependencyProperty.Register("CommitOnContentChanged", typeof(bool),
				typeof(EditingContentControl), new UIPropertyMetadata(false));
		
		public object ContentString
		{
			get { return GetValue(ContentStringProperty); }
			set { SetCurrentValue(ContentStringProperty, value); }
		}

		/// <summary>
		/// Holds the text form of Content through the binding built in _ReplaceContentBinding; each
		/// change is passed to _ContentModified as strings, and non-string values arrive as null.
		/// </summary>
		public static readonly DependencyProperty ContentStringProperty = DependencyProperty.Register(
				"ContentString", typeof(object), typeof(EditingContentControl), new UIPropertyMetadata(null,
				(s, e) => ((EditingContentControl)s)._ContentModified(e.OldValue as string, e.NewValue as string)));

		/// <summary>
		/// This setter uses SetValue, unlike the others, so assigning from code replaces a binding
		/// on the property.
		/// </summary>
		public Type DialogWindowType
		{
			get { return (Type)GetValue(DialogWindowTypeProperty); }
			set { SetValue(DialogWindowTypeProperty, value); }
		}
        
		/// <summary>
		/// _ShowDialogWindow creates this type through its parameterless constructor and shows it
		/// modally.
		/// </summary>
		public static readonly DependencyProperty DialogWindowTypeProperty = 
			DependencyProperty.Register("DialogWindowType", typeof(Type), typeof(EditingContentControl), new PropertyMetadata(null));

		public ControlTemplate DropDownTemplate
		{
			get { return (ControlTemplate)GetValue(DropDownTemplateProperty); }
			set { SetCurrentValue(DropDownTemplateProperty, value); }
		}
		
		public static readonly DependencyProperty DropDownTemplateProperty = DependencyProperty.Register(
				"DropDownTemplate", typeof(ControlTemplate), typeof(EditingContentControl), new UIPropertyMetadata(null));

		/// <summary>
		/// Defaults to true, unlike the other bool properties here, which mostly default to false.
		/// </summary>
		public bool DropDownClosesOnClick
		{
			get { return (bool)GetValue(DropDownClosesOnClickProperty); }
			set { SetCurrentValue(DropDownClosesOnClickProperty, value); }
		}
		
		public static readonly DependencyProperty DropDownClosesOnClickProperty =
			DependencyProperty.Register("DropDownClosesOnClick", typeof(bool), typeof(EditingContentControl), new PropertyMetadata(true));

		public ControlTemplate EditingTemplate
		{
            get { return (ControlTemplate)GetValue(EditingTemplateProperty);}
            set { SetCurrentValue(EditingTemplateProperty, value);}
		}

		public static readonly DependencyProperty EditingTemplateProperty =
			DependencyProperty.Register("EditingTemplate", typeof(ControlTemplate),
			                            typeof(EditingContentControl), new UIPropertyMetadata(null));

		public Brush EditingBackground
		{
            get { return (Brush)GetValue(EditingBackgroundProperty);}
            set { SetCurrentValue(EditingBackgroundProperty, value);}
		}

		public static readonly DependencyProperty EditingBackgroundProperty =
			DependencyProperty.Register("EditingBackground", typeof(Brush),
			                            typeof(EditingContentControl), new UIPropertyMetadata(null));

		public Brush EditingBorderBrush
		{
            get { return (Brush)GetValue(EditingBorderBrushProperty);}
            set { SetCurrentValue(EditingBorderBrushProperty, value);}
		}

		public static readonly DependencyProperty EditingBorderBrushProperty =
			DependencyProperty.Register("EditingBorderBrush", typeof(Brush),
			                            typeof(EditingContentControl), new UIPropertyMetadata(null));

		public Thickness EditingBorderThickness
		{
            get { return (Thickness)GetValue(EditingBorderThicknessProperty);}
            set { SetCurrentValue(EditingBorderThicknessProperty, value);}
		}

		public static readonly DependencyProperty EditingBorderThicknessProperty =
			DependencyProperty.Register("EditingBorderThickness", typeof(Thickness), typeof(EditingContentControl));

		/// <summary>
		/// The attached form lets EditorSettings be stored on other objects; _ShowDialogWindow uses
		/// it to hand the settings to the dialog window.
		/// </summary>
		public static EditorSettings GetEditorSettings(DependencyObject obj)
		{
			return (EditorSettings) obj.GetValue(EditorSettingsProperty);
		}

		public static void SetEditorSettings(DependencyObject obj, EditorSettings value)
		{
			obj.SetValue(EditorSettingsProperty, value);
		}
		
		public EditorSettings EditorSettings
		{
            get { return (EditorSettings)GetValue(EditorSettingsProperty);}
            set { SetCurrentValue(EditorSettingsProperty, value);}
		}

		/// <summary>
		/// The change callback only acts on an EditingContentControl; on any other object the value
		/// is just stored.
		/// </summary>
		public static readonly DependencyProperty EditorSettingsProperty =
			DependencyProperty.RegisterAttached("EditorSettings", typeof (EditorSettings),
			                                    typeof (EditingContentControl),
			                                    new UIPropertyMetadata(null, (d, e) =>
			                                    {
				                                    var control = d as EditingContentControl;
				                                    if (control != null)
					                                    control._EditorSettingsChanged((EditorSettings)e.OldValue, (EditorSettings)e.NewValue);
			                                    }));

		internal string InitialText
		{
			get { return (string)GetValue(InitialTextProperty); }
			set { SetCurrentValue(InitialTextProperty, value); }
		}
        
		internal static readonly DependencyProperty InitialTextProperty = DependencyProperty.Register(
				"InitialText", typeof (string), typeof (EditingContentControl), new UIPropertyMetadata(null));

		public bool IsButtonHighlightedOnMouseOver
		{
			get { return (bool)GetValue(IsButtonHighlightedOnMouseOverProperty); }
			set { SetCurrentValue(IsButtonHighlightedOnMouseOverProperty, value); }
		}

		public static readonly DependencyProperty IsButtonHighlightedOnMouseOverProperty =
			DependencyProperty.Register("IsButtonHighlightedOnMouseOver", typeof (bool),
			                            typeof (EditingContentControl), new UIPropertyMetadata(true));

		public bool IsDialogWindowOpen
		{
			get { return (bool) GetValue(IsDialogWindowOpenProperty); }
		    set { SetCurrentValue(IsDialogWindowOpenProperty, value);}
		}

		/// <summary>
		/// Every change is forwarded to _IsDialogWindowOpenChanged. While it is true,
		/// _ContentModified ignores text changes and losing focus does not commit.
		/// </summary>
		public static readonly DependencyProperty IsDialogWindowOpenProperty = DependencyProperty.Register(
				"IsDialogWindowOpen", typeof (bool), typeof (EditingContentControl), new UIPropertyMetadata(false,
				(s, e) => ((EditingContentControl)s)._IsDialogWindowOpenChanged((bool)e.NewValue)));

		public bool IsEditing
		{
			get { return (bool) GetValue(IsEditingProperty); }
		    set { SetCurrentValue(IsEditingProperty, value);}
		}

		/// <summary>
		/// IsEditingChanging is raised on every coercion. When it is handled, the coerced value is
		/// the negation of the requested one, so a request to set true with the event handled
		/// yields false.
		/// </summary>
		public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
				"IsEditing", typeof (bool), typeof (EditingContentControl), new UIPropertyMetadata(false, 
				(s, e) => ((EditingContentControl)s)._IsEditingChanged((bool)e.NewValue), (d, b) =>
				{
					bool result = ((EditingContentControl)d)._OnIsEditingChanging();
					if (result)
						return !(bool)b;
					return b;
				}));
		
		public bool IsInCellEditingEnabled
		{
			get { return (bool)GetValue(IsInCellEditingEnabledProperty); }
			set { SetCurrentValue(IsInCellEditingEnabledProperty, value); }
		}

		public static readonly DependencyProperty IsInCellEditingEnabledProperty =
			DependencyProperty.Register("IsInCellEditingEnabled", typeof(bool), typeof(EditingContentControl), new PropertyMetadata(true));
        
		/// <summary>
		/// The class handler is registered with handledEventsToo set to true, so it also sees key
		/// presses that inner controls have already marked handled.
		/// </summary>
		static EditingContentControl()
		{
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditingContentControl), 
                                                     new FrameworkPropertyMetadata(typeof(EditingContentControl)));
            // A date picker keeps the Enter it reads its typed date on; the edit commits on it too.
            EventManager.RegisterClassHandler(typeof(EditingContentControl), KeyDownEvent, new KeyEventHandler((s, e) =>
            {
                // Only handled keys from a date picker's text box are replayed; unhandled keys
                // already reach OnKeyDown through the normal override.
                if (e.Handled && e.OriginalSource is DatePickerTextBox)
                    ((EditingContentControl)s).OnKeyDown(e);
            }), true);
		}

        /// <summary>
        /// Without EditorSettings, ContentString still needs its binding to Content; when settings
        /// are present, _EditorSettingsChanged has already built it with their converter.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (EditorSettings == null)
                _ReplaceContentBinding();
        }

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
            // The first non-null content fixes PropertyType when the settings have none. This runs
            // even before loading, so later values are checked against it.
            var editorSettings = EditorSettings;
            if (editorSettings != null && editorSettings.PropertyType == null && newContent != null)
                editorSettings.PropertyType = newContent.GetType();
            // Changes made before the control is loaded, such as initial binding values, never
            // start a pending commit.
            if (!IsLoaded)
                return;
            // A false result means Content was just replaced by a converted value, and that nested
            // change has already done the work below.
            if (!_OnContentChanged(newContent))
                return;
			if ((newContent != null && newContent.Equals(oldContent)) || (newContent == null && oldContent == null))
				return;
		    // A new Content value supersedes any typed text that has not been pushed yet.
		    // _ContentChangedPending makes _ContentModified ignore the text refresh that follows.
		    if (_ContentModifiedPending)
		        _ContentModifiedPending = false;
		    _ContentChangedPending = true;
			// Creates the shared args only if none exist, so OldValue stays the value from before
			// the first change of a pending edit.
			_RaiseChangeCommittedEvent(oldContent);
			if (CommitOnContentChanged)
				_CommitPendingChanges(true);
		}
	    /// <summary>
	    /// Returns false only after replacing Content with a value converted to PropertyType. For
	    /// example, with PropertyType int and content "42", Convert.ChangeType gives 42, and
	    /// assigning it re-enters OnContentChanged with an int. A value that is already assignable,
	    /// a null value, or a missing PropertyType all return true.
	    /// </summary>
	    private bool _OnContentChanged(object newContent)
	    {
	        if (newContent == null)
	            return true;
            var targetType = EditorSettings != null ? EditorSettings.PropertyType : null;
            if (targetType == null)
                return true;
	        var newType = newContent.GetType();
			if(targetType.IsAssignableFrom(newType))
				return true;
			var convertible = newContent as IConvertible;
	        if (convertible != null)
	        {
	            // A failed conversion is swallowed, and the unconverted content then goes on as a
	            // normal change.
	            try
	            {
	                object result = Convert.ChangeType(convertible, targetType);
	                Content = result;
	                return false;
	            }
	            catch
	            {
	            }
	        }
	        return true;
	    }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Focus moves the keyboard onto this control so that inner editors store their typed
            // text before the commit reads it.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (IsEditing)
                {
                    bool focusResult = Focus();
                    // Creating the args here with the current Content as OldValue keeps the value
                    // from before _CommitModified pushes the typed text. If nothing was typed, the
                    // commit finds Content equal to OldValue and stops.
                    _RaiseChangeCommittedEvent(Content).CommittTriggeredByEnterKey = true;
                    _CommitPendingChanges(false);
                    IsEditing = false;
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if(IsEditing)
                {
					Focus();
					IsEditing = false;
                    // Re-reading both bindings from their sources throws away typed text and any
                    // uncommitted Content. It runs once the edit has ended, as the keyboard leaving
                    // the editor lets a spinner or date picker store its typed text first.
                    ClearPendingChanges();
                    e.Handled = true;
                }
            }
        }

		/// <summary>
		/// A commit happens only when focus has left this control and all its children; focus
		/// moving between inner parts of the editor keeps the edit open.
		/// </summary>
		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);
			if (!IsDialogWindowOpen && !IsKeyboardFocusWithin && IsEditing)
			{
				// A date picker reads its typed date as its box loses the logical focus, which WPF moves
				// only after this; it is taken off the box first, so the commit sees the date.
				if (e.OldFocus is DatePickerTextBox)
					FocusManager.SetFocusedElement(FocusManager.GetFocusScope((DependencyObject)e.OldFocus), null);
				_CommitPendingChanges(false);
				IsEditing = false;
			}
		}

		/// <summary>
		/// Commits any pending change without regard to IsEditing, for callers outside the key and
		/// focus handling.
		/// </summary>
		public void CommitPendingChanges()
		{
			_CommitPendingChanges(false);
		}

		/// <summary>
		/// Re-reads Content from its source and then the text from Content, which throws away both
		/// typed text and uncommitted Content.
		/// </summary>
		public void ClearPendingChanges()
		{
			BindingExpression contentExpression = GetBindingExpression(ContentProperty);
            if (contentExpression != null)
			    contentExpression.UpdateTarget();
			BindingExpression contentStringExpression = GetBindingExpression(ContentStringProperty);
            if (contentStringExpression != null)
			    contentStringExpression.UpdateTarget();
		}

        protected virtual void OnChangesCommitted(ChangeCommittedEventArgs args)
		{
			RaiseEvent(args);
		}

		protected virtual void OnIsEditingChanging(RoutedEventArgs args)
		{
			RaiseEvent(args);
		}

		protected virtual void OnIsEditingChanged()
		{
			var e = new RoutedEventArgs(IsEditingChangedEvent, this);
			RaiseEvent(e);
		}

		/// <summary>
		/// Returns whether any handler marked IsEditingChanging handled, which the IsEditing
		/// coercion uses to refuse the change.
		/// </summary>
		private bool _OnIsEditingChanging()
		{
			var args = new RoutedEventArgs(IsEditingChangingEvent, this);
			OnIsEditingChanging(args);
			return args.Handled;
		}

		/// <summary>
		/// Only creates and returns the shared args; raising the event happens in
		/// _CommitPendingChanges through OnChangesCommitted.
		/// </summary>
		private ChangeCommittedEventArgs _RaiseChangeCommittedEvent(object oldValue = null)
		{
			if(_changeCommittedEventArgs == null)
			{
				_changeCommittedEventArgs = new ChangeCommittedEventArgs(this)
				                            	{OldValue = oldValue};
			}
			return _changeCommittedEventArgs;
		}

		/// <summary>
		/// First pushes pending text into Content, then Content into its own binding source, then
		/// raises ChangeCommitted.
		/// </summary>
		private void _CommitPendingChanges(bool fromContentModified)
		{
			// While this control is itself pushing values, a commit reached again through
			// OnContentChanged stops here and leaves the work to the outer call.
			if(_updateSourceFromContentModified)
				return;
			if (_ContentModifiedPending)
				_CommitModified();
			// With no args, nothing has changed since the last commit or reset.
			if (_changeCommittedEventArgs == null)
				return;
			object content = Content;
			// Content that still equals OldValue means the edit came back to the starting value;
			// nothing is pushed or raised, and the args are kept.
			bool old = content != null ? content.Equals(_changeCommittedEventArgs.OldValue) : _changeCommittedEventArgs.OldValue == null;
			if (old)
				return;
			_changeCommittedEventArgs.NewValue = content;
			BindingExpression contentExpression = GetBindingExpression(ContentProperty);
            // With no Content binding, or one that is not active, the value is neither pushed nor
            // reported, and the args stay pending.
            if (contentExpression != null && contentExpression.Status == BindingStatus.Active)
            {
                _updateSourceFromContentModified = true;
                contentExpression.UpdateSource();
                _updateSourceFromContentModified = false;
                OnChangesCommitted(_changeCommittedEventArgs);
                // While editing goes on, OldValue moves forward so the next commit reports only
                // its own change; after editing ends, the args are dropped and the next edit
                // starts fresh.
                if (IsEditing)
                {
                    _changeCommittedEventArgs.OldValue = _changeCommittedEventArgs.NewValue;
                }
                else
                {
                    _changeCommittedEventArgs = null;
                }
            }
			_updateSourceFromContentModified = false;
		}

		/// <summary>
		/// A null new value leaves the bindings made from the old settings in place.
		/// </summary>
		private void _EditorSettingsChanged(EditorSettings oldValue, EditorSettings newValue)
		{
			if(newValue != null)
			{
				if (newValue.PropertyType == null && Content != null)
					newValue.PropertyType = Content.GetType();
				_ReplaceContentBinding(newValue);
			}
		}

		/// <summary>
		/// Each property has its local value cleared first, which also removes a binding to earlier
		/// settings. It is bound to the settings only when no other source, such as a style,
		/// supplies a value.
		/// </summary>
		private void _ReplaceContentBinding(EditorSettings settings)
		{
			ClearValue(ContentStringFormatProperty);
			if (ContentStringFormat == null && settings.StringFormat != null)
				SetBinding(ContentStringFormatProperty, new Binding("StringFormat") { Source = settings });

			ClearValue(IsInCellEditingEnabledProperty);
			if (IsInCellEditingEnabledProperty.IsUnsetValue(this, true))
				SetBinding(IsInCellEditingEnabledProperty, new Binding("IsInCellEditingEnabled") { Source = settings });

			ClearValue(IsButtonHighlightedOnMouseOverProperty);
			if (IsButtonHighlightedOnMouseOverProperty.IsUnsetValue(this, true))
				SetBinding(IsButtonHighlightedOnMouseOverProperty, new Binding("IsButtonHighlightedOnMouseOver") { Source = settings });
			
			ClearValue(AlwaysShowTextBoxProperty);
			if (AlwaysShowTextBoxProperty.IsUnsetValue(this, true))
				SetBinding(AlwaysShowTextBoxProperty, new Binding("AlwaysShowTextBox") { Source = settings });

			_ReplaceContentBinding();
		}
		
		/// <summary>
		/// ContentString mirrors Content as text. The explicit trigger means typed text reaches
		/// Content only through _CommitModified, and the validation rule runs at that point.
		/// </summary>
		private void _ReplaceContentBinding()
		{
			EditorSettings editorSettings = EditorSettings;
			var binding = new Binding("Content")
				              {
					              Source = this,
					              UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
					              Converter = editorSettings == null ? null : editorSettings.ToStringValueConverter,
					              ConverterParameter = editorSettings,
					              ValidatesOnExceptions = true,
					              ValidatesOnDataErrors = true,
					              NotifyOnValidationError = true,
					              Mode = BindingMode.TwoWay
				              };
			if (editorSettings != null)
				binding.ValidationRules.Add(new ContentValidationRule(EditorSettings));
			// Clearing first removes the previous binding, so replacing EditorSettings rebuilds
			// the binding with the new converter.
			ClearValue(ContentStringProperty);
			SetBinding(ContentStringProperty, binding);
		}

		/// <summary>
		/// Records typed text as a pending change. It ignores changes caused by this control's own
		/// pushes, changes before loading, changes while a dialog is open or in-cell editing is
		/// off, and text that is unchanged.
		/// </summary>
		private void _ContentModified(string oldValue, string newValue)
		{
			if (_updateSourceFromContentModified ||!IsLoaded || IsDialogWindowOpen || !IsInCellEditingEnabled || oldValue == newValue)
				return;
			// With an error shown, the text is pushed at once. An explicit binding validates only
			// on UpdateSource, so this re-checks each keystroke and clears the error once the text
			// is valid.
			if (Validation.GetHasError(this))
			{
				_CommitModified();
			}
			else if(!_ContentChangedPending)
			{
				_ContentModifiedPending = true;
			}
		    // This flag swallows exactly one text change, the one that echoes a Content change
		    // from OnContentChanged.
		    _ContentChangedPending = false;
		}

		/// <summary>
		/// The ContentString binding converts the text back and validates it. Text that fails
		/// validation leaves Content unchanged.
		/// </summary>
		private void _CommitModified()
		{
			// The flag stays set while the value is pushed, so _ContentModified and
			// _CommitPendingChanges ignore the changes this causes.
			_updateSourceFromContentModified = true;
			_ContentModifiedPending = false;
			BindingExpression contentStringExpression = GetBindingExpression(ContentStringProperty);
			if (contentStringExpression != null && contentStringExpression.Status == BindingStatus.Active)
			{
				contentStringExpression.UpdateSource();
			}
			_updateSourceFromContentModified = false;
		}

		/// <summary>
		/// Builds and shows the dialog modally; its result decides between a commit and a revert.
		/// </summary>
		private void _ShowDialogWindow()
		{
			Type dialogWindowType = DialogWindowType;
			if (dialogWindowType == null)
				return;
			ConstructorInfo ctor = dialogWindowType.GetConstructor(Type.EmptyTypes);
			if (ctor == null)
				return;
			var window = ctor.Invoke(null) as Window;
			// A style from resources is applied first, and a DialogWindowStyle in the settings
			// replaces it.
			var style = TryFindResource("DialogWindowStyle") as Style;
			if (style != null)
				window.Style = style;
			SetEditorSettings(window, EditorSettings);

			var settings = EditorSettings as DialogWindowEditorSettings;
			object content = Content;
			if (settings != null)
			{
				// A null value can get a fresh instance of PropertyType so the dialog has an
				// object to edit. The flag keeps this assignment from being seen as typed text or
				// committed early.
				if (content == null && settings.CreateNewIfNull && settings.PropertyType != null)
				{
					ctor = settings.PropertyType.GetConstructor(Type.EmptyTypes);
					if (ctor != null)
					{
						_updateSourceFromContentModified = true;
                        Content = content = ctor.Invoke(null);
                        _updateSourceFromContentModified = false;
					}
				}
				if (!string.IsNullOrWhiteSpace(settings.DialogWindowTitle))
					window.Title = settings.DialogWindowTitle;
				if (settings.DialogWindowContentTemplate != null)
					window.ContentTemplate = settings.DialogWindowContentTemplate;
				if (settings.DialogWindowStyle != null)
					window.Style = settings.DialogWindowStyle;
			}
			if (content != null)
				window.DataContext = content;
			// Only when the window's styles and constructor left its Content unset is it bound
			// two-way to this control's Content.
			var isDataContextUnset = ContentProperty.IsUnsetValue(window, true);
			if (isDataContextUnset)
				window.SetBinding(ContentProperty, new Binding("Content")
				                                   	{
				                                   		Source = this,
														Mode = BindingMode.TwoWay,
														UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
				                                   	});


			window.Owner = Window.GetWindow(this);
            if (window != null) window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			window.ShowActivated = true;
			// ShowDialog blocks until the window closes. A null result counts as false, and false
			// reverts the edit.
			bool result = window.ShowDialog().GetValueOrDefault();
			if (result)
				CommitPendingChanges();
			else
				ClearPendingChanges();
			IsDialogWindowOpen = false;
		}

		/// <summary>
		/// Holds the pending commit's old and new values; it is null when no change is pending.
		/// </summary>
		private ChangeCommittedEventArgs _changeCommittedEventArgs;
		/// <summary>
		/// True while typed text in ContentString has not yet been pushed into Content.
		/// </summary>
		private bool _ContentModifiedPending;
		/// <summary>
		/// Set by a Content change so that the next text change, which echoes it, is not treated as
		/// typed.
		/// </summary>
		private bool _ContentChangedPending;
		/// <summary>
		/// Set while this control pushes values through its bindings, to stop the change callbacks
		/// from treating the echoes as edits.
		/// </summary>
		private bool _updateSourceFromContentModified;

		/// <summary>
		/// One instance is reused across commits during an edit, and OldValue advances after each
		/// commit while editing continues.
		/// </summary>
		public class ChangeCommittedEventArgs : RoutedEventArgs
		{
			private object _oldValue;
			private object _newValue;
			private bool _commitTriggeredByEnterKey;

			public ChangeCommittedEventArgs(object source) : this(ChangeCommittedEvent, source) { }

			public ChangeCommittedEventArgs(RoutedEvent routedEvent, object source)
				:base(routedEvent, source)
			{
			}

			public object OldValue
			{
				get { return _oldValue; }
				set { _oldValue = value; }
			}

			public object NewValue
			{
				get { return _newValue; }
				set { _newValue = value; }
			}

			/// <summary>
			/// Set only by the Enter key path in OnKeyDown.
			/// </summary>
			public bool CommittTriggeredByEnterKey
			{
				get { return _commitTriggeredByEnterKey; }
				set { _commitTriggeredByEnterKey = value; }
			}
		}

		/// <summary>
		/// Accepts the text only when it fills the settings' mask and converts back to
		/// PropertyType. A null owner or a non-string value passes.
		/// </summary>
		private class ContentValidationRule : ValidationRule
		{
			private readonly EditorSettings _owner;

			public ContentValidationRule(EditorSettings owner)
			{
				_owner = owner;
			}

			public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
			{
				if(_owner == null)
					return ValidationResult.ValidResult;
				var text = value as string;
				if (text == null)
					return ValidationResult.ValidResult;
				var maskedTextResult = _MaskedTextValidation(text, cultureInfo);
				if (maskedTextResult.IsValid)
					maskedTextResult = _TypeValidation(text, cultureInfo);
				return maskedTextResult;
			}

			/// <summary>
			/// A null result passes for reference types and Nullable types. For example, null
			/// passes with PropertyType int? and fails with int. A non-null result must be
			/// assignable to PropertyType, and a converter exception becomes the error message.
			/// </summary>
			private ValidationResult _TypeValidation(string text, System.Globalization.CultureInfo cultureInfo)
			{
				if (_owner.PropertyType == null)
					return ValidationResult.ValidResult;
				object result;
				try
				{
					result = _owner.ToStringValueConverter.ConvertBack(text, _owner.PropertyType, _owner, cultureInfo);
				}
				catch(Exception exception)
				{
					return new ValidationResult(false, exception.Message);
				}
				if (result == null
					? !_owner.PropertyType.IsValueType || Nullable.GetUnderlyingType(_owner.PropertyType) != null
					: _owner.PropertyType.IsAssignableFrom(result.GetType()))
					return ValidationResult.ValidResult;
				var message = string.Format("{0} is not a valid value;", text);
				return new ValidationResult(false, message);
			}

			/// <summary>
			/// MaskCompleted is false while a required position is empty. With mask "000", the text
			/// "12" fills only two digits and is reported as not complete.
			/// </summary>
			private ValidationResult _MaskedTextValidation(string text, System.Globalization.CultureInfo cultureInfo)
			{
				if (string.IsNullOrEmpty(_owner.Mask))
					return ValidationResult.ValidResult;
				var maskedTextProvider = new System.ComponentModel.MaskedTextProvider(_owner.Mask);
				maskedTextProvider.Set(text);
				if (!maskedTextProvider.MaskCompleted)
					return new ValidationResult(false, "Value is not complete");
				return ValidationResult.ValidResult;
			}
		}
	}
}
