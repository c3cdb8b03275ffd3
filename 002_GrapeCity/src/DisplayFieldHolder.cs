/*
 * Alternate text holder whose content can also come from a field collection that a subclass
 * supplies. An explicit alternate segment takes precedence; otherwise the fields' texts are joined
 * in order. A non-empty field collection makes the holder non-empty even without a segment.
 */
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal abstract class DisplayFieldHolder : AlternateTextHolder
{
    internal abstract FieldCollection DisplayFields { get; }

    public DisplayFieldHolder(FieldsEditor owner)
        : base(owner)
    {
    }

    /// <summary>
    /// True when a segment is set or there are no display fields; for example, zero fields and no
    /// segment give true.
    /// </summary>
    public override bool ShowsAlternateText => HasAlternateText || !(DisplayFields.Count > 0);

    public override bool IsEmpty
    {
        get
        {
            if (DisplayFields != null && DisplayFields.Count > 0)
            {
                return false;
            }
            return base.IsEmpty;
        }
    }

    public override string CombinedText
    {
        get
        {
            if (HasAlternateText)
            {
                return AlternateText.DisplayText;
            }
            // With no segment and no fields, the combined text is empty.
            if (DisplayFields != null && DisplayFields.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                for (int i = 0; i < DisplayFields.Count; i++)
                {
                    stringBuilder.Append((DisplayFields[i] as DisplayField)!.FieldText);
                }
                return stringBuilder.ToString();
            }
            return string.Empty;
        }
    }
}
