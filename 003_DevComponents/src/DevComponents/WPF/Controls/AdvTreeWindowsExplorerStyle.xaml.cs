/*
 * Resource dictionary for the Windows Explorer tree style. It can merge a shared
 * VisualStylesDictionary set to WindowsExplorer, while its own XAML resources take precedence over
 * any merged ones.
 */
namespace DevComponents.WPF.Controls
{
    public partial class AdvTreeWindowsExplorerStyle : AdvTreeVisualStyleDictionary
    {
        private VisualStylesDictionary _commonDictionary;

        public AdvTreeWindowsExplorerStyle(bool mergeCommon)
        {
            if (mergeCommon)
            {
                this._commonDictionary = new VisualStylesDictionary(){VisualStyle = VisualStyle.WindowsExplorer};
                this.MergedDictionaries.Add(this._commonDictionary);
            }
            InitializeComponent();
        }
    }
}
