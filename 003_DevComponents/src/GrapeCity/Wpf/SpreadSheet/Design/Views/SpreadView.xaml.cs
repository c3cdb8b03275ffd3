/*
 * Hosts the spread control and connects it to the rest of the designer. The constructor builds the
 * context menu and registers a SpreadService and a SpreadSheetMessenger, both wrapping this view's
 * spread, in AppServices.Services.SpreadContext. It then attaches command bindings that each carry
 * the same spread. EnsureSpreadFocus gives the control keyboard focus when it lacks it and asks
 * WPF to re-query command availability.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	/// <summary>
	/// Interaction logic for SpreadView.xaml
	/// </summary>
	internal partial class SpreadView : UserControl
	{
		public SpreadView()
		{
			this.InitializeComponent();

			this.InitializeContextMenu();
			// Both service objects wrap this.spread, so they can only be registered after
			// InitializeComponent has created that control.
			AppServices.Services.SpreadContext.SetValue(new SpreadService(this.spread));
			AppServices.Services.SpreadContext.SetValue(new SpreadSheetMessenger(this.spread));
			// Bindings on this UserControl handle routed commands that bubble up from the spread
			// or any other element inside the view. Each binding gets the same spread instance to
			// act on.
			this.InitializeCommandBindings();
		}

		private void InitializeCommandBindings()
		{
			this.CommandBindings.Add(new BoldCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new ItalicCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new UnderlineCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new CutCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new CopyCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new PasteCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new ClearContentsCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new ApplyPageMarginsCommand() { Spread = this.spread });
			this.CommandBindings.Add(new PageOrientationCommand() { Spread = this.spread });
			this.CommandBindings.Add(new PaperSizeCommand() { Spread = this.spread });
			this.CommandBindings.Add(new EmptyCommand() { Spread = this.spread });
			this.CommandBindings.Add(new PrintAreaCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new SheetOptionsCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new PrintScaleCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new PageSetupCommand() { Spread = this.spread });
			this.CommandBindings.Add(new PrintGridlinesCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new FreezePanesCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new ClearAllCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new ClearFormatsCommandBinding() { Spread = this.spread });
			this.CommandBindings.Add(new PageBreakCommandBinding() { Spread = this.spread });
		}

		private void InitializeContextMenu()
		{
			// The context menu is passed a ContextMenuCommand built with this view, so menu
			// actions can reach back into the view.
			this.spread.ContextMenu = BuiltInDialogs.ContextMenu(spread, null, new ContextMenuCommand(this));
		}


		internal void EnsureSpreadFocus()
		{
			if (!this.spread.IsKeyboardFocusWithin)
			{
				this.spread.Focus();
			}
			// Runs even when focus is already inside the spread, so CanExecute handlers such as
			// SpreadSheetCommandBinding.OnCanExecute are evaluated again and command sources
			// refresh their enabled state.
			CommandManager.InvalidateRequerySuggested();
		}
	}
}
