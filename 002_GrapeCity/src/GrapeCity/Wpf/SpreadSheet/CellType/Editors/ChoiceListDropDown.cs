using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The list a month or era field drops down under itself (Ctrl+Up, Ctrl+Down): the choices of
    /// the field's list segment (the month names, the eras of the calendar in use); a click on
    /// one types it into the field.
    /// </summary>
    internal sealed class ChoiceListDropDown
    {
        private readonly DateInputField _field;
        private Popup _popup;
        private ListBox _list;

        public ChoiceListDropDown(DateInputField field)
        {
            _field = field;
        }

        /// <summary>
        /// Only a field typed by name (a list segment) has a list, and only while it can be edited.
        /// </summary>
        public bool AllowDropDownOpen
        {
            get
            {
                FieldsEditor editor = _field.Editor;
                return editor != null && editor.Enabled && !editor.ReadOnly && _field.Segment is ListSegment;
            }
        }

        public bool IsOpen
        {
            get { return _popup != null && _popup.IsOpen; }
            set
            {
                if (value == IsOpen || (value && !AllowDropDownOpen))
                {
                    return;
                }
                if (_popup == null)
                {
                    _list = new ListBox();
                    _list.PreviewMouseLeftButtonUp += OnListClicked;
                    _popup = new Popup { Child = _list, PlacementTarget = _field, Placement = PlacementMode.Bottom, StaysOpen = false };
                }
                if (value)
                {
                    ListSegment segment = (ListSegment)_field.Segment;
                    _list.Items.Clear();
                    foreach (ListSegment.ChoiceItem item in segment.Items)
                    {
                        _list.Items.Add(item.Text);
                    }
                    _list.SelectedIndex = segment.SelectedItemIndex;
                }
                _popup.IsOpen = value;
            }
        }

        private void OnListClicked(object sender, MouseButtonEventArgs e)
        {
            int index = _list.SelectedIndex;
            ListSegment segment = _field.Segment as ListSegment;
            FieldsEditor editor = _field.Editor;
            if (index >= 0 && segment != null && editor != null)
            {
                editor.SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
                {
                    segment.SelectedItemIndex = index;
                }, true, true);
            }
            _popup.IsOpen = false;
        }
    }
}
