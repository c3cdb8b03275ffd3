/*
 * Carries a raw input string through a routed event along with an AcceptInput flag, which starts
 * true so the input passes unless a handler clears it.
 */
using System.Windows;

namespace DevComponents.WpfEditors.Primitives
{
	//
	// The InputValidationRoutedEventArgs.
	//
	public class InputValidationRoutedEventArgs
					 : RoutedEventArgs
	{
		public readonly string Input = "";
		public bool AcceptInput = true;

		// Constructor
		public InputValidationRoutedEventArgs(string input)
		{
			Input = input;
		}

		public InputValidationRoutedEventArgs(RoutedEvent e, string input)
			: base(e)
		{
			Input = input;
		}

		public InputValidationRoutedEventArgs(RoutedEvent e, object source, string input)
			: base(e, source)
		{
			Input = input;
		}
	}

}
