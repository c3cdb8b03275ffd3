/*
 * Wires keyboard editing, tab, spin and field-navigation commands to a fields-based editor through
 * static class-level command handlers. TypingHelper.RegisterClassHandlers binds the commands and
 * their gestures for a given control type. Each handler first resolves the owning FieldsEditor
 * from the sender with GetFieldsEditor. It then checks Enabled, ReadOnly and, for most commands,
 * IsSourceInScope before calling one of the editor's Process or field-navigation methods. The
 * modifier keys passed to those methods select the Shift or Control variant of a single shared
 * routine. SelectionCommandHelper holds the End-key and next/previous field handlers, which take
 * the same path.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Windows.Views
{
    internal abstract partial class FieldsEditor : TextEditorBase
    {
        /// <summary>
        /// Holds only static handlers with no state of their own, so every editor instance shares
        /// them and each call finds its editor again from the event's sender.
        /// </summary>
        private static class TypingHelper
        {
            #region RegisterClassHandlers

            /// <summary>
            /// The bindings are registered per class rather than per instance, so they apply to
            /// every control of controlType without any setup on the individual controls.
            /// </summary>
            public static void RegisterClassHandlers(Type controlType)
            {
                // The standard Backspace and Delete editing commands reach the same handlers as
                // the field commands registered below, so both command paths end in
                // ProcessBackSpaceKey or ProcessDeleteKey.
                CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(System.Windows.Documents.EditingCommands.Backspace, OnBackspace, OnQueryStatusNYI));
                CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(System.Windows.Documents.EditingCommands.Delete, OnDelete, OnQueryStatusNYI));
                // The gestures are built from resource strings looked up by key through
                // SR.GetString. Both gestures registered for this command lead to the plain
                // OnBackspace handler.
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.DeletePreviousCharacter, OnBackspace, OnQueryStatusNYI, new InputGesture[] { CommandHelper.GetKeyGesture(SR.GetString("KeyBackspace"), SR.GetString("KeyBackspaceDisplayString")), CommandHelper.GetKeyGesture(SR.GetString("KeyShiftBackspace"), SR.GetString("KeyShiftBackspaceDisplayString")) });
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.DeleteNextCharacter, OnDelete, OnQueryStatusNYI, new InputGesture[] { CommandHelper.GetKeyGesture(SR.GetString("KeyDelete"), SR.GetString("KeyDeleteDisplayString")) });
                // The Control variants reuse the shared query handler and differ from the plain
                // ones only in passing ModifierKeys.Control to the editor.
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.DeletePreviousCharactersByField, OnCtrlBackspace, OnQueryStatusNYI, new InputGesture[] { CommandHelper.GetKeyGesture(SR.GetString("KeyCtrlBackspace"), SR.GetString("KeyCtrlBackspaceDisplayString")) });
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.DeleteNextCharactersByField, OnCtrlDelete, OnQueryStatusNYI, new InputGesture[] { CommandHelper.GetKeyGesture(SR.GetString("KeyCtrlDelete"), SR.GetString("KeyCtrlDeleteDisplayString")) });
                // The tab commands pass null as their CanExecute handler, so ReadOnly is never
                // consulted for tabbing; only Enabled is checked when they run.
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.TabForward, OnTabForward, null, new InputGesture[] { CommandHelper.GetKeyGesture(SR.GetString("KeyTabForward"), SR.GetString("KeyTabForwardDisplayString")) });
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.TabBackward, OnTabBackward, null, new InputGesture[] { CommandHelper.GetKeyGesture(SR.GetString("KeyTabBackward"), SR.GetString("KeyTabBackwardDisplayString")) });
                // The spin commands bind the plain Up and Down arrow keys and use a dedicated
                // query handler that also asks the editor whether it can spin in that direction.
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.SpinUp, OnSpinUpCommandExecuted, OnQuerySpinCommandStatus, new InputGesture[] { new KeyGesture(Key.Up, ModifierKeys.None) });
                CommandHelper.RegisterCommandHandler(controlType, GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsEditingCommands.SpinDown, OnSpinDownCommandExecuted, OnQuerySpinCommandStatus, new InputGesture[] { new KeyGesture(Key.Down, ModifierKeys.None) });
            }

            #endregion


            #region Handlers

            /// <summary>
            /// Shared CanExecute for the deletion commands: it is false when no editor is found,
            /// when the editor is disabled, or when it is read-only.
            /// </summary>
            private static void OnQueryStatusNYI(object target, CanExecuteRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(target as FrameworkElement);
                args.CanExecute = editor != null && editor.Enabled && !editor.ReadOnly;
            }

            private static void OnTabBackward(object sender, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled)
                {
                    // Shift marks backward tabbing; the forward handler below calls the
                    // parameterless overload instead.
                    editor.ProcessTabKey(ModifierKeys.Shift);
                }
            }

            private static void OnTabForward(object sender, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled)
                {
                    editor.ProcessTabKey();
                }
            }

            /// <summary>
            /// Runs only when the editor is enabled and writable and IsSourceInScope accepts the
            /// event's Source. Otherwise the command is ignored and args.Handled keeps its incoming
            /// value. The three handlers that follow apply the same checks.
            /// </summary>
            private static void OnBackspace(object sender, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessBackSpaceKey();
                }
            }

            private static void OnCtrlBackspace(object sender, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessBackSpaceKey(ModifierKeys.Control);
                }
            }

            private static void OnDelete(object sender, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessDeleteKey();
                }
            }

            private static void OnCtrlDelete(object sender, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessDeleteKey(ModifierKeys.Control);
                }
            }

            internal static void OnSpinUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                // Skips the spin when the event originated on ActiveField itself, so that
                // element's own handling of the key is left alone.
                if (editor != null && !editor.ReadOnly && editor.Spin.IsCommandAllowed && e.OriginalSource != editor.ActiveField)
                {
                    // The IsSpin flag is set before ProcessUpKey runs, and this handler never
                    // resets it.
                    editor.SegmentsActionExecutor.IsSpin = true;
                    editor.ProcessUpKey();
                }
            }

            internal static void OnSpinDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && !editor.ReadOnly && editor.Spin.IsCommandAllowed && e.OriginalSource != editor.ActiveField)
                {
                    editor.SegmentsActionExecutor.IsSpin = true;
                    editor.ProcessDownKey();
                }
            }

            internal static void OnQuerySpinCommandStatus(object sender, CanExecuteRoutedEventArgs e)
            {
                // Returns at once if another handler has already answered the query. Otherwise it
                // decides for both spin commands and marks the query handled, so later handlers
                // cannot change the answer.
                if (!e.Handled)
                {
                    FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                    // CanSpin receives true for SpinUp and false for SpinDown.
                    e.CanExecute = editor != null && editor.Enabled && !editor.ReadOnly && editor.Spin.IsCommandAllowed && editor.CanSpin(FieldsEditingCommands.SpinUp == e.Command);
                    e.Handled = true;
                }
            }
            #endregion
        }

        private static partial class SelectionCommandHelper
        {
            #region Handlers

            /// <summary>
            /// The three End handlers differ only in the modifier mask they pass to ProcessEndKey:
            /// Shift, Control, or both combined with a bitwise OR.
            /// </summary>
            private static void OnShiftEndKeyDownHandler(object target, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(target as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessEndKey(ModifierKeys.Shift);
                }
            }

            private static void OnControlEndKeyDownHandler(object target, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(target as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessEndKey(ModifierKeys.Control);
                }
            }

            private static void OnControlShiftEndKeyDownHandler(object target, ExecutedRoutedEventArgs args)
            {
                FieldsEditor editor = GetFieldsEditor(target as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(args.Source))
                {
                    editor.ProcessEndKey(ModifierKeys.Control | ModifierKeys.Shift);
                }
            }

            /// <summary>
            /// After moving, the handler marks the event handled, which stops the routed command
            /// from travelling further. When the checks fail, the event keeps routing to other
            /// handlers.
            /// </summary>
            internal static void OnNextFieldCommandExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source))
                {
                    editor.NextField();
                    e.Handled = true;
                }
            }

            /// <summary>
            /// Calls NextFieldThenControl rather than NextField; what happens past the last field
            /// is left to the editor.
            /// </summary>
            internal static void OnNextFieldThenControlCommandExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source))
                {
                    editor.NextFieldThenControl();
                    e.Handled = true;
                }
            }

            internal static void OnPreviousFieldCommandExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source))
                {
                    editor.PreviousField();
                    e.Handled = true;
                }
            }

            internal static void OnPreviousFieldThenControlCommandExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source))
                {
                    editor.PreviousFieldThenControl();
                    e.Handled = true;
                }
            }

            /// <summary>
            /// Sets CanExecute and Handled only when the checks pass. Otherwise both keep their
            /// incoming values; CanExecute then stays at its default of false and the query keeps
            /// routing.
            /// </summary>
            internal static void OnQueryCommandStatus(object sender, CanExecuteRoutedEventArgs e)
            {
                FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
                if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source))
                {
                    e.CanExecute = true;
                    e.Handled = true;
                }
            }

            #endregion
        }

        /// <summary>
        /// Enter is explicitly 0, and Leave follows as 1.
        /// </summary>
        private enum FieldEnterLeaveEventTag
        {
            Enter = 0,
            Leave,
        }
    }
}
