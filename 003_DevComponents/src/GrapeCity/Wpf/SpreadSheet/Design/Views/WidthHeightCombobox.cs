/*
 * Combo box that passes its name and selected item, comma-joined, as command parameter, and
 * commits its text on Enter.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal class WidthHeightCombobox : KeyNavigableComboBox
    {
        protected override object CommandParameter => Name + "," + (string)SelectedItem;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommittedText = Text;
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        public new string Text
        {
            // Selected item wins over typed text, so Enter commits the item's string whenever one
            // is selected.
            get => SelectedItem == null ? base.Text : SelectedItem.ToString();
            set => base.Text = value;
        }
    }
}
