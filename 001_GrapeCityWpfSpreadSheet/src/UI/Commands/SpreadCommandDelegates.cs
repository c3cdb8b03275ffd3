using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Wpf.SpreadSheet.UI.Commands
{
	/// <summary>
	/// Decides whether a <see cref="SpreadCommand"/> built from delegates can run for the given
	/// parameter and spreadsheet.
	/// </summary>
	internal delegate bool CanExecuteDelegate(object parameter, BelnoRex spread);

	/// <summary>
	/// Runs a <see cref="SpreadCommand"/> built from delegates.
	/// </summary>
	internal delegate void ExecuteDelegate(object parameter, BelnoRex spread);

	/// <summary>
	/// Creates the engine command a <see cref="SpreadCommand"/> runs through the workbook's
	/// command manager; returns null when there is nothing to do.
	/// </summary>
	internal delegate Command CommandExecuteDelegate(object parameter, BelnoRex spread);
}
