/*
 * Routes keyboard and mouse input to the spreadsheet control's commands. SpreadCommandManager
 * keeps control-wide input bindings alongside each element's own bindings, finds a binding whose
 * gesture matches an input event, and runs its command. SpreadCommand instances are given the
 * control and the event args. A SpreadCommand runs in one of three ways: through a creator that
 * builds an undoable spreadsheet command, through a pair of delegates, or through overridable core
 * methods. With a creator, CanExecute builds and checks the command and the next Execute runs that
 * same instance, so the two calls must come in that order.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using ICommand = System.Windows.Input.ICommand;

namespace GrapeCity.Wpf.SpreadSheet.UI.Commands
{
	internal sealed class SpreadCommandManager
	{
		private BelnoRex _spread;
		/// <summary>
		/// Commands registered with this manager; InitializeNormalInputBinding holds this list's
		/// lock while the built-in shortcut groups register.
		/// </summary>
		private System.Collections.Generic.List<SpreadCommand> _classCommandBindings;
		/// <summary>
		/// Control-wide input bindings, searched only when the target element's own bindings yield
		/// no command.
		/// </summary>
		private InputBindingCollection _classInputBindings;

		internal SpreadCommandManager(BelnoRex spread)
		{
			this._spread = spread;
			this._classCommandBindings = new System.Collections.Generic.List<SpreadCommand>();
			this._classInputBindings = new InputBindingCollection();
		}

		internal void ClearInputBinding()
		{
			lock (this._classInputBindings.SyncRoot)
			{
				this._classInputBindings.Clear();
			}
		}

		internal void RegisterSpreadCommand(SpreadCommand spreadCommand)
		{
			if (spreadCommand == null)
				throw new ArgumentNullException("spreadCommand");

			lock (((System.Collections.ICollection)this._classCommandBindings).SyncRoot)
			{
				this._classCommandBindings.Add(spreadCommand);
			}
		}

		internal void RegisterInputBinding(InputBinding inputBinding)
		{
			if (inputBinding == null)
				throw new ArgumentNullException("inputBinding");

			lock (this._classInputBindings.SyncRoot)
			{
				this._classInputBindings.Add(inputBinding);
			}
		}

		/// <summary>
		/// Searches the element's own bindings first, then the control-wide ones. A control-wide
		/// match is used only when includeCellInputBindings is set or its command is a
		/// SpreadCommand with IncludeShapes. Returns whether a command ran.
		/// </summary>
		internal bool TranslateInput(System.Windows.UIElement targetElement, System.Windows.RoutedEventArgs inputEventArgs, bool includeCellInputBindings)
		{
			if (targetElement == null || inputEventArgs == null)
				return false;

			ICommand command = null;
			object commandParameter = null;

			InputBindingCollection inputBindings = targetElement.InputBindings;
			if (inputBindings != null)
			{
				var match = FindMatch(inputBindings, targetElement, inputEventArgs);
				if (match != null)
				{
					command = match.Command;
					commandParameter = match.CommandParameter;
				}
			}

			if (command == null)
			{
				lock (((System.Collections.ICollection)this._classInputBindings).SyncRoot)
				{
					var inputBinding = this.FindMatch(this._classInputBindings, targetElement, inputEventArgs);
					if ((inputBinding != null)
						&& (includeCellInputBindings
							|| (inputBinding.Command is SpreadCommand spreadCommand && spreadCommand.IncludeShapes)))
					{
						command = inputBinding.Command;
						commandParameter = inputBinding.CommandParameter;
					}
				}
			}

			return ExecuteCommand(command, commandParameter, inputEventArgs);
		}

		/// <summary>
		/// Null and NotACommand never run. A SpreadCommand with no parameter receives the input
		/// event args; if it cannot run and the control reports IsPreventCancellingAction, the
		/// event is marked handled. Other commands use the plain ICommand calls.
		/// </summary>
		internal bool ExecuteCommand(ICommand command, object parameter, System.Windows.RoutedEventArgs inputEventArgs)
		{
			if (command != null)
			{
				if (command != ApplicationCommands.NotACommand)
				{
					if (command is SpreadCommand spreadCommand)
					{
						if (parameter == null)
						{
							parameter = inputEventArgs;
						}

						if (spreadCommand.CanExecute(parameter, this._spread))
						{
							spreadCommand.Execute(parameter, this._spread);
							return true;
						}
						else if (this._spread.IsPreventCancellingAction())
						{
							inputEventArgs.Handled = true;
						}
					}
					else if (command.CanExecute(parameter))
					{
						command.Execute(parameter);
						return true;
					}
				}
			}

			return false;
		}

		private InputBinding FindMatch(InputBindingCollection inputBindingCollection, object targetElement, System.Windows.RoutedEventArgs inputEventArgs)
		{
			// Scans from the end, so the most recently added binding wins when several gestures
			// match. Bindings lacking a command or gesture are skipped, and the event args reach
			// the gesture as InputEventArgs, or null if they are not of that type.
			for (int i = inputBindingCollection.Count - 1; i >= 0; i--)
			{
				var inputBinding = inputBindingCollection[i];
				if (inputBinding.Command != null
					&& inputBinding.Gesture != null
					&& inputBinding.Gesture.Matches(targetElement, (object)inputEventArgs as InputEventArgs))
				{
					return inputBinding;
				}
			}

			return null;
		}

		internal void InitializeNormalInputBinding()
		{
			lock (((System.Collections.ICollection)this._classCommandBindings).SyncRoot)
			{
				BuiltInCommands.RegisterNavigationShortcuts(this);
				BuiltInCommands.RegisterCellEditModeShortcuts(this);
				BuiltInCommands.RegisterNumberFormattingShortcuts(this);
				BuiltInCommands.RegisterFormattingShortcuts(this);
				BuiltInCommands.RegisterSelectionShortcuts(this);
				BuiltInCommands.RegisterGridOperations(this);
				BuiltInCommands.RegisterFormulasShortcuts(this);
				BuiltInCommands.RegisterGeneralShortcuts(this);
			}
		}

		/// <summary>
		/// Runs the routed command against the target only when it reports that it can execute
		/// there.
		/// </summary>
		internal static void ExecuteRoutedCommand(System.Windows.Input.RoutedCommand command, System.Windows.IInputElement target, object parameter = null)
		{
			if (command.CanExecute(parameter, target))
				command.Execute(parameter, target);
		}
	}

	/// <summary>
	/// Represents a command that can be invoked to perform a specific action in a <see cref="BelnoRex"/> control.
	/// </summary>
	/// <seealso cref="ICommand"/>
	public class SpreadCommand : ICommand
	{
		private CanExecuteDelegate _canExecuteHandler;
		private ExecuteDelegate _executeHandler;
		/// <summary>
		/// Builds a spreadsheet command on each CanExecute call; it may be null, and it may return
		/// null.
		/// </summary>
		private CommandExecuteDelegate _commandCreator;
		/// <summary>
		/// Command built by the last CanExecute call and waiting for Execute, which runs it once
		/// and then clears it.
		/// </summary>
		private Spreadsheet.Commands.Command _command;

		internal SpreadCommand(string name)
		{
			this.Name = name;
		}

		internal SpreadCommand(string name, CanExecuteDelegate canExecuteHandler, ExecuteDelegate executeHandler, CommandExecuteDelegate commandCreator = null)
			: this(name)
		{
			_canExecuteHandler = canExecuteHandler;
			_executeHandler = executeHandler;
			_commandCreator = commandCreator;
		}

		/// <summary>
		/// Gets the name of the spread command.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Specifies whether the command handles a Windows Shape or not.
		/// </summary>
		protected internal bool IncludeShapes { get; set; }

		/// <inheritdoc cref="ICommand.CanExecute" />
		public bool CanExecute(object parameter, BelnoRex spread)
		{
			// Without a control, or with a control that has no parent, the command never executes.
			if (spread == null || spread.Parent == null)
			{
				return false;
			}

			// Precedence is the creator, then the delegate, then CanExecuteCore; a creator that
			// returns null falls through to the others.
			if (_commandCreator != null && (_command = _commandCreator(parameter, spread)) != null)
			{
				// BeforeExecute runs with undo switched off, and the previous undo setting is
				// restored before returning its success flag.
				var undoSupport = _command.UndoSupport;
				_command.UndoSupport = UndoSupport.None;
				bool result = _command.BeforeExecute().Success;
				_command.UndoSupport = undoSupport;
				return result;
			}

			if (_canExecuteHandler != null)
			{
				return _canExecuteHandler(parameter, spread);
			}

			return this.CanExecuteCore(parameter, spread);
		}

		/// <summary>
		/// Determines whether the command can be invoked.
		/// </summary>
		/// <param name="parameter">null, this parameter is not used.</param>
		/// <param name="spread">The spread sheet is invokes the command.</param>
		protected virtual bool CanExecuteCore(object parameter, BelnoRex spread)
		{
			return true;
		}

		/// <inheritdoc cref="ICommand.Execute" />
		public void Execute(object parameter, BelnoRex spread)
		{
			// A command left by CanExecute runs through the workbook set's command manager;
			// without one, the delegate or ExecuteCore runs instead.
			if (_command != null)
			{
				var workbook = spread.Workbook;
				workbook.WorkbookSet.CommandManager.Execute(_command, workbook, true);
				_command = null;
				return;
			}

			if (_executeHandler != null)
			{
				_executeHandler(parameter, spread);
				return;
			}

			ExecuteCore(parameter, spread);
		}

		/// <summary>
		/// Defines the method to be called when the command is invoked.
		/// </summary>
		/// <param name="parameter">null, this parameter is not used.</param>
		/// <param name="spread">The spread sheet is invokes the command.</param>
		protected virtual void ExecuteCore(object parameter, BelnoRex spread)
		{
		}

		/// <inheritdoc />
		public event EventHandler CanExecuteChanged
		{
			// Requery notifications follow WPF's static CommandManager.RequerySuggested event.
			add => System.Windows.Input.CommandManager.RequerySuggested += value;
			remove => System.Windows.Input.CommandManager.RequerySuggested -= value;
		}

		/// <inheritdoc cref="ICommand.CanExecute" />
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CanExecute(object, BelnoRex) instead.")]
		public bool CanExecute(object parameter) => false;

		/// <inheritdoc cref="ICommand.Execute" />
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use Execute(object, BelnoRex) instead.")]
		public void Execute(object parameter) { }
	}
}
