using System.Windows;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors.Themes
{
	/// <summary>
	/// Office2007Black theme style dictionary loader.
	/// </summary>
	public partial class Office2007BlackSkin : ResourceDictionary
	{
		/// <summary>
		/// Creates new Office2007Black theme resource dictionary.
		/// </summary>
		public Office2007BlackSkin()
		{
			// Loads the resources from the XAML that pairs with this class.
			this.InitializeComponent();
		}
	}
}
