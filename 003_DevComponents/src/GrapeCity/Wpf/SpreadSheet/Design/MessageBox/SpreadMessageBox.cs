// The designer's message box namespace, which RibbonView imports; its messages use
// System.Windows.MessageBox, so nothing is declared here.
namespace GrapeCity.Wpf.SpreadSheet.Design.MessageBox
{
}
