namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    partial class NamedStyleViewControl
    {
        /// <summary>
        /// The previews are drawn at once by LoadStyles, so there is no drawing left running when
        /// the drop-down opens; what is left from the last opening is the hover outline, and it
        /// goes.
        /// </summary>
        internal void StopAsyncCreateThumbnail()
        {
            ClearHover();
        }
    }
}
