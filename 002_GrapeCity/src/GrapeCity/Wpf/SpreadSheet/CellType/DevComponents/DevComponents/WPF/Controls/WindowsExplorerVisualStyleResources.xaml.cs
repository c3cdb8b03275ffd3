using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    public partial class WindowsExplorerVisualStyleResources : ResourceDictionary
    {
        /// <summary>
        /// Resources for the WindowsExplorer visual style, merged by VisualStylesDictionary when
        /// that style is chosen.
        /// </summary>
        public WindowsExplorerVisualStyleResources()
        {
            InitializeComponent();
        }
    }
}
