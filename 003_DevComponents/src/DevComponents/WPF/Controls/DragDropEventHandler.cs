namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Handler of the DragDrop.Dropping and DragDrop.Dropped routed events.
    /// </summary>
    public delegate void DragDropEventHandler(object sender, DragDropRoutedEventArgs e);
}
