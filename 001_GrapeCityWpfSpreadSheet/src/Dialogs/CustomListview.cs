using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The element list of the Table Style dialog: each entry shows its name, in bold when the
    /// element carries a format.
    /// </summary>
    internal class CustomListview : ListBox
    {
        public CustomListview()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            var bold = new DataTrigger { Binding = new Binding("IsSet"), Value = true };
            bold.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.Bold, "text"));
            text.Name = "text";
            var template = new DataTemplate { VisualTree = text };
            template.Triggers.Add(bold);
            ItemTemplate = template;
            SelectionMode = SelectionMode.Single;
        }
    }
}
