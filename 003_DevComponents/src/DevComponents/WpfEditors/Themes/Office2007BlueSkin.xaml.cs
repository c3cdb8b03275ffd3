using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors.Themes
{
	/// <summary>
	/// Office2007Blue theme resource dictionary
	/// </summary>
	public partial class Office2007BlueSkin : ResourceDictionary
	{
		/// <summary>
		/// Creates new Office2007Blue theme resource dictionary.
		/// </summary>
		public Office2007BlueSkin()
		{
			// Loads the resources from the XAML that pairs with this class.
			this.InitializeComponent();
		}
	}
}
