using System.ComponentModel;
namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a button that opens a popup window.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorPopupButton:EditorButton
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="EditorPopupButton"/> class.
      /// </summary>
        public EditorPopupButton()
            : base()
        {
        }
    }
}
