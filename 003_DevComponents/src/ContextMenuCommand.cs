using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Handed to the spread's context menu and dialogs, which execute it after they changed the
/// workbook: the designer window holding the owner is marked dirty and its ribbon refreshed.
/// </summary>
internal class ContextMenuCommand : ICommand
{
    private readonly DependencyObject owner;

    public ContextMenuCommand(DependencyObject owner)
    {
        this.owner = owner;
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter) => FindWindow() != null;

    public void Execute(object parameter)
    {
        MainWindow window = FindWindow();
        if (window != null)
        {
            window.IsDirtied = true;
            window.RefreshRibbon();
        }
    }

    private MainWindow FindWindow()
    {
        return owner as MainWindow ?? (owner == null ? null : Window.GetWindow(owner) as MainWindow);
    }
}
