/*
 * Defines three input containers that each hand their editor to the FieldsInputContainer base and,
 * in the constructor, register that editor kind's commands against the container's own type; the
 * number variant also aligns its fields after its template is applied.
 */
using System.Windows;


namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    internal class MaskInputContainer : FieldsInputContainer
    {
        public MaskInputContainer(MaskEditor maskEditor)
            : base(maskEditor)
        {
            MaskEditor.RegisterCommands(typeof(MaskInputContainer));
        }
    }

    internal class NumberInputContainer : FieldsInputContainer
    {
        public NumberInputContainer(NumberFieldsEditor numberEditor)
            : base(numberEditor)
        {
            NumberFieldsEditor.RegisterCommands(typeof(NumberInputContainer), true);
        }

        public override void OnApplyTemplate()
        {
            // Alignment is set after the base template is applied, so number fields sit at the top
            // right.
            base.OnApplyTemplate();
            FieldsHorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            FieldsVerticalAlignment = System.Windows.VerticalAlignment.Top;
        }
    }

    internal class DateInputContainer : FieldsInputContainer
    {
        public DateInputContainer(DateFieldsEditor dateEditor)
            : base(dateEditor)
        {
            DateFieldsEditor.RegisterCommandHandlers(typeof(DateInputContainer));
        }
    }
}
