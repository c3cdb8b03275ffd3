using System.ComponentModel;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// Edits a format string property (such as the characters a text cell accepts).
    /// <see cref="ApplySettings"/> writes the entered text into <see cref="PropertyValue"/>; empty
    /// text stays empty (the page keeps its format only when the value is null), so clearing the box
    /// takes the format away.
    /// </summary>
    [DesignTimeVisible(false)]
    internal class TextFormatEditorDialog : UserControl
    {
        private readonly TextBox formatTextBox;

        private PropertyEditValue propertyValue;

        public TextFormatEditorDialog()
        {
            StackPanel panel = new StackPanel();
            panel.Margin = new System.Windows.Thickness(2, 0, 2, 0);
            Label label = new Label();
            label.Content = SR.GetString("CellTypeDialog_TextFormat");
            this.formatTextBox = new TextBox();
            this.formatTextBox.Margin = new System.Windows.Thickness(5);
            label.Target = this.formatTextBox;
            panel.Children.Add(label);
            panel.Children.Add(this.formatTextBox);
            this.Content = panel;
        }

        /// <summary>
        /// The format the property had when the page opened; shown while the edited value is
        /// null.
        /// </summary>
        public string OriginalFormat { get; set; }

        public PropertyEditValue PropertyValue
        {
            get
            {
                return this.propertyValue;
            }
            set
            {
                this.propertyValue = value;
                string format = (value == null) ? null : (value.Value as string);
                this.formatTextBox.Text = format ?? this.OriginalFormat ?? string.Empty;
            }
        }

        public void ApplySettings()
        {
            if (this.propertyValue != null)
            {
                string text = this.formatTextBox.Text;
                this.propertyValue.Value = text;
            }
        }
    }
}
