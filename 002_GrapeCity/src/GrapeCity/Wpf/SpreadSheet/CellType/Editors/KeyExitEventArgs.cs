/*
 * Routed event data that carries the ExitKey that ended editing. The second constructor ties the
 * arguments to a given routed event.
 */
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    public class KeyExitEventArgs : RoutedEventArgs
    {
        private readonly ExitKey _key;

        public ExitKey Key
        {
            get { return _key; }
        }

        public KeyExitEventArgs(ExitKey key)
        {
            _key = key;
        }

        public KeyExitEventArgs(RoutedEvent routedEvent, ExitKey key)
            : base(routedEvent)
        {
            _key = key;
        }
    }
}
