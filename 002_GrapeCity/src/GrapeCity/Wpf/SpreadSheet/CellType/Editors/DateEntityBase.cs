/*
 * Abstract base for date parts whose shared field is used as a SpinFieldBase; AsMonthField returns
 * null when the field is another type.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	internal abstract class DateEntityBase : DateTimeEntity
	{
		public DateEntityBase(DateTimeEditor owner)
			: base(owner)
		{
		}

		protected SpinFieldBase AsMonthField
		{
			get
			{
				return Field as SpinFieldBase;
			}
		}
	}
}
