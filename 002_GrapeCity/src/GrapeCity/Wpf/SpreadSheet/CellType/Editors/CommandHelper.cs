/*
 * Wires routed commands to control types for all of their instances. Every RegisterClassHandler
 * overload funnels into RegisterCommandHandler, which adds one class command binding and one class
 * input binding per gesture. CreateKeyGesture and ParseKeyGesture build gestures: the first falls
 * back to ExactKeyGesture for keys WPF's KeyGesture rejects, and the second turns text into a
 * gesture or null. The commands that the field editors and focus navigation use are declared as
 * statics, so each exists once for the whole process.
 */
using System;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Registers class-level command bindings and key gestures for the input controls.
    /// </summary>
    internal static class CommandHelper
    {
        /// <summary>
        /// One converter serves all parses; it is used only through ConvertFromInvariantString, so
        /// the result does not depend on the current culture.
        /// </summary>
        private static readonly KeyGestureConverter GestureConverter = new KeyGestureConverter();

        /// <summary>
        /// Binds the command for every instance of the type and adds an input binding for each
        /// gesture; null handlers leave that part of the binding out.
        /// </summary>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedHandler, CanExecuteRoutedEventHandler canExecuteHandler, InputGesture[] inputGestures)
        {
            // Class bindings apply to every instance of controlType and WPF offers no way to
            // remove them, so registering the same type and command twice adds a second binding
            // rather than replacing the first.
            CommandManager.RegisterClassCommandBinding(controlType, canExecuteHandler == null
                ? new CommandBinding(command, executedHandler)
                : new CommandBinding(command, executedHandler, canExecuteHandler));
            if (inputGestures != null)
            {
                foreach (InputGesture gesture in inputGestures)
                {
                    // Null entries are skipped, so callers may pass a ParseKeyGesture result that
                    // came back null.
                    if (gesture != null)
                    {
                        CommandManager.RegisterClassInputBinding(controlType, new InputBinding(command, gesture));
                    }
                }
            }
        }

        /// <summary>
        /// Passes the params array through unchanged; a call with no gestures gives an empty array,
        /// so only the command binding is made.
        /// </summary>
        public static void RegisterClassHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedHandler, CanExecuteRoutedEventHandler canExecuteHandler, params InputGesture[] inputGestures)
        {
            RegisterCommandHandler(controlType, command, executedHandler, canExecuteHandler, inputGestures);
        }

        /// <summary>
        /// With no CanExecute handler the binding has only the executed handler, and WPF then
        /// reports the command as executable for this type.
        /// </summary>
        public static void RegisterClassHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedHandler, params InputGesture[] inputGestures)
        {
            RegisterCommandHandler(controlType, command, executedHandler, null, inputGestures);
        }

        public static void RegisterClassHandler(Type controlType, RoutedCommand command, Key key, ExecutedRoutedEventHandler executedHandler, CanExecuteRoutedEventHandler canExecuteHandler)
        {
            // A KeyGesture with no modifiers throws NotSupportedException for letter and digit
            // keys, so this overload suits function, navigation and similar keys only.
            RegisterCommandHandler(controlType, command, executedHandler, canExecuteHandler, new InputGesture[] { new KeyGesture(key) });
        }

        public static void RegisterClassHandler(Type controlType, RoutedCommand command, Key key, ModifierKeys modifierKeys, ExecutedRoutedEventHandler executedHandler, CanExecuteRoutedEventHandler canExecuteHandler)
        {
            // Goes through CreateKeyGesture, so a key that WPF rejects with these modifiers still
            // gets a binding.
            RegisterCommandHandler(controlType, command, executedHandler, canExecuteHandler, new InputGesture[] { CreateKeyGesture(key, modifierKeys) });
        }

        /// <summary>
        /// A key gesture for keys KeyGesture refuses alone (letters and digits need a modifier
        /// there); those fall back to a gesture that matches the key exactly.
        /// </summary>
        public static InputGesture CreateKeyGesture(Key key, ModifierKeys modifiers)
        {
            try
            {
                return new KeyGesture(key, modifiers);
            }
            catch (NotSupportedException)
            {
                // Used only when KeyGesture's constructor throws for this key and modifier pair.
                return new ExactKeyGesture(key, modifiers);
            }
        }

        /// <summary>
        /// Reads a gesture written like "Ctrl+Shift+Back"; null when the text is empty or not a
        /// gesture.
        /// </summary>
        public static KeyGesture ParseKeyGesture(string gesture, string displayString)
        {
            if (string.IsNullOrEmpty(gesture))
            {
                return null;
            }
            try
            {
                // The invariant form reads English key and modifier names whatever the UI culture,
                // so text such as "Ctrl+Back" parses the same everywhere.
                KeyGesture parsed = (KeyGesture)GestureConverter.ConvertFromInvariantString(gesture);
                // A display string changes only the text shown for the gesture; the key and
                // modifiers stay those parsed.
                return string.IsNullOrEmpty(displayString) ? parsed : new KeyGesture(parsed.Key, parsed.Modifiers, displayString);
            }
            catch (NotSupportedException)
            {
                // A gesture that WPF refuses, such as a lone letter, and text that it cannot read
                // both end as null instead of throwing.
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// A second name for ParseKeyGesture; the two always return the same result.
        /// </summary>
        public static KeyGesture GetKeyGesture(string gesture, string displayString)
        {
            return ParseKeyGesture(gesture, displayString);
        }

        /// <summary>
        /// Creates the command on first use.
        /// </summary>
        public static RoutedUICommand EnsureCommand(ref RoutedUICommand command, string text, string name, Type ownerType)
        {
            // The caller's field is passed by ref, so it is filled on first use; later calls
            // return that same object and ignore text, name and ownerType.
            if (command == null)
            {
                command = new RoutedUICommand(text, name, ownerType);
            }
            return command;
        }

        private sealed class ExactKeyGesture : InputGesture
        {
            private readonly Key _key;
            private readonly ModifierKeys _modifiers;

            public ExactKeyGesture(Key key, ModifierKeys modifiers)
            {
                _key = key;
                _modifiers = modifiers;
            }

            public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
            {
                KeyEventArgs args = inputEventArgs as KeyEventArgs;
                // Reads Keyboard.Modifiers at match time and needs them to be equal: Shift+A bound
                // with Shift matches Shift+A but not Ctrl+Shift+A.
                return args != null && args.Key == _key && Keyboard.Modifiers == _modifiers;
            }
        }
    }

    /// <summary>
    /// The commands of the fields editors (number, date and time, mask).
    /// </summary>
    public static class FieldsEditingCommands
    {
        /// <summary>
        /// Each command carries its display text, its name and this class as owner; what it does
        /// depends on the command bindings of the control it is sent to.
        /// </summary>
        public static readonly RoutedUICommand DeletePreviousCharacter = new RoutedUICommand("Delete Previous Character", "DeletePreviousCharacter", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand DeleteNextCharacter = new RoutedUICommand("Delete Next Character", "DeleteNextCharacter", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand DeletePreviousCharactersByField = new RoutedUICommand("Delete Previous Characters By Field", "DeletePreviousCharactersByField", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand DeleteNextCharactersByField = new RoutedUICommand("Delete Next Characters By Field", "DeleteNextCharactersByField", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand TabForward = new RoutedUICommand("Tab Forward", "TabForward", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand TabBackward = new RoutedUICommand("Tab Backward", "TabBackward", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand SpinUp = new RoutedUICommand("Spin Up", "SpinUp", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand SpinDown = new RoutedUICommand("Spin Down", "SpinDown", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand Clear = new RoutedUICommand("Clear", "Clear", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand SelectToEnd = new RoutedUICommand("Select To End", "SelectToEnd", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand MoveToLast = new RoutedUICommand("Move To Last", "MoveToLast", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand SelectToLast = new RoutedUICommand("Select To Last", "SelectToLast", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand NextField = new RoutedUICommand("Next Field", "NextField", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand NextFieldThenControl = new RoutedUICommand("Next Field Then Control", "NextFieldThenControl", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand PreviousField = new RoutedUICommand("Previous Field", "PreviousField", typeof(FieldsEditingCommands));
        public static readonly RoutedUICommand PreviousFieldThenControl = new RoutedUICommand("Previous Field Then Control", "PreviousFieldThenControl", typeof(FieldsEditingCommands));
    }

    /// <summary>
    /// Moves the focus to the next or previous control.
    /// </summary>
    public static class ControlNavigationCommands
    {
        /// <summary>
        /// As routed commands these do nothing until a control along the route binds them.
        /// </summary>
        public static readonly RoutedUICommand NextControl = new RoutedUICommand("Next Control", "NextControl", typeof(ControlNavigationCommands));
        public static readonly RoutedUICommand PreviousControl = new RoutedUICommand("Previous Control", "PreviousControl", typeof(ControlNavigationCommands));
    }
}
