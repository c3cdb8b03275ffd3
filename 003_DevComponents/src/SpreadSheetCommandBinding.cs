/*
 * Base binding for spread commands: it is enabled only while the selection count is above zero,
 * and Executed runs the overridable OnExecuted inside a try/catch that discards any exception.
 */
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;

internal class SpreadSheetCommandBinding : CommandBinding
{
	private BelnoRex spread;

	public virtual BelnoRex Spread
	{
		get => this.spread;
		set => this.spread = value;
	}

	public SpreadSheetCommandBinding()
	{
		this.CanExecute += this.OnCanExecute;
		this.Executed += this.OnExecutedSafely;
	}

	protected virtual void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = SelectionUtilities.GetSelectionCount() > 0;
	}

	protected virtual void OnExecuted(object sender, ExecutedRoutedEventArgs e)
	{
	}

	private void OnExecutedSafely(object sender, ExecutedRoutedEventArgs e)
	{
		try
		{
			this.OnExecuted(sender, e);
		}
		catch
		{
		}
	}
}
