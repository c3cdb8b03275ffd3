/*
 * Abstract base for date parts whose shared field is used as a CalendarFieldBase (AsYearField), or
 * null otherwise.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	internal abstract class IntegerEntityBase : DateTimeEntity
	{
		public IntegerEntityBase(DateTimeEditor owner)
			: base(owner)
		{
		}

		protected CalendarFieldBase AsYearField
		{
			get
			{
				return Field as CalendarFieldBase;
			}
		}
	}
}
