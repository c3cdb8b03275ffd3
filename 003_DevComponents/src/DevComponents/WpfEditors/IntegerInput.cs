/*
 * Numeric-entry control that holds its value as a nullable byte, read and written through an
 * internal property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.ComponentModel;
using DevComponents.WpfEditors.Primitives;

namespace DevComponents.WpfEditors
{
	/// <summary>
	/// Represents control that allows numeric whole values entry.
	/// </summary>
	[DefaultEvent("ValueChanged"), DesignTimeVisible(false)]
	public class IntegerInput : InputNumericControl
	{
		#region Private variables
		/// <summary>
		/// Starts as null, so the control holds no value until one is assigned.
		/// </summary>
		private byte? _Value = null;
		#endregion

		#region Internal Implementation
		internal byte? Value
		{
			get { return _Value; }
			// Stores the assigned value as given; nothing else runs on assignment.
			set
			{
				_Value = value;
			}
		}
		#endregion
	}
}
