using System.Windows;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.MessageBox;

/// <summary>
/// Shows messages about the designer's spread, filed in AppServices' SpreadContext beside it.
/// </summary>
internal class SpreadSheetMessenger
{
    public SpreadSheetMessenger(BelnoRex spread)
    {
        Spread = spread;
    }

    public BelnoRex Spread { get; }

    public void ShowWarning(string text)
    {
        SpreadMessageBox.Show(Spread, text, MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    public bool Confirm(string text)
    {
        return SpreadMessageBox.Show(Spread, text, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
    }
}
