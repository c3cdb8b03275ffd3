/*
 * Input surface inside a TextEditor view. It mirrors many properties of the editor's UiScope
 * control through bindings and passes text, selection, mouse, key and focus activity on to the
 * TextEditor. During IME composition, OnTextInputStart records where input begins,
 * OnTextInputUpdate keeps any text between that point and the current composition in
 * PendingCompositionText, and OnTextInput or ProcessTextInput hands that text plus the composed
 * text to the editor. A class-level command handler remembers the last forward or backward
 * navigation command. ProcessTextInputCore replays that command at the input start position before
 * inserting text.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using GrapeCity.Windows.Input;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    internal class PureTextInputContainer : InputContainer
    {
        #region Staitic Members

        /// <summary>
        /// The control template must contain an element with this name of type
        /// MultiLayerScrollViewer; OnApplyTemplate looks it up.
        /// </summary>
        private const string TEMPLATE_PART_NAME = @"PART_ContentHost";

        static PureTextInputContainer()
        {
            InputContainer.EmptyStaticMethod();
            Type type = typeof(PureTextInputContainer);

            // Alignment changes are passed on to the editor through OnContentAlignmentChanged.
            Control.HorizontalContentAlignmentProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(OnContentAlignmentChanged));
            Control.VerticalContentAlignmentProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(OnContentAlignmentChanged));
            // handledEventsToo is true, so navigation commands are recorded even when an earlier
            // handler already marked them handled.
            EventManager.RegisterClassHandler(type, CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler(OnCommandExecuted), true);
            // With a null default value this adds only the coercion: AcceptsReturn is forced to
            // false whenever the editor is single-line.
            TextBoxBase.AcceptsReturnProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(null, CoerceAcceptsReturn));
            // TextWrapping changes notify the editor, and the value is coerced to NoWrap for a
            // single-line editor.
            TextBox.TextWrappingProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(OnTextWrappingChanged, CoerceTextWrapping));

            // Makes the theme style keyed by this type apply; that style has to supply the
            // PART_ContentHost template part.
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        /// <summary>
        /// Only forward and backward navigation commands are stored. Other commands leave the
        /// stored command untouched, and composition start, text input or a replay clears it.
        /// </summary>
        private static void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var container = sender as PureTextInputContainer;
            if (container != null)
            {
                var command = e.Command as RoutedCommand;
                if (TextEditor.IsForwardNavigationCommand(command) ||
                    TextEditor.IsBackwardNavigationCommand(command))
                {
                    container._lastCommand = command;
                }
            }
        }

        #endregion

        #region Instance Members

        public PureTextInputContainer(TextEditor textEditorView)
            : base(textEditorView)
        {
            // Assigned through the field so the property setter's normalization is not involved;
            // the pending text starts empty.
            _pendingCompositionText = string.Empty;

            SetValue(ScrollViewer.PanningModeProperty, PanningMode.HorizontalFirst);

            Type containerType = typeof(PureTextInputContainer);
            TextEditor.RegisterTextBoxCommandHandlers(containerType);

            // Each binding takes its value from the editor's UiScope control. Some sources are
            // GcTextBox or EditBase properties, such as the inner foreground and the selection
            // brush.
            SetBinding(AllowDropProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(AllowDropProperty) });
            SetBinding(TextBoxBase.AcceptsTabProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.AcceptsTabProperty) });
            SetBinding(TextBoxBase.AcceptsReturnProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.AcceptsReturnProperty) });
            SetBinding(TextBoxBase.AutoWordSelectionProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.AutoWordSelectionProperty) });
            SetBinding(CursorProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(CursorProperty) });
            SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(EditBase.IsReadOnlyProperty) });
            SetBinding(TextBox.MaxLinesProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.MaxLinesProperty) });
            SetBinding(TextBox.MinLinesProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.MinLinesProperty) });
            SetBinding(PaddingProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(PaddingProperty) });
            SetBinding(HorizontalContentAlignmentProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(HorizontalContentAlignmentProperty) });
            SetBinding(VerticalContentAlignmentProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(VerticalContentAlignmentProperty) });
            SetBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(ScrollViewer.HorizontalScrollBarVisibilityProperty) });
            SetBinding(ScrollViewer.VerticalScrollBarVisibilityProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(ScrollViewer.VerticalScrollBarVisibilityProperty) });
            SetBinding(TextElement.ForegroundProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.InnerForegroundProperty) });
            SetBinding(TextBox.TextWrappingProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(GcTextBox.TextWrappingProperty) });

            // If the UiScope control has a local Height, MaxHeight or MinHeight, any one of them,
            // this container's MaxHeight is raised to double.MaxValue.
            if ((Editor.UiScope.ReadLocalValue(HeightProperty) != DependencyProperty.UnsetValue) ||
                (Editor.UiScope.ReadLocalValue(FrameworkElement.MaxHeightProperty) != DependencyProperty.UnsetValue) ||
                (Editor.UiScope.ReadLocalValue(FrameworkElement.MinHeightProperty) != DependencyProperty.UnsetValue))
            {
                MaxHeight = double.MaxValue;
            }

            SetBinding(BackgroundProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(BackgroundProperty) });
            SetBinding(TextBoxBase.SelectionBrushProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(EditBase.SelectionBrushProperty) });
            SetBinding(TextBoxBase.SelectionOpacityProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(EditBase.SelectionOpacityProperty) });

            // Also registered with handledEventsToo, so OnPostCommandExecuted sees delete commands
            // after they ran, even handled ones.
            AddHandler(CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler(OnPostCommandExecuted), true);
        }

        #region Class methods
        /// <summary>
        /// セルエディットを行っているテキストボックスのコンテキストメニューの開閉状況を取得します。
        /// コンテキストメニューが開いていればtrueを返し、開いていなければfalseを返します。
        /// </summary>
        internal bool GetIsContextMenuOpened()
        {
            // The switch is checked first, so the reflection lookup runs only when the behavior
            // change is enabled.
            return SheetSwitcher.IsBehaviorChangeEnabled() && GetIsContextMenuOpenedImpl();
        }

        /// <summary>
        /// セルエディットを行っているテキストボックスのコンテキストメニューの開閉状況を取得する処理本体。
        /// TextBoxの非公開なTextEditorプロパティの型が持つ、
        /// 非公開なプロパティのIsContextMenuOpenプロパティの値を取得します。
        /// </summary>
        private bool GetIsContextMenuOpenedImpl()
        {
            // TextBoxのメンバの中から、非公開なインスタンスプロパティのTextEditorプロパティ取得
            PropertyInfo mainPropertyInfo = typeof(TextBox).GetProperty("TextEditor", BindingFlags.NonPublic | BindingFlags.Instance);

            // Both lookups read non-public members of the framework's TextBox through reflection
            // on every call. A missing member at either level, or any exception while reading,
            // gives false.
            if (mainPropertyInfo != null)
            {
                // TextEditorクラスのメンバの中から、非公開なインスタンスプロパティのIsContextMenuOpenプロパティ取得
                PropertyInfo subPropertyInfo = mainPropertyInfo.PropertyType.GetProperty("IsContextMenuOpen", BindingFlags.NonPublic | BindingFlags.Instance);

                if (subPropertyInfo != null)
                {
                    try
                    {
                        // IsContextMenuOpenプロパティの値を取得(mainPropertyInfo.GetValueの第一引数は、TextEditorプロパティにアクセス出来るインスタンスが必要。)
                        return (bool)subPropertyInfo.GetValue(mainPropertyInfo.GetValue(this, null), null);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Null when the base editor is not a TextEditor.
        /// </summary>
        protected TextEditor Editor
        {
            get { return base.Editor as TextEditor; }
        }

        /// <summary>
        /// Stays null until OnApplyTemplate finds the template part; EnsureScrollViewer hands out
        /// this same instance.
        /// </summary>
        private MultiLayerScrollViewer _scrollViewer;
        public MultiLayerScrollViewer MultiLayerScrollViewer
        {
            get { return _scrollViewer; }
            private set { _scrollViewer = value; }
        }

        private string _pendingCompositionText;
        /// <summary>
        /// Never holds null: the setter turns null into an empty string.
        /// </summary>
        private string PendingCompositionText
        {
            get { return _pendingCompositionText; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _pendingCompositionText = string.Empty;
                }
                else
                {
                    _pendingCompositionText = value;
                }
            }
        }

        /// <summary>
        /// Set by OnTextInputStart and used as the left edge of pending text in OnTextInputUpdate
        /// and as the replay position for a pending navigation command.
        /// </summary>
        internal int InputStartPosition
        {
            get { return _inputStartPosition; }
            set { _inputStartPosition = value; }
        }
        private int _inputStartPosition;

        internal int InputStartLength
        {
            get { return _inputStartLength; }
            set { _inputStartLength = value; }
        }
        private int _inputStartLength;

        /// <summary>
        /// Set by the class command handler and cleared when composition starts, when text input
        /// arrives, or once ProcessTextInputCore replays it.
        /// </summary>
        internal RoutedCommand LastCommand { get { return _lastCommand; } }
        private RoutedCommand _lastCommand;

        /// <summary>
        /// True only while base.OnMouseDown runs, so code reached from that call can tell that a
        /// mouse press is in progress.
        /// </summary>
        internal bool IsProcessingMouseDown { get { return _isProcessingMouseDown; } }
        private bool _isProcessingMouseDown;

        internal bool IsTextBoxSelectionVisible
        {
            get
            {
                // The selection shows when the control is enabled and either has keyboard focus,
                // or has logical focus in a root focus scope while the focus cover is enabled or
                // the context menu is open.
                if (IsEnabled &&
                    (IsKeyboardFocused ||
                     (IsFocused && FocusManager.GetFocusScope(this).IsRootElement() &&
                      (this.IsFocusCoverEnabled() || GetIsContextMenuOpened()))))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion Instance Members

        #region Overridden Members

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            var metadata = e.Property.GetMetadata(this) as FrameworkPropertyMetadata;
            if (metadata != null)
            {
                // Any property whose metadata marks it as affecting rendering makes the editor
                // resynchronize its decorator visual.
                if (metadata.AffectsRender)
                {
                    Editor.SyncUpdateDecoratorVisual();
                }
            }
        }

        internal override void EnsureScrollViewer(out ScrollViewer scrollViewer)
        {
            scrollViewer = MultiLayerScrollViewer;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The editor is given to the same scroll viewer that EnsureScrollViewer returns, so
            // the two work with one TextEditor.
            var sv = GetTemplateChild(TEMPLATE_PART_NAME) as MultiLayerScrollViewer;
            _scrollViewer = sv;
            _scrollViewer.Editor = Editor;
        }

        internal override string FullCompositionText
        {
            get
            {
                // For example, pending text "ab" and a last update composition of "cd" give
                // "abcd". Without an update, the start composition's text is used, and without
                // either only the pending text remains.
                return PendingCompositionText +
                       (LastUpdateComposition != null
                            ? LastUpdateComposition.CompositionText
                            : (LastStartComposition != null ? LastStartComposition.CompositionText : string.Empty));
            }
        }

        protected override void OnTextInputStart(TextCompositionEventArgs e)
        {
            var fcev = e.TextComposition as FrameworkTextComposition;
            // The current selection is used when text is selected, when the composition is not a
            // FrameworkTextComposition, or when its length is zero. Example: a selection at 3 with
            // length 2 gives start 3 and length 2.
            if (Editor.SelectionLength > 0 || fcev == null || fcev.CompositionLength <= 0)
            {
                InputStartPosition = Editor.SelectionStart;
                InputStartLength = Editor.SelectionLength;
            }
            else
            {
                InputStartPosition = fcev.CompositionOffset;
                InputStartLength = fcev.CompositionLength;
            }
            base.OnTextInputStart(e);
            PendingCompositionText = string.Empty;
            // Reset after the base call, so navigation recorded before composition began is not
            // replayed into this composition.
            _lastCommand = null;
        }

        protected override void OnTextInputUpdate(TextCompositionEventArgs e)
        {
            base.OnTextInputUpdate(e);
            TextComposition composition = e.TextComposition;
            if (composition is FrameworkTextComposition)
            {
                FrameworkTextComposition fcev = (FrameworkTextComposition)e.TextComposition;
                // Only a composition offset past the start position leaves text in front of the
                // composition. Example: start 2 and offset 5 keep Text.Substring(2, 3) as pending
                // text.
                if (fcev.CompositionOffset > InputStartPosition)
                {
                    PendingCompositionText = Text.Substring(InputStartPosition,
                                                                 fcev.CompositionOffset - InputStartPosition);
                }
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // An empty final composition with pending text still delivers the pending text.
            // Otherwise the container's text and selection are copied from the editor, and only
            // where they differ.
            if (string.IsNullOrEmpty(e.TextComposition.Text) && !string.IsNullOrEmpty(PendingCompositionText))
            {
                ProcessTextInputCore(PendingCompositionText);
            }
            else
            {
                // Text changes from SetText are not reported back to the editor because
                // OnTextChangedCore checks IsSetTextInternal.
                if (Text != Editor.Text)
                {
                    SetText(Editor.Text);
                }
                if (SelectionStart != Editor.SelectionStart || SelectionLength != Editor.SelectionLength)
                {
                    SelectInternal(Editor.SelectionStart, Editor.SelectionLength);
                }
            }
            if (_lastCommand != null)
            {
                _lastCommand = null;
            }
            PendingCompositionText = string.Empty;
        }

        internal override void ProcessTextInput(TextCompositionEventArgs e)
        {
            if (e.TextComposition != null)
            {
                string inputText = e.TextComposition.Text;
                // When the composition's final text is empty, the last update's composition text
                // is used. Pending text is prepended and then cleared, so it is delivered once.
                if (string.IsNullOrEmpty(inputText) && LastUpdateComposition != null)
                {
                    inputText = LastUpdateComposition.CompositionText;
                }
                ProcessTextInputCore(PendingCompositionText + inputText);
                PendingCompositionText = string.Empty;
            }
        }

        private void ProcessTextInputCore(string inputText)
        {
            // Empty input does nothing, and a recorded navigation command then stays pending.
            if (!string.IsNullOrEmpty(inputText))
            {
                if (_lastCommand != null)
                {
                    // The stored navigation command is applied at the input start position before
                    // the text is inserted. It is then cleared so it is applied only once.
                    Editor.ProcessPendingNavigationCommand(InputStartPosition, _lastCommand);
                    _lastCommand = null;
                }
                Editor.ProcessTextInput(inputText);
            }
        }

        protected override void OnTextChangedCore(TextChangedEventArgs e)
        {
            // Changes made while the container copies text in from the editor are not sent back to
            // it.
            if (!IsSetTextInternal)
            {
                Editor.OnInputContainerTextChanged(e);
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Selection changes caused by internal text or selection updates are not forwarded,
            // which avoids echoing the editor's own state back to it.
            if (!IsSetTextInternal && !IsSelectInternal)
            {
                Editor.OnInputContainerSelectionChanged();
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // An unfinished composition is handed to the editor before the click is processed, and
            // IsInputHandled marks that input as already handled.
            if (LastStartComposition != null)
            {
                IsInputHandled = true;
                Editor.ProcessTextInput(FullCompositionText);
            }
            _isProcessingMouseDown = true;
            base.OnMouseDown(e);
            _isProcessingMouseDown = false;
            // The editor is notified after the base handler has run and the press flag has been
            // cleared.
            Editor.OnInputContainerMouseDown();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Editor.OnInputContainerMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Editor.OnInputContainerMouseLeave();
        }

        private void OnPostCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var command = e.Command as RoutedCommand;
            // Delete commands reach the editor only while text input is still incomplete.
            if (!Editor.IsTextInputCompleted && TextEditor.IsDeleteCommand(command))
            {
                Editor.ProcessDeleteCommandDuringTextInput(command);
            }
        }

        protected override void OnIsKeyboardFocusedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusedChanged(e);
            Editor.OnInputContainerKeyboardFocusChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The editor sees only keys that the base handler left unhandled.
            if (!e.Handled)
            {
                Editor.OnInputContainerKeyDown(e);
            }
        }

        /// <summary>
        /// Nothing is forwarded when the editor is not available.
        /// </summary>
        private static void OnContentAlignmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as PureTextInputContainer;
            if (textBox != null)
            {
                if (textBox.Editor != null)
                {
                    textBox.Editor.OnContentAlignmentChanged();
                }
            }
        }

        /// <summary>
        /// A single-line editor forces AcceptsReturn to false regardless of the value bound from
        /// the UiScope control; a multi-line editor keeps the incoming value.
        /// </summary>
        private static object CoerceAcceptsReturn(DependencyObject sender, object value)
        {
            var textBox = sender as PureTextInputContainer;
            if (textBox != null &&
                !textBox.Editor.MultiLine)
            {
                return false;
            }
            return value;
        }

        /// <summary>
        /// Same rule for wrapping: a single-line editor always gets NoWrap.
        /// </summary>
        private static object CoerceTextWrapping(DependencyObject sender, object value)
        {
            var textBox = sender as PureTextInputContainer;
            if (textBox != null &&
                !textBox.Editor.MultiLine)
            {
                return TextWrapping.NoWrap;
            }
            return value;
        }

        private static void OnTextWrappingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as PureTextInputContainer;
            if (textBox != null)
            {
                if (textBox.Editor != null)
                {
                    textBox.Editor.OnTextWrappingChanged();
                }
            }
        }

        #endregion Overridden Members

        #region Internal Members

        /// <summary>
        /// The point is in this control's coordinates, and the bounds are inclusive and offset by
        /// the left and top padding. Example: left padding 2 and viewport width 100 accept X from 2
        /// to 102.
        /// </summary>
        internal bool IsPointWithinViewPort(Point point)
        {
            if (point.X >= Padding.Left &&
                point.X <= Padding.Left + ViewportWidth &&
                point.Y >= Padding.Top &&
                point.Y <= Padding.Top + ViewportHeight)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty text counts as one line. Otherwise the vertical span from the first character's
        /// top to the last character's bottom is divided by the first character's height and
        /// rounded.
        /// </summary>
        internal int GetLineCount()
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                return 1;
            }
            // Example: line height 16, first top 0 and last bottom 48 give 48 / 16 = 3 lines.
            double lineHeight = this.GetRectFromCharacterIndex(0).Height;
            return (int)Math.Round((GetRectFromCharacterIndex(Text.Length - 1).Bottom - GetRectFromCharacterIndex(0).Top) / lineHeight);
        }

        #endregion Internal Members
    }

}
