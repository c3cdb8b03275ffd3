using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What a cell asks of an editor's input container before it reads the editor's value.
    /// </summary>
    internal static class InputContainerExtensions
    {
        /// <summary>
        /// Ends the IME composition being typed, so its text goes into the editor now.
        /// </summary>
        internal static void CompleteTextInput(this InputContainer container)
        {
            TextComposition composition = container.LastStartComposition;
            if (composition != null && container.Editor != null && container.Editor.IsInIMEProcessing)
            {
                TextCompositionManager.CompleteComposition(composition);
            }
        }
    }
}
