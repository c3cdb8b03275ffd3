using System;
using System.ComponentModel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
	/// <summary>
	/// Describes one invalid cell shown by the data-validation layer: either a cell whose value
	/// breaks its <see cref="DataValidation"/> rule, or a cell whose last edit failed.
	/// </summary>
	/// <remarks>
	/// Instances are kept in step with the invalid-cell array of a worksheet's UI data; the flags
	/// change while the user moves around, so changes are announced for template bindings.
	/// </remarks>
	public sealed class DataValidationContext : INotifyPropertyChanged
	{
		private bool _isEditError;
		private bool _isFocused;
		private string _editingErrorException;

		/// <summary>
		/// Creates the context for a cell whose edit failed with <paramref name="errorMessage"/>.
		/// </summary>
		internal DataValidationContext(Worksheet worksheet, int row, int column, string errorMessage)
			: this(worksheet, row, column, null, true, true, false)
		{
			_editingErrorException = errorMessage;
		}

		/// <summary>
		/// Creates the context for a cell checked against <paramref name="validation"/>.
		/// </summary>
		internal DataValidationContext(Worksheet worksheet, int row, int column, DataValidation validation, bool isEditError, bool isInvalid, bool isFocused)
		{
			Worksheet = worksheet;
			Row = row;
			Column = column;
			DataValidation = validation;
			_isEditError = isEditError;
			_isFocused = isFocused;
		}

		/// <summary>Gets the worksheet the cell belongs to.</summary>
		public Worksheet Worksheet { get; }

		/// <summary>Gets the model row index of the cell.</summary>
		public int Row { get; }

		/// <summary>Gets the model column index of the cell.</summary>
		public int Column { get; }

		/// <summary>Gets the rule the cell was checked against, or null for an edit error.</summary>
		public DataValidation DataValidation { get; }

		/// <summary>Gets whether the cell is shown because its last edit failed.</summary>
		public bool IsEditError
		{
			get => _isEditError;
			internal set => Set(ref _isEditError, value, nameof(IsEditError));
		}

		/// <summary>Gets whether the cell is the one the user is on.</summary>
		public bool IsFocused
		{
			get => _isFocused;
			internal set => Set(ref _isFocused, value, nameof(IsFocused));
		}

		/// <summary>Gets the message of the failed edit, or null when the edit did not fail.</summary>
		public string EditingErrorException
		{
			get => _editingErrorException;
			internal set => Set(ref _editingErrorException, value, nameof(EditingErrorException));
		}

		/// <inheritdoc />
		public event PropertyChangedEventHandler PropertyChanged;

		private void Set<T>(ref T field, T value, string name)
		{
			if (Equals(field, value))
				return;
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
