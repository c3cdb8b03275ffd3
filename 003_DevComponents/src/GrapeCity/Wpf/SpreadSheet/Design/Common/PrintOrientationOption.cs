/*
 * Describes the two page-orientation choices, portrait and landscape, and lets each carry a
 * command and parameter through ICommandSource. CreateOrientationOptions builds the list once and
 * caches it in a static field. Every caller therefore gets the same two instances, and a Command
 * or CommandParameter set through one caller is seen by all of them.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Common
{
    internal class PrintOrientationOption : ICommandSource
    {
        /// <summary>
        /// Filled on the first CreateOrientationOptions call and never cleared, so its texts stay
        /// as they were first looked up.
        /// </summary>
        private static List<PrintOrientationOption> _observation;

        private string icon;

        private string content;

        private ICommand currentPrintLayoutOrientationCommand;

        private object parm;

        /// <summary>
        /// Returns portrait, then landscape. Later calls skip the resource lookups and return the
        /// cached list itself.
        /// </summary>
        public static List<PrintOrientationOption> CreateOrientationOptions()
        {
            if (_observation == null)
            {
                _observation = new List<PrintOrientationOption>();

                _observation.Add(new PrintOrientationOption
                {
                    Content = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintOrientation_Portrait_Content)),
                    Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageOrientationPortrait32.png"
                });
                _observation.Add(new PrintOrientationOption
                {
                    Content = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintOrientation_Landscape_Content)),
                    Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageOrientationLandscape32.png"
                });
            }
            return _observation;
        }

        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        /// <summary>
        /// The text the print page's option template shows, as the other print options name it.
        /// </summary>
        public string Header
        {
            get { return content; }
        }

        /// <summary>
        /// Command and CommandParameter start null because the factory does not set them; they are
        /// assigned on the shared cached items.
        /// </summary>
        public ICommand Command
        {
            get { return currentPrintLayoutOrientationCommand; }
            set { currentPrintLayoutOrientationCommand = value; }
        }
        public object CommandParameter
        {
            get { return parm; }
            set { parm = value; }
        }

    }
}
