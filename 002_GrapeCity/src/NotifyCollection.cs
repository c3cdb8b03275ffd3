using System.Collections.ObjectModel;

/// <summary>
/// A list that reports its changes; the alternate-text managers keep their candidates in it, in
/// priority order.
/// </summary>
internal class NotifyCollection<T> : ObservableCollection<T>
{
}
