using System.Globalization;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Settings shared by the editors.
    /// </summary>
    public static class EditorsSettings
    {
        /// <summary>
        /// Culture the editors format dates and numbers in: the thread's current culture.
        /// </summary>
        public static CultureInfo GetActiveCulture()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
