namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Handler of the ConvertFreeTextEntry event.
    /// </summary>
    public delegate void FreeTextEntryConversionEventHandler(object sender, FreeTextEntryConversionEventArgs e);
}
