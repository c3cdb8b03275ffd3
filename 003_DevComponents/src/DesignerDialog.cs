using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

/// <summary>
/// Shown when the IDE extension starts the designer with its marker alone, without a workbook: it
/// tells the user to start the designer from a spreadsheet in the project, and closing it ends
/// the application.
/// </summary>
internal class DesignerDialog : Window
{
    public DesignerDialog()
    {
        Title = ResourceHelper.GetString("DesignerDialog_Title");
        SizeToContent = SizeToContent.WidthAndHeight;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        WindowOwnerHelper.SetOwner(this);

        var message = new TextBlock
        {
            Text = ResourceHelper.GetString("DesignerDialog_Message"),
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = 360,
        };
        var close = new Button { Content = ResourceHelper.GetString("DesignerDialog_Close"), IsDefault = true, IsCancel = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
        close.Click += (s, e) => Close();

        var panel = new StackPanel { Margin = new Thickness(12) };
        panel.Children.Add(message);
        panel.Children.Add(close);
        Content = panel;
        Closed += (s, e) => WindowOwnerHelper.ReleaseOwner(this);
    }
}
