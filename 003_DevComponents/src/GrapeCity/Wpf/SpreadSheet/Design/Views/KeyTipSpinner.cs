/*
 * A spinner that takes keyboard focus when its key tip is activated.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

using GrapeCity.Wpf.SpreadSheet.Controls;

using Fluent;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal class KeyTipSpinner : Spinner, IKeyTipedControl
    {
        public void OnKeyTipPressed()
        {
            // Queued at ContextIdle priority, so focus runs after pending higher-priority
            // dispatcher work.
            Dispatcher.BeginInvoke((Action) (() =>
            {
                Focus();
            }), DispatcherPriority.ContextIdle);
        }
    }
}
