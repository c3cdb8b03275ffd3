/*
 * Sets up the WPF application: the constructor registers the built-in cell types, gives the cell
 * type dialogs a way to open the collection dialog, and registers code page encodings on Startup.
 * OnStartup reads the command line into FileName, DataFields and IsVsixActivation. It then either
 * shows the designer dialog modally or sets StartupUri so the main window opens.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows;
using GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    public partial class App
    {
        private string _fileName;

        private string[] _dataFields;

        public App()
        {
            // Registering CodePagesEncodingProvider on Startup lets Encoding.GetEncoding resolve
            // code page encodings from then on.
            Startup += OnRegisterEncodings;
            // The cell types of saved files are made from their keys when a file is opened.
            CellType.BuiltinCellTypeBase.RegisterCellTypes();
            // The static delegate is how cell type dialog pages reach the collection dialog, so it
            // is set before any of those pages can open.
            CellTypeControl.ShowCollectionDialog = ShowCollectionDialog;
        }

        /// <summary>
        /// The cell type dialog's pages edit their collections in the collection dialog, which
        /// offers the given item types and shows each item in the property grid.
        /// </summary>
        private static void ShowCollectionDialog(Window owner, object collectionOwner, IList collection, Type[] itemTypes, string propertyName)
        {
            var dialog = new CollectionDialog();
            dialog.AddItemTypes = itemTypes;
            dialog.CollectionOwner = collectionOwner;
            dialog.Collection = collection;
            dialog.PropertyName = propertyName;
            dialog.ShowDialog(owner);
        }

        private void OnRegisterEncodings(object sender, System.Windows.StartupEventArgs e)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                _fileName = value;
            }
        }

        public string[] DataFields
        {
            get
            {
                return _dataFields;
            }

            set
            {
                _dataFields = value;
            }
        }

        private bool _isVsixActivation;

        public bool IsVsixActivation
        {
            get
            {
                return _isVsixActivation;
            }

            // Only the startup argument parsing sets this.
            private set
            {
                _isVsixActivation = value;
            }
        }

        private void OnStartup(object sender, System.Windows.StartupEventArgs e)
        {
            var vsixConnectionInfo = false;

            // With no arguments nothing is set and the main window opens; with arguments
            // ["book.xlsx", "Name,Age"], FileName becomes "book.xlsx" and DataFields becomes
            // ["Name", "Age"].
            if ((e.Args != null) && (e.Args.Length > 0))
            {
                var arg = e.Args[0];
                if (arg == "GrapeCity.Wpf.SpreadSheet.VsExtension.IVsixService.ShowDesignerAsync")
                {
                    IsVsixActivation = true;

                    // The marker alone shows the designer dialog instead of the main window, while
                    // the marker followed by a path opens the main window with that path as
                    // FileName.
                    if (e.Args.Length == 1)
                    {
                        vsixConnectionInfo = true;
                    }
                    else
                    {
                        FileName = e.Args[1];
                    }
                }
                else
                {
                    FileName = arg;
                    // A missing or empty second argument leaves DataFields null.
                    if (e.Args.Length >= 2 && !string.IsNullOrEmpty(e.Args[1]))
                    {
                        DataFields = e.Args[1].Split(',');
                    }
                }
            }

            if (vsixConnectionInfo)
            {
                var dlgVsExt = new global::DesignerDialog();
                dlgVsExt.ShowDialog();
            }
            else
            {
                StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
            }
        }
    }
}
