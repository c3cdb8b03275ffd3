using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The editor of a <see cref="GcMask"/>: its segment document holds one segment a mask field,
    /// in the fields' order, and the mask's prompt character and auto-convert setting are what
    /// the pattern fields take when they set none of their own.
    /// </summary>
    internal class MaskEditor : FieldsEditor
    {
        static readonly List<Type> registeredCommandTypes = new List<Type>();

        readonly GcMask _owner;

        public MaskEditor(GcMask owner)
            : base(owner)
        {
            _owner = owner;
            Segments.PromptChar = owner.PromptChar;
            Segments.AutoConvert = owner.AutoConvert;
            ShowLiterals = owner.ShowLiterals;
            ExitOnLastChar = owner.ExitOnLastChar;
        }

        internal override FieldCollection Fields
        {
            get { return _owner.Fields; }
        }

        /// <summary>
        /// The text being composed with the IME; null while no composition is typed.
        /// </summary>
        internal string UserInput
        {
            get { return IsInIMEProcessing ? FullComposition : null; }
        }

        /// <summary>
        /// Whether a composition is typed into a pattern field, which then shows it over its
        /// pattern.
        /// </summary>
        internal bool IsEditingPattern
        {
            get { return IsInIMEProcessing && CurrentInputField is MaskPatternField && !string.IsNullOrEmpty(FullComposition); }
        }

        /// <summary>
        /// The base editor puts the fields' segments into the segment document; the fields'
        /// text follows.
        /// </summary>
        internal override void OnFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnFieldsCollectionChanged(e);
            UpdateFieldText();
        }

        /// <summary>
        /// With TabAction.Field, Tab moves through the fields before it leaves the mask;
        /// otherwise it leaves the mask at once.
        /// </summary>
        protected internal override void ProcessTabKey()
        {
            if (_owner.TabAction == TabAction.Field)
            {
                base.ProcessTabKey();
                return;
            }
            FocusNavigationDirection direction = (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
            _owner.MoveFocus(new TraversalRequest(direction));
        }

        /// <summary>
        /// The caret left the mask by a key: a cell's mask takes its cell's state, which cancels the
        /// move (the spreadsheet moves between cells); otherwise the focus moves on.
        /// </summary>
        protected internal override void OnKeyExit(KeyExitEventArgs e)
        {
            base.OnKeyExit(e);
            EditStateInfo state = new EditStateInfo(e.Key);
            _owner.ApplyCellState(state);
            if (!state.IsCanceled)
            {
                bool back = (e.Key & (ExitKey.Left | ExitKey.CtrlLeft | ExitKey.ShiftTab | ExitKey.PreviousControl)) != 0;
                _owner.MoveFocus(new TraversalRequest(back ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// A setting of the mask changed: the segment document, and the pattern fields that take
        /// the setting from the mask, follow.
        /// </summary>
        internal void OnOwnerPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == GcMask.PromptCharProperty)
            {
                Segments.PromptChar = (char)e.NewValue;
                CoerceFields(MaskPatternField.PromptCharProperty);
            }
            else if (e.Property == GcMask.AutoConvertProperty)
            {
                Segments.AutoConvert = (bool)e.NewValue;
                CoerceFields(MaskPatternField.AutoConvertProperty);
            }
            else if (e.Property == GcMask.ShowLiteralsProperty)
            {
                ShowLiterals = (ShowLiterals)e.NewValue;
            }
            else if (e.Property == GcMask.ExitOnLastCharProperty)
            {
                ExitOnLastChar = (bool)e.NewValue;
            }
            Refresh();
        }

        void CoerceFields(DependencyProperty property)
        {
            if (!HasFields)
            {
                return;
            }
            foreach (Field field in Fields)
            {
                MaskField maskField = field as MaskField;
                if (maskField is MaskPatternField)
                {
                    maskField._isSettingText = true;
                    try
                    {
                        maskField.CoerceValue(property);
                    }
                    finally
                    {
                        maskField._isSettingText = false;
                    }
                }
            }
        }

        /// <summary>
        /// Registers the mask's command handlers for a control type; each type of a hierarchy
        /// once (a type derived from a registered one is skipped, and registering a base type
        /// after a derived one throws).
        /// </summary>
        public static void RegisterCommands(Type type)
        {
            lock (registeredCommandTypes)
            {
                for (int i = 0; i < registeredCommandTypes.Count; i++)
                {
                    if (registeredCommandTypes[i].IsAssignableFrom(type))
                    {
                        return;
                    }
                    if (type.IsAssignableFrom(registeredCommandTypes[i]))
                    {
                        throw new InvalidOperationException(SR.GetString("CanNotRegisterCommandHandler", registeredCommandTypes[i].Name, type.Name));
                    }
                }
                registeredCommandTypes.Add(type);
            }
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(FieldsEditingCommands.Clear, new ExecutedRoutedEventHandler(FieldsEditor.OnClearCommandExecuted), new CanExecuteRoutedEventHandler(FieldsEditor.OnClearCommandCanExecute)));
        }
    }
}
