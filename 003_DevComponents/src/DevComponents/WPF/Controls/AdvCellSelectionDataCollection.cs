/*
 * Holds cell selection records in an observable collection; the extra Contains overload returns
 * true at the first item whose IsEqual matches the given cell.
 */
using System.Collections.ObjectModel;

namespace DevComponents.WPF.Controls
{
   public class AdvCellSelectionDataCollection : ObservableCollection<AdvCellSelectionData>
   {
      public bool Contains(AdvCellControl cell)
      {
         foreach(AdvCellSelectionData item in this)
         {
            if(item.IsEqual(cell))
               return true;
         }
         return false;
      }
   }
}
