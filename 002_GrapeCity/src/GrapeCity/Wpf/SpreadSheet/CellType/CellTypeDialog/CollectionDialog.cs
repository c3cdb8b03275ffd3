/*
 * Shows a resizable dialog for editing a list-valued property from a property grid, using a
 * CollectionEditor that is created lazily. When the DataContext becomes a PropertyGridProperty,
 * the dialog does three things. It remembers the property's current value, titles itself with the
 * property's display name, and gives the editor either that list or a new instance of the
 * property's type. OK writes the editor's collection back only when it is a different object from
 * the remembered one. Cancel tells the editor to drop its changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DevComponents.WPF.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    [DesignTimeVisible(false)]
    public class CollectionDialog : CellTypeDialogWindow
    {
        /// <summary>
        /// Holds the property value captured from the DataContext. OnOKExecute compares against it
        /// by reference.
        /// </summary>
        private object _originCollection;
        private CollectionEditor _collectionEditor;
        private string _propertyName = string.Empty;

        public CollectionDialog(Type[] filteredItemTypes)
        {
            this.SizeToContent = SizeToContent.Manual;
            this.ResizeMode = ResizeMode.CanResizeWithGrip;
            this.Height = 457.0;
            this.Width = 763.0;
            this.MinHeight = 397.0;
            this.MinWidth = 573.0;
            // A null or empty array keeps the editor's own filter. Touching CollectionEditor here
            // also creates the editor and installs it as DialogControl.
            if (filteredItemTypes != null && filteredItemTypes.Length != 0)
                this.CollectionEditor.FilteredItemTypes = filteredItemTypes;
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        public CollectionDialog()
          : this((Type[])null)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Makes WPF re-evaluate CanExecute for bound commands once the window has loaded.
            CommandManager.InvalidateRequerySuggested();
            EditorCommand.OnCommandCanExecutedChanged();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                PropertyGridProperty dataContext = this.DataContext as PropertyGridProperty;
                // Any other DataContext type returns early, leaving the current collection and
                // captured origin unchanged.
                if (dataContext == null)
                    return;
                this._originCollection = dataContext.Value;
                this.PropertyName = dataContext.DisplayName;
                IList list = dataContext.Value as IList;
                // Take a null Value with a concrete list PropertyType: a fresh empty list is
                // created. Since that list differs from _originCollection, OK will assign it.
                // Activator.CreateInstance needs a public parameterless constructor.
                if (list == null && dataContext.PropertyType != (Type)null)
                    list = Activator.CreateInstance(dataContext.PropertyType) as IList;
                // If no list can be obtained, the editor keeps whatever collection it already had.
                if (list == null)
                    return;
                this.Collection = list;
            }
            else
            {
                this.Collection = (IList)null;
                this._originCollection = (object)null;
            }
        }

        protected override void OnCancelExecute()
        {
            base.OnCancelExecute();
            this.CollectionEditor.CancelChanged();
        }

        protected override void OnOKExecute()
        {
            base.OnOKExecute();
            // A list edited in place is the same instance as the origin, so no assignment happens.
            // Only a replacement collection, such as one created from PropertyType, is written
            // back.
            if ((this.Collection == this._originCollection || this.DataContext == null) ||
                !(this.DataContext is PropertyGridProperty dataContext))
                return;
            dataContext.Value = this.Collection;
        }

        protected CollectionEditor CollectionEditor
        {
            get
            {
                // The editor is created on first access from any forwarding property or the
                // constructor, and it becomes the dialog's content at that moment.
                if (this._collectionEditor == null)
                {
                    this._collectionEditor = new CollectionEditor();
                    this._collectionEditor.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
                    this.DialogControl = this._collectionEditor;
                }

                return this._collectionEditor;
            }
        }

        public bool Modify => this.CollectionEditor.Modify;

        public Type[] AddItemTypes
        {
            get => this.CollectionEditor.AddItemTypes;
            set => this.CollectionEditor.AddItemTypes = value;
        }

        public object CollectionOwner
        {
            get => this.CollectionEditor.CollectionOwner;
            set => this.CollectionEditor.CollectionOwner = value;
        }

        public IList Collection
        {
            get => this.CollectionEditor.Collection;
            set => this.CollectionEditor.Collection = value;
        }

        public string PropertyName
        {
            get => this._propertyName;
            set
            {
                this._propertyName = value;
                // The title is rebuilt on every set, so for example a display name of Items yields
                // the localized header, a space, then Items.
                this.Title = SR.GetString("Collection_Dialog_TitleHeader") + " " + this._propertyName;
            }
        }
    }
}
