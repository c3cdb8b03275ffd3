/*
 * Hosts a fields-based text editor, stacking up to three lazily created layers over the base text
 * view. The layers are a scroll viewer holding the editable fields panel, a display-only fields
 * panel, and a scroll viewer holding a watermark panel with a single alternate-text holder. The
 * Ensure methods create each layer once and add it as a visual child; the child count, child
 * indexer, layout overrides and private getters all go through them, so indices 0, 1 and 2 always
 * mean edit, display and watermark. Collection-change handlers copy the editor's field lists into
 * the panels, and the two Should-Show flags switch which layer is visible. Layout places the base
 * text view under the active field so that caret and IME composition line up with the rendered
 * field text. Class-wide bindings send Copy, Paste and Cut to the TextEditorBase attached to the
 * target, and turn off several Shift selection gestures.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using GrapeCity.Windows.InputMan.Internal;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Abstract container; subclasses inherit the layering, layout and command routing, and receive
    /// field-specific handlers for their own runtime type from the constructor.
    /// </summary>
    internal abstract class FieldsInputContainer : InputContainer
    {
        /// <summary>
        /// Same object as the base Editor, but typed as FieldsEditor so members can use the field
        /// API without casting.
        /// </summary>
        private FieldsEditor _fieldsEditorLocalAccessor;
        private FieldsPanel _editFieldsPanel;
        private FieldsPanel _displayFieldsPanel;
        private FieldsPanel _watermarkPanel;
        /// <summary>
        /// Wraps _editFieldsPanel and is visual child index 0; EnsureScrollViewer also hands it out
        /// as the container's scroll viewer.
        /// </summary>
        private InnerScrollViewer _fieldsScrollViewer;
        /// <summary>
        /// The base's first visual child. It is not counted in VisualChildrenCount; it is measured
        /// and arranged directly in MeasureOverride and ArrangeTextView.
        /// </summary>
        private FrameworkElement _textView;
        private HorizontalAlignment _fieldsHorizontalAlignment;
        private VerticalAlignment _fieldsVerticalAlignment;
        /// <summary>
        /// Created on first read of WatermarkHolder and then placed into _watermarkPanel.
        /// </summary>
        private AlternateTextContainer _watermarkFieldImp;
        private InnerScrollViewer _watermarkScrollViewer;
        /// <summary>
        /// The backing fields for the two visibility flags; their setters compare against them, so
        /// setting an unchanged value does nothing.
        /// </summary>
        private bool _shouldShowAlternateText;
        private bool _shouldShowDisplayFields;

        /// <summary>
        /// Runs once per type. Class bindings apply to every instance, including subclass
        /// instances.
        /// </summary>
        static FieldsInputContainer()
        {
            EmptyStaticMethod();
            Type typeFromHandle = typeof(FieldsInputContainer);
            CommandManager.RegisterClassCommandBinding(typeFromHandle, new CommandBinding(ApplicationCommands.Copy, new ExecutedRoutedEventHandler(OnCopy)));
            CommandManager.RegisterClassCommandBinding(typeFromHandle, new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(OnPaste)));
            CommandManager.RegisterClassCommandBinding(typeFromHandle, new CommandBinding(ApplicationCommands.Cut, new ExecutedRoutedEventHandler(OnCut)));
            // Mapping these gestures to NotACommand makes them do nothing here, so Shift or
            // Ctrl+Shift with Up, Down, PageUp or PageDown cannot extend the selection through the
            // base text box.
            CommandManager.RegisterClassInputBinding(typeFromHandle, new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.Up, ModifierKeys.Shift)));
            CommandManager.RegisterClassInputBinding(typeFromHandle, new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.Down, ModifierKeys.Shift)));
            CommandManager.RegisterClassInputBinding(typeFromHandle, new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.Up, ModifierKeys.Control | ModifierKeys.Shift)));
            CommandManager.RegisterClassInputBinding(typeFromHandle, new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.Down, ModifierKeys.Control | ModifierKeys.Shift)));
            CommandManager.RegisterClassInputBinding(typeFromHandle, new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.PageUp, ModifierKeys.Shift)));
            CommandManager.RegisterClassInputBinding(typeFromHandle, new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.PageDown, ModifierKeys.Shift)));
        }

        /// <summary>
        /// The editor must already have a UiScope, because the Margin binding and the panel
        /// constructors read it.
        /// </summary>
        public FieldsInputContainer(FieldsEditor fieldsEditor)
            : base(fieldsEditor)
        {
            _fieldsEditorLocalAccessor = fieldsEditor;
            SetValue(ScrollViewer.PanningModeProperty, PanningMode.HorizontalFirst);
            BindPropertiesToUiScope(new DependencyProperty[] { FrameworkElement.CursorProperty });
            // Binding Margin to the UiScope's Padding insets the container by the control's
            // padding; ArrangeTextView subtracts Padding.Top again when it places the text view.
            SetBinding(FrameworkElement.MarginProperty, new Binding { Source = Editor.UiScope, Path = new PropertyPath(Control.PaddingProperty) });
            // Inherited values and resource lookup skip the element's ancestors and go to the
            // application level.
            InheritanceBehavior = System.Windows.InheritanceBehavior.SkipToAppNow;
            AcceptsReturn = false;
            AcceptsTab = false;
            IsUndoEnabled = false;
            AllowDrop = false;
            // Uses GetType() rather than typeof, so each concrete subclass gets its own class
            // handlers.
            FieldsEditor.RegisterFieldsCommandHandlers(GetType(), false);
            // Leaves the base text box without a selection highlight brush.
            SelectionBrush = null;
        }

        /// <summary>
        /// Counts only the layers created so far. Each Ensure method adds its child once, so the
        /// count grows from 0 to at most 3.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                int num = 0;
                if (_fieldsScrollViewer != null)
                {
                    num++;
                }
                if (_displayFieldsPanel != null)
                {
                    num++;
                }
                if (_watermarkScrollViewer != null)
                {
                    num++;
                }
                return num;
            }
        }

        /// <summary>
        /// Reading a child by index creates it on demand, so layout passes that enumerate children
        /// also build the layers.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            switch (index)
            {
                case 0: return EnsureVisualChild();
                case 1: return EnsureDisplayVisualChild();
                case 2: return EnsureWatermarkChild();
                default: return base.GetVisualChild(index);
            }
        }

        /// <summary>
        /// Builds the watermark layer. The Content check makes the attach step run only once: after
        /// Content is set, later calls just return the viewer.
        /// </summary>
        private Visual EnsureWatermarkChild()
        {
            EnsureWatermarkScrollViewer();
            if (_watermarkPanel == null)
            {
                _watermarkPanel = new FieldsPanel(FieldsEditor.UiScope as FieldsEditorControl);
                _watermarkPanel.ClipToBounds = true;
                _watermarkPanel.Background = Brushes.Transparent;
                _watermarkPanel.Orientation = Orientation.Horizontal;
            }
            if (_watermarkScrollViewer.Content != _watermarkPanel)
            {
                // The holder has no editor element until it has a template, so its style is looked
                // up by the AlternateTextContainer type key and applied before it is added to the
                // panel.
                if (WatermarkHolder.EditorElement == null)
                {
                    WatermarkHolder.Style = WatermarkHolder.TryFindResource(typeof(AlternateTextContainer)) as Style;
                    WatermarkHolder.ApplyTemplate();
                }
                if (!_watermarkPanel.Fields.Contains(WatermarkHolder))
                    _watermarkPanel.Fields.Add(WatermarkHolder);
                _watermarkScrollViewer.Content = _watermarkPanel;
                // The layer starts collapsed unless alternate text is already requested, so
                // creating it never covers the edit fields.
                if (!ShouldShowAlternateText)
                    _watermarkScrollViewer.Visibility = Visibility.Collapsed;
                var templatedParent = (this.FieldsEditor.UiScope as FieldsEditorControl);
                // The viewer must be a visual child before the templated parent attaches its
                // alternate-text properties to it.
                AddVisualChild(_watermarkScrollViewer);
                templatedParent.EnsureAlternateTextAttachedProperties(_watermarkScrollViewer);
            }
            return _watermarkScrollViewer;
        }

        private void EnsureWatermarkScrollViewer()
        {
            // Vertical scrolling is disabled and the horizontal bar is hidden. PanningMode is
            // bound to this container, so the HorizontalFirst value set in the constructor reaches
            // the viewer.
            if (_watermarkScrollViewer == null)
            {
                _watermarkScrollViewer = new InnerScrollViewer();
                _watermarkScrollViewer.ApplyTemplate();
                _watermarkScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                _watermarkScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                _watermarkScrollViewer.Focusable = false;
                _watermarkScrollViewer.SetBinding(ScrollViewer.PanningModeProperty, new Binding { Source = this, Path = new PropertyPath(ScrollViewer.PanningModeProperty) });
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Creates the edit layer. The first run also captures the base text view and hooks its
        /// scrolling, because ArrangeTextView depends on its offset.
        /// </summary>
        private Visual EnsureVisualChild()
        {
            EnsureFieldsScrollViewer();
            if (_editFieldsPanel == null)
            {
                if (_textView == null)
                {
                    _textView = base.GetVisualChild(0) as FrameworkElement;
                    RegistTextViewEvent(_textView);
                }
                _editFieldsPanel = new FieldsPanel(FieldsEditor.UiScope as FieldsEditorControl);
                _editFieldsPanel.ClipToBounds = true;
                _editFieldsPanel.Background = Brushes.Transparent;
                _editFieldsPanel.Orientation = Orientation.Horizontal;
                _fieldsScrollViewer.Content = _editFieldsPanel;
                AddVisualChild(_fieldsScrollViewer);
            }
            return _fieldsScrollViewer;
        }

        private Visual EnsureDisplayVisualChild()
        {
            if (_displayFieldsPanel == null)
            {
                _displayFieldsPanel = new FieldsPanel(FieldsEditor.UiScope as FieldsEditorControl);
                _displayFieldsPanel.Orientation = Orientation.Horizontal;
                _displayFieldsPanel.ClipToBounds = true;
                _displayFieldsPanel.Background = Brushes.Transparent;
                if (!ShouldShowDisplayFields)
                    _displayFieldsPanel.Visibility = Visibility.Collapsed;
                var templatedParent = (this.FieldsEditor.UiScope as FieldsEditorControl);
                AddVisualChild(_displayFieldsPanel);
                templatedParent.EnsureAlternateTextAttachedProperties(_displayFieldsPanel);
            }
            return _displayFieldsPanel;
        }

        private void EnsureFieldsScrollViewer()
        {
            if (_fieldsScrollViewer == null)
            {
                _fieldsScrollViewer = new InnerScrollViewer();
                // Unlike the watermark viewer, this viewer takes the implicit ScrollViewer style
                // from resources before its template is applied.
                _fieldsScrollViewer.Style = _fieldsScrollViewer.TryFindResource(typeof(ScrollViewer)) as Style;
                _fieldsScrollViewer.ApplyTemplate();
                _fieldsScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                _fieldsScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                _fieldsScrollViewer.Focusable = false;
                _fieldsScrollViewer.SetBinding(ScrollViewer.PanningModeProperty, new Binding { Source = this, Path = new PropertyPath(ScrollViewer.PanningModeProperty) });
            }
        }

        /// <summary>
        /// Places the hidden base text view so that the editor's selection start falls on the
        /// active field's caret position, which keeps the caret and IME composition over the
        /// visible field.
        /// </summary>
        private void ArrangeTextView(Size arrangeBounds)
        {
            Field field = null;
            CharPosition selectionStart = FieldsEditor.Segments.SelectionStart;
            CharPosition selectionEnd = FieldsEditor.Segments.SelectionEnd;
            // The two ends are swapped when needed, so selectionStart is the earlier position even
            // for a backward selection.
            if (selectionStart > selectionEnd)
            {
                selectionStart = selectionEnd;
                selectionEnd = FieldsEditor.Segments.SelectionStart;
            }
            if (selectionStart.SegmentIndex >= 0 && FieldsEditor.HasFields && selectionStart.SegmentIndex < FieldsEditor.Fields.Count)
            {
                // A start at the very end of its segment belongs to the field where the selection
                // ends, so a caret after the last character of one field is placed in the
                // following field.
                if (selectionStart.Offset == FieldsEditor.Segments.Fields[selectionStart.SegmentIndex].Length)
                {
                    field = FieldsEditor.GetField(selectionEnd.SegmentIndex);
                }
                else
                {
                    field = FieldsEditor.GetField(selectionStart.SegmentIndex);
                }
            }
            else
            {
                // With no valid field segment, the watermark holder is used, but only while the
                // segments report alternate text as shown.
                var segs = FieldsEditor.Segments as IAlternateTextHolder;
                if (segs != null && segs.IsAlternateTextShown)
                {
                    field = WatermarkHolder;
                }
            }

            if (field != null && field.Segment != null && _textView != null)
            {
                var point = field.TranslatePoint(new Point(), this);
                var text = Editor.Text.Substring(0, Editor.SelectionStart);
                var textWidth = TextMeasurer.MeasureText(text, field).Width;
                // Takes the display-string prefix up to the field's smaller selection end, capped
                // at its length; an empty display string counts as width 0.
                var textWidth2 = String.IsNullOrEmpty(field.ActualDisplayString) ? 0 : TextMeasurer.MeasureText(field.ActualDisplayString.Substring(0, Math.Min(field.ActualDisplayString.Length, Math.Min(field.Segment.SelectionStart, field.Segment.SelectionEnd))), field).Width;
                // Example: editor text "12/34" with SelectionStart 3 measures "12/" at 18, and
                // field selection 0 gives width 0. With no text-view scroll, X = 0 - 18 - 2 + 0 =
                // -20 from the field origin, so editor character 3 sits 2 pixels left of the
                // field.
                point.Offset(textWidth2 - textWidth - 2 + (_textView as ScrollViewer).HorizontalOffset,
                             2 - this.Padding.Top);
                _textView.Arrange(new Rect(point, arrangeBounds));
            }
            else if (_textView != null)
            {
                // With no usable field, the text view is arranged at the container origin.
                _textView.Arrange(new Rect(new Point(), arrangeBounds));
            }
        }

        /// <summary>
        /// Gives the text view's composition adorner to the field that is receiving input. When no
        /// field is, it clears the adorners from every field and from the watermark holder.
        /// </summary>
        internal override void UpdateCompositionAdorner()
        {
            var currentInputField = FieldsEditor.CurrentInputField;
            if (currentInputField != null)
            {
                if (currentInputField.EditorElement != null)
                {
                    currentInputField.EditorElement.SetAdorner(GetInputContainerAdorner(Adorners.CompositionWindow));
                }
            }
            else
            {
                if (FieldsEditor.HasFields)
                {
                    foreach (Field field in FieldsEditor.Fields)
                    {
                        if (field.EditorElement != null)
                            field.EditorElement.SetAdorner(null);
                    }
                }
                if (WatermarkHolder != null && WatermarkHolder.EditorElement != null)
                {
                    WatermarkHolder.EditorElement.SetAdorner(null);
                }
            }
        }

        /// <summary>
        /// Mirrors the editor's display-field collection into the display panel by index. Reading
        /// DisplayFieldsPanel creates the panel if it does not exist yet.
        /// </summary>
        internal virtual void OnDisplayFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (DisplayFieldsPanel != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            // Added items are inserted one after another from NewStartingIndex,
                            // which keeps their order.
                            var index = e.NewStartingIndex;
                            foreach (var field in e.NewItems)
                            {
                                DisplayFieldsPanel.Fields.Insert(index, field as UIElement);
                                index++;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        // Move handles a single item taken from OldStartingIndex.
                        var u = DisplayFieldsPanel.Fields[e.OldStartingIndex];
                        DisplayFieldsPanel.Fields.RemoveAt(e.OldStartingIndex);
                        DisplayFieldsPanel.Fields.Insert(e.NewStartingIndex, u);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var field in e.OldItems)
                        {
                            DisplayFieldsPanel.Fields.Remove(field as UIElement);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        // Replace swaps only the first new item, at the old index.
                        DisplayFieldsPanel.Fields.RemoveAt(e.OldStartingIndex);
                        DisplayFieldsPanel.Fields.Insert(e.OldStartingIndex, e.NewItems[0] as UIElement);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        DisplayFieldsPanel.Fields.Clear();
                        break;
                }
            }
        }

        /// <summary>
        /// Same index mirroring for the editable fields panel, followed by a re-arrange so that
        /// ArrangeTextView recomputes the text view position against the changed fields.
        /// </summary>
        internal virtual void OnFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (EditFieldsPanel != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            var index = e.NewStartingIndex;
                            foreach (var field in e.NewItems)
                            {
                                EditFieldsPanel.Fields.Insert(index, field as UIElement);
                                index++;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        var u = EditFieldsPanel.Fields[e.OldStartingIndex];
                        EditFieldsPanel.Fields.RemoveAt(e.OldStartingIndex);
                        EditFieldsPanel.Fields.Insert(e.NewStartingIndex, u);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var field in e.OldItems)
                        {
                            EditFieldsPanel.Fields.Remove(field as UIElement);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        EditFieldsPanel.Fields.RemoveAt(e.OldStartingIndex);
                        EditFieldsPanel.Fields.Insert(e.OldStartingIndex, e.NewItems[0] as UIElement);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        EditFieldsPanel.Fields.Clear();
                        break;
                }
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Only a ScrollViewer text view is hooked; any other kind is ignored.
        /// </summary>
        private void RegistTextViewEvent(FrameworkElement textView)
        {
            var scrollViewer = textView as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }
            scrollViewer.ScrollChanged += new ScrollChangedEventHandler(view_ScrollChanged);
        }

        /// <summary>
        /// A scroll changes the HorizontalOffset that ArrangeTextView adds, so the text view is
        /// re-arranged.
        /// </summary>
        void view_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            InvalidateArrange();
        }
        public void ScrollTo(double offset)
        {
            FieldScrollViewer.ScrollToHorizontalOffset(offset);
        }

        /// <summary>
        /// Scrolls the fields first, then has the editor refresh its caret.
        /// </summary>
        public void ScrollToCaret()
        {
            AutoScroll();
            Editor.UpdateCaretInternal();
        }

        /// <summary>
        /// 自动滚动
        /// </summary>
        public void AutoScroll()
        {
            // Here offset.X is the viewer origin in panel coordinates, which is the current scroll
            // amount. The caret rectangle is converted into viewer coordinates and compared with
            // the viewport edges. Nothing happens if there is no field, no caret rectangle, or no
            // editor element.
            var lastFieldsPanel = EditFieldsPanel;
            var offset = FieldScrollViewer.TranslatePoint(new Point(), lastFieldsPanel);
            var currentInputField = FieldsEditor.CurrentInputField ?? FieldsEditor.ActiveField;
            if (currentInputField != null && currentInputField.TryGetCaretRect(out var rect))
            {
                if (currentInputField.EditorElement == null) return;
                var origin = currentInputField.EditorElement.TranslatePoint(rect.Location, FieldScrollViewer);
                var width = FieldScrollViewer.ViewportWidth;
                if (origin.X < SystemParameters.CaretWidth)
                {
                    // Example: viewport 90, caret width 1, offset.X 100, caret X -10 gives a
                    // difference of 11 and a target of 100 - 11 - 30 = 59, floored at 0.
                    var xdifference = Math.Abs(origin.X - SystemParameters.CaretWidth);
                    var toffset = offset.X - xdifference - width / 3;
                    if (toffset < 0)
                        toffset = 0;
                    ScrollTo(toffset);
                }
                else if (origin.X > width - SystemParameters.CaretWidth)
                {
                    // Example: viewport 90, caret width 1, offset.X 100, caret X 95 gives a
                    // difference of 6 and a target of 100 + 6 + 30 = 136, leaving a third of the
                    // viewport as margin.
                    var xdifference = origin.X - width + SystemParameters.CaretWidth;
                    var toffset = offset.X + xdifference + width / 3;
                    ScrollTo(toffset);
                }
                else if (offset.X <= 2)
                {
                    ScrollTo(0);
                }
            }
        }

        /// <summary>
        /// Returns the edit layer's viewer, creating the layer first if needed.
        /// </summary>
        internal override void EnsureScrollViewer(out ScrollViewer scrollViewer)
        {
            if (_fieldsScrollViewer == null)
                EnsureVisualChild();
            scrollViewer = _fieldsScrollViewer;
        }

        /// <summary>
        /// Also remeasures whichever fields panels exist, since their content depends on the
        /// editor's text.
        /// </summary>
        public override void InvalidateRenderScopeMeasure()
        {
            base.InvalidateRenderScopeMeasure();
            if (_editFieldsPanel != null)
                _editFieldsPanel.InvalidateMeasure();
            if (_displayFieldsPanel != null)
                _displayFieldsPanel.InvalidateMeasure();
        }

        /// <summary>
        /// Captures and hooks the base text view, then measures it with an empty Size.
        /// </summary>
        internal override void InitializeTextView()
        {
            _textView = base.GetVisualChild(0) as FrameworkElement;
            RegistTextViewEvent(_textView);
            _textView.Measure(new Size());
        }

        /// <summary>
        /// Copies a changed property value onto the edit viewer; an unset value clears the viewer's
        /// local value instead. It does nothing until that viewer exists.
        /// </summary>
        static void OnScrollViewerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FieldsInputContainer o = sender as FieldsInputContainer;
            if (o != null && o._fieldsScrollViewer != null)
            {
                object obj2 = e.NewValue;
                if (obj2 == DependencyProperty.UnsetValue)
                {
                    o._fieldsScrollViewer.ClearValue(e.Property);
                }
                else
                {
                    o._fieldsScrollViewer.SetValue(e.Property, obj2);
                }
            }
        }

        /// <summary>
        /// Reads only the local value of TextEditorBase.InstanceProperty, so an inherited or styled
        /// value is not found.
        /// </summary>
        private static TextEditorBase GetTextEditorBase(FrameworkElement element)
        {
            if (element != null)
            {
                return element.ReadLocalValue(TextEditorBase.InstanceProperty) as TextEditorBase;
            }
            return null;
        }

        /// <summary>
        /// Copy needs only an enabled editor. Any exception from the copy is caught and dropped.
        /// </summary>
        static void OnCopy(object target, ExecutedRoutedEventArgs args)
        {
            TextEditorBase textEditorBase = GetTextEditorBase(target as FrameworkElement);
            if (textEditorBase != null && textEditorBase.Enabled)
            {
                try
                {
                    textEditorBase.Copy();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Paste and Cut also require the editor not to be ReadOnly, and their exceptions are
        /// dropped in the same way.
        /// </summary>
        static void OnPaste(object target, ExecutedRoutedEventArgs args)
        {
            TextEditorBase textEditorBase = GetTextEditorBase(target as FrameworkElement);
            if (textEditorBase != null && textEditorBase.Enabled && !textEditorBase.ReadOnly)
            {
                try
                {
                    textEditorBase.Paste();
                }
                catch
                {
                }
            }
        }

        static void OnCut(object target, ExecutedRoutedEventArgs args)
        {
            TextEditorBase textEditorBase = GetTextEditorBase(target as FrameworkElement);
            if (textEditorBase != null && textEditorBase.Enabled && !textEditorBase.ReadOnly)
            {
                try
                {
                    textEditorBase.Cut();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Clears every child of the watermark panel, not only the holder.
        /// </summary>
        internal void DetachWatermarkHolder()
        {
            if (_watermarkPanel != null)
            {
                _watermarkPanel.Fields.Clear();
            }
        }

        /// <summary>
        /// Re-adds the holder only if the panel exists and does not already contain it.
        /// </summary>
        internal void AttachWatermarkHolder()
        {
            if (_watermarkPanel != null && !_watermarkPanel.Fields.Contains(_watermarkFieldImp))
            {
                _watermarkPanel.Fields.Add(_watermarkFieldImp);
            }
        }

        /// <summary>
        /// The text view is arranged first. Every layer then gets the full bounds, so the layers
        /// overlap and visibility decides which one is seen.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            ArrangeTextView(arrangeBounds);
            if (VisualChildrenCount > 0)
            {
                for (int i = 0; i < VisualChildrenCount; i++)
                {
                    UIElement element = (UIElement)GetVisualChild(i);
                    if (element != null)
                    {
                        element.Arrange(new Rect(arrangeBounds));
                    }
                }
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Every layer is measured, including collapsed ones. The result is the desired size of the
        /// last Visible layer in index order, or an empty Size if none is visible.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (_textView == null)
            {
                // Creating the edit layer also captures the text view when it is still missing.
                EnsureVisualChild();
            }
            if (_textView != null)
                _textView.Measure(constraint);
            Size size = new Size();
            if (VisualChildrenCount > 0)
            {
                for (int i = 0; i < VisualChildrenCount; i++)
                {
                    UIElement element = (UIElement)GetVisualChild(i);
                    if (element != null)
                    {
                        element.Measure(constraint);
                    }
                    if (element.Visibility == Visibility.Visible)
                    {
                        size = element.DesiredSize;
                    }
                }
            }
            return size;
        }

        #region 属性

        /// <summary>
        /// The private getters below create their layer on first use, so callers never see an
        /// unbuilt layer.
        /// </summary>
        private ScrollViewer FieldScrollViewer
        {
            get
            {
                if (_fieldsScrollViewer == null)
                {
                    EnsureVisualChild();
                }
                return _fieldsScrollViewer;
            }
        }

        private InnerScrollViewer WatermarkScrollViewer
        {
            get
            {
                if (_watermarkScrollViewer == null)
                {
                    EnsureWatermarkChild();
                }
                return _watermarkScrollViewer;
            }
        }

        private FieldsPanel EditFieldsPanel
        {
            get
            {
                if (_editFieldsPanel == null)
                {
                    EnsureVisualChild();
                }
                return _editFieldsPanel;
            }
        }

        private FieldsPanel DisplayFieldsPanel
        {
            get
            {
                if (_displayFieldsPanel == null)
                {
                    EnsureDisplayVisualChild();
                }
                return _displayFieldsPanel;
            }
        }

        private FieldsPanel WatermarkPanel
        {
            get
            {
                if (_watermarkPanel == null)
                {
                    EnsureWatermarkChild();
                }
                return _watermarkPanel;
            }
        }

        private FieldsEditor FieldsEditor
        {
            get
            {
                return _fieldsEditorLocalAccessor;
            }
        }

        internal override string FullCompositionText
        {
            get
            {
                return FieldsEditor.FullComposition;
            }
        }

        /// <summary>
        /// Created on first access and attached to the editor, so everything that reads it shares a
        /// single holder.
        /// </summary>
        internal AlternateTextContainer WatermarkHolder
        {
            get
            {
                if (_watermarkFieldImp == null)
                {
                    _watermarkFieldImp = new AlternateTextContainer();
                    _watermarkFieldImp.AttachEditor(FieldsEditor);
                }
                return _watermarkFieldImp;
            }
        }

        public string WatermarkText
        {
            get
            {
                return WatermarkHolder.ActualDisplayString;
            }
            set
            {
                // Compares against the shown string, writes through TextInternal, and remeasures
                // because the watermark width may change.
                if (WatermarkHolder.ActualDisplayString != value)
                {
                    WatermarkHolder.TextInternal = value;
                    InvalidateMeasure();
                }
            }
        }

        public Brush WatermarkForeground
        {
            get
            {
                return WatermarkHolder.ForegroundImpl;
            }

            set
            {
                // A null value clears the holder's local ForegroundImpl rather than storing null.
                if (value == null)
                {
                    WatermarkHolder.ClearValue(AlternateTextContainer.ForegroundImplProperty);
                }
                else
                {
                    WatermarkHolder.ForegroundImpl = value;
                }
            }
        }

        /// <summary>
        /// Builds all three layers, then shows the display panel and hides the others. When
        /// cleared, the edit layer reappears only if alternate text is not shown; edit is visible
        /// only while both flags are false.
        /// </summary>
        internal bool ShouldShowDisplayFields
        {
            get { return _shouldShowDisplayFields; }
            set
            {
                if (_shouldShowDisplayFields != value)
                {
                    UIElement editFieldsScrollViewer = EnsureVisualChild() as UIElement;
                    UIElement displayFieldsPanel = EnsureDisplayVisualChild() as UIElement;
                    UIElement watermarkScrollViewer = EnsureWatermarkChild() as UIElement;
                    if (value == true)
                    {
                        editFieldsScrollViewer.Visibility = Visibility.Collapsed;
                        watermarkScrollViewer.Visibility = Visibility.Collapsed;
                        displayFieldsPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        displayFieldsPanel.Visibility = Visibility.Collapsed;
                        if (!ShouldShowAlternateText)
                            editFieldsScrollViewer.Visibility = Visibility.Visible;
                    }
                    _shouldShowDisplayFields = value;
                }
            }
        }

        /// <summary>
        /// Mirrors ShouldShowDisplayFields with the watermark layer. If both flags end up true,
        /// whichever setter ran last decides the visible layer.
        /// </summary>
        internal bool ShouldShowAlternateText
        {
            get { return _shouldShowAlternateText; }
            set
            {
                if (_shouldShowAlternateText != value)
                {
                    UIElement editFieldsScrollViewer = EnsureVisualChild() as UIElement;
                    UIElement displayFieldsPanel = EnsureDisplayVisualChild() as UIElement;
                    UIElement watermarkScrollViewer = EnsureWatermarkChild() as UIElement;
                    if (value == true)
                    {
                        editFieldsScrollViewer.Visibility = Visibility.Collapsed;
                        displayFieldsPanel.Visibility = Visibility.Collapsed;
                        watermarkScrollViewer.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        watermarkScrollViewer.Visibility = Visibility.Collapsed;
                        if (!ShouldShowDisplayFields)
                            editFieldsScrollViewer.Visibility = Visibility.Visible;
                    }
                    _shouldShowAlternateText = value;
                }
            }
        }

        internal HorizontalAlignment FieldsHorizontalAlignment
        {
            get
            {
                return _fieldsHorizontalAlignment;
            }
            set
            {
                // The getters used below create any missing panel, so the alignment reaches all
                // three panels. The queued background pass re-arranges the container after the
                // change.
                if (_fieldsHorizontalAlignment != value)
                {
                    _fieldsHorizontalAlignment = value;
                    if (EditFieldsPanel != null)
                    {
                        EditFieldsPanel.HorizontalAlignment = value;
                        EditFieldsPanel.InvalidateArrange();
                    }
                    if (DisplayFieldsPanel != null)
                    {
                        DisplayFieldsPanel.HorizontalAlignment = value;
                        DisplayFieldsPanel.InvalidateArrange();
                    }
                    if (WatermarkPanel != null)
                    {
                        WatermarkPanel.HorizontalAlignment = value;
                        WatermarkPanel.InvalidateArrange();
                    }

                    // 切换时会导致与设置的值不符合，后续update一次。
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                        {
                            InvalidateArrange();
                            UpdateLayout();
                        }));
                }

            }
        }

        internal VerticalAlignment FieldsVerticalAlignment
        {
            get
            {
                return _fieldsVerticalAlignment;
            }
            set
            {
                // Same pattern as the horizontal setter, applied to vertical alignment.
                if (_fieldsVerticalAlignment != value)
                {
                    _fieldsVerticalAlignment = value;
                    if (EditFieldsPanel != null)
                    {
                        EditFieldsPanel.VerticalAlignment = value;
                        EditFieldsPanel.InvalidateArrange();
                    }
                    if (DisplayFieldsPanel != null)
                    {
                        DisplayFieldsPanel.VerticalAlignment = value;
                        DisplayFieldsPanel.InvalidateArrange();
                    }
                    if (WatermarkPanel != null)
                    {
                        WatermarkPanel.VerticalAlignment = value;
                        WatermarkPanel.InvalidateArrange();
                    }

                    // 切换时会导致与设置的值不符合，后续update一次。
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        InvalidateArrange();
                        UpdateLayout();
                    }));
                }
            }
        }
        #endregion

        /// <summary>
        /// Finds the requested adorner on the text view's content by type name. It returns null
        /// when the text view is not a ScrollViewer, its content is not a UIElement, or there is no
        /// adorner layer or no match.
        /// </summary>
        internal Visual GetInputContainerAdorner(Adorners adorner)
        {
            if (_textView != null && (_textView as ScrollViewer) != null)
            {
                var uiElement = (_textView as ScrollViewer).Content as UIElement;
                if (uiElement == null)
                {
                    return null;
                }
                var adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(uiElement);
                if (adornerLayer != null)
                {
                    var adorners = adornerLayer.GetAdorners(uiElement);
                    if (adorners == null)
                    {
                        return null;
                    }
                    var typename = adorner == Adorners.CaretElement ? "CaretElement" : "CompositionAdorner";
                    foreach (var item in adorners)
                    {
                        if (typename == item.GetType().Name)
                            return item;
                    }
                }
                return null;
            }
            return null;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // When the IME has consumed a key, the physical key state shows what was pressed. Only
            // enabled editors not in overwrite mode route it; the first matching key wins, and the
            // event is not marked handled.
            if (!e.Handled && e.Key == Key.ImeProcessed && Editor.UiScope.IsEnabled && !Editor.OverWrite)
            {
                if (Keyboard.IsKeyDown(Key.Left))
                {
                    FieldsEditor.ProcessIMELeftKey();
                    return;
                }
                if (Keyboard.IsKeyDown(Key.Right))
                {
                    FieldsEditor.ProcessIMERightKey();
                    return;
                }
                if (Keyboard.IsKeyDown(Key.End))
                {
                    FieldsEditor.ProcessIMEEndKey();
                    return;
                }
                if (Keyboard.IsKeyDown(Key.Home))
                {
                    FieldsEditor.ProcessIMEHomeKey();
                    return;
                }
                if (Keyboard.IsKeyDown(Key.Space))
                {
                    FieldsEditor.ProcessIMESpaceKey();
                }
            }
        }

        /// <summary>
        /// Marks the space command handled after the base has processed it, so it goes no further.
        /// </summary>
        internal override void ProcessSpaceKey(ExecutedRoutedEventArgs e)
        {
            base.ProcessSpaceKey(e);
            e.Handled = true;
        }

        /// <summary>
        /// The base handler is not called; unhandled presses go straight to the fields editor. The
        /// wheel handler does the same.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (FieldsEditor != null && !e.Handled)
            {
                FieldsEditor.OnMouseDown(e);
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (FieldsEditor != null && !e.Handled)
            {
                FieldsEditor.OnMouseWheel(e);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (FieldsEditor != null && !e.Handled)
            {
                // When the double-click comes from a drop-down template that allows auto-opening,
                // the editor's handling is deferred to background priority. Otherwise it runs at
                // once.
                var templatedParent = (e.OriginalSource as FrameworkElement).TemplatedParent as IDropDown;
                if (templatedParent != null && templatedParent.AllowDropDownOpen && templatedParent.AutoOpenDropDown)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                      {
                          FieldsEditor.OnMouseDoubleClick(e);
                      }));
                }
                else
                 FieldsEditor.OnMouseDoubleClick(e);
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }
        /// <summary>
        /// Chooses the adorner type name that GetInputContainerAdorner searches for.
        /// </summary>
        internal enum Adorners
        {
            CompositionWindow,
            CaretElement
        }

        /// <summary>
        /// Checks identity only: it is true for the container's own layers or for an element
        /// templated by the UiScope, not for deeper descendants.
        /// </summary>
        internal bool IsScopeWithin(DependencyObject dependencyObject)
        {
            FrameworkElement ele = dependencyObject as FrameworkElement;
            if (ele == null)
            {
                return false;
            }

            return ele == _editFieldsPanel
                || ele == _displayFieldsPanel
                || ele == _watermarkPanel
                || ele == _watermarkScrollViewer
                || ele == _fieldsScrollViewer
                || ele.TemplatedParent == Editor.UiScope;
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            // While the UiScope holds mouse capture with a non-empty selection, the I-beam cursor
            // replaces the base cursor.
            if (FieldsEditor.UiScope.IsMouseCaptured && FieldsEditor.SelectionLength > 0)
            {
                e.Cursor = Cursors.IBeam;
                e.Handled = true;
            }
        }
    }
}
