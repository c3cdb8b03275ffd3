using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Input;
using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a field in a <see cref="DataForm"/> or in a <see cref="PropertySheet"/>
    /// </summary>
    [DesignTimeVisibleAttribute(false)]
    public class DataFormField : HeaderedContentControl
    {
        /// <summary>
        /// Identifies the CommitChanges dependency property.
        /// </summary>
        public static readonly DependencyProperty CommitChangesProperty =
            DataForm.CommitChangesProperty.AddOwner(typeof(DataFormField), 
            new FrameworkPropertyMetadata((d, e) => ((DataFormField)d).OnCommitChangesChanged((bool)e.NewValue)));

        /// <summary>
        /// Gets or sets whether editor changes should be comitted instantly.
        /// </summary>
        public bool CommitChanges
        {
            get { return (bool)GetValue(CommitChangesProperty); }
            set { SetCurrentValue(CommitChangesProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type so the theme style keyed by DataFormField
        /// supplies the template with the "Header" and "Editor" parts used below.
        /// </summary>
        static DataFormField()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataFormField), new FrameworkPropertyMetadata(typeof(DataFormField)));
        }

        /// <summary>
        /// Only a switch to true flushes; turning CommitChanges off leaves pending edits in the
        /// target until something else commits or clears them.
        /// </summary>
        private void OnCommitChangesChanged(bool newValue)
        {
            if (newValue)
                CommitPendingChanges();
        }

        /// <summary>
        /// Identifies the EditorSettings dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorSettingsProperty =
            DependencyProperty.Register("EditorSettings", typeof(EditorSettings), typeof(DataFormField),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the editor settings.
        /// </summary>
        /// <value>The editor settings.</value>
        public EditorSettings EditorSettings
        {
            get { return (EditorSettings)GetValue(EditorSettingsProperty); }
            set { SetCurrentValue(EditorSettingsProperty, value); }
        }

        public static readonly DependencyProperty EditorStyleProperty =
            DependencyProperty.Register("EditorStyle", typeof(Style), typeof(DataFormField),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the editor style.
        /// </summary>
        /// <value>The editor style.</value>
        public Style EditorStyle
        {
            get { return (Style)GetValue(EditorStyleProperty); }
            set { SetCurrentValue(EditorStyleProperty, value); }
        }

        /// <summary>
        /// Returns the header's measured width, so it is only meaningful after a measure pass; NaN
        /// means the template has no "Header" element or is not applied yet.
        /// </summary>
        internal double GetHeaderWidth()
        {
            FrameworkElement element = GetTemplateChild("Header") as FrameworkElement;
            if (element != null)
                return element.DesiredSize.Width;

            return double.NaN;
        }

        EditingContentControl _editor;

        /// <summary>
        /// The editor is looked up on every template application; a re-applied template hooks the
        /// new editor, but the old one keeps its handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _editor = GetTemplateChild("Editor") as EditingContentControl;
            if (_editor != null)
            {
                _editor.ChangeCommitted += Editor_ChangeCommitted;
                _editor.IsEditingChanged += Editor_IsEditingChanged;
            }
        }

        /// <summary>
        /// Leaving the editor gives the focus back to the field, as a grid cell takes it back from its editor.
        /// </summary>
        void Editor_IsEditingChanged(object sender, RoutedEventArgs e)
        {
            if (!_editor.IsEditing && IsKeyboardFocusWithin && !IsKeyboardFocused)
                Focus();
        }

        /// <summary>
        /// Only commits caused by Enter move focus on; commits from losing focus or other triggers
        /// leave focus where it is.
        /// </summary>
        void Editor_ChangeCommitted(object sender, EditingContentControl.ChangeCommittedEventArgs e)
        {
            if (e.CommittTriggeredByEnterKey)
                MoveFocusOnEnter();
        }

        private void MoveFocusOnEnter()
        {
            // Walks up the visual tree to the nearest DataForm; a field hosted elsewhere, such as
            // a PropertySheet without a DataForm ancestor, keeps focus.
            DataForm form = VisualTreeExtensions.GetVisualParent<DataForm>(this, null, true);
            if (form != null)
                form.MoveFocus(NavigationDirection.Down, KeyboardNavigationMode.Continue);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            BeginEdit(null);
        }

        /// <summary>
        /// With CommitChanges on, every content change is pushed straight to the bound source, so
        /// edits never stay pending.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (CommitChanges)
            {
                CommitPendingChanges();
            }
        }

        /// <summary>
        /// Requires the template to be applied with an "Editor" part; otherwise _editor is null and
        /// this throws, including from a mouse click.
        /// </summary>
        public void BeginEdit(string initialText)
        {
            // InitialText is set before IsEditing so the editor sees the seed text when editing
            // starts; null seeds nothing.
            _editor.InitialText = initialText;
            _editor.IsEditing = true;
        }

        /// <summary>
        /// Commits pending changes of this field.
        /// </summary>
        public void CommitPendingChanges()
        {
            // With no binding on Content there is nothing to push, so the call does nothing.
            var be = GetBindingExpression(ContentControl.ContentProperty);
            if (be != null)
                be.UpdateSource();
        }

        /// <summary>
        /// Clears pending changes of this field.
        /// </summary>
        public void ClearPendingChanges()
        {
            // UpdateTarget reloads Content from the source, discarding the unsaved editor value.
            var be = GetBindingExpression(ContentControl.ContentProperty);
            if (be != null)
                be.UpdateTarget();
        }
    }
}
