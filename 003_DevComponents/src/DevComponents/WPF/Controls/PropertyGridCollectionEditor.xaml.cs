/*
 * Hosts the collection editor in a dialog window. Its Close command persists the editor's changes
 * only when the command parameter is the string "Ok". Once the native window is initialized, the
 * maximize and minimize buttons are removed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PropertyGridCollectionEditor.xaml
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class PropertyGridCollectionEditor : Window
    {
        public PropertyGridCollectionEditor()
        {
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (os, oe) =>
                {
                    // Any other parameter, including none, closes the window without calling
                    // PersistChanges.
                    if (oe.Parameter as string == "Ok")
                        Editor.PersistChanges();

                    this.Close();
                }));
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            this.RemoveMaximizeAndMinimizeButtons();
        }
    }
}
