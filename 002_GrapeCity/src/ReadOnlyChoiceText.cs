/*
 * A choice segment whose text never changes while ReadOnly is set. Typing only moves the caret
 * over characters that match the existing text, removing and clearing only move the caret, and the
 * selected index follows the item equal to the text. With ReadOnly off, each override defers to
 * ChoiceSegment.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;

internal class ReadOnlyChoiceText : ChoiceSegment
{
    private bool _readOnly;

    public ReadOnlyChoiceText(string[] items)
      : base(items)
    {
    }

    public bool ReadOnly
    {
        get
        {
            return this._readOnly;
        }
        set
        {
            this._readOnly = value;
        }
    }

    protected override void ValidateItems(string[] items)
    {
        // The items array must be non-null and each item non-null; empty strings pass.
        if (items == null)
            throw new ArgumentNullException(nameof(items));
    }

    protected override void ValidateItem(string item)
    {
        if (item == null)
            throw new ArgumentException(SR.GetString("ArgumentException.CanNotAddNullOrEmptyItem"));
    }

    public override void Clear()
    {
        if (this.ReadOnly)
        {
            this.SetSelection(0, 0);
        }
        else
            base.Clear();
    }

    public override OperationResult Replace2(ref string text)
    {
        if (this.ReadOnly)
        {
            // Collapses to the selection start, then matches the input from there.
            int offset = this.SelectionStart <= this.SelectionEnd ? this.SelectionStart : this.SelectionEnd;
            this.SetSelection(offset, offset);
            return this.Insert(ref text);
        }
        return base.Replace2(ref text);
    }

    public override OperationResult Insert(ref string text)
    {
        if (this.ReadOnly)
        {
            if (text != null && text.Length > 0)
            {
                // Compares at most the characters left after the caret, ignoring case when
                // AutoConvert is set. With Text "Ab", caret 1 and input "Bcd", it compares "b"
                // with "B", moves the caret to 2 and leaves "cd" in text.
                int length = this.Text.Length - this.SelectionEnd < text.Length ? this.Text.Length - this.SelectionEnd : text.Length;
                if (string.Compare(this.Text, this.SelectionEnd, text, 0, length, this.AutoConvert, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    return OperationResult.Fail;
                int offset = this.SelectionEnd + length;
                this.SetSelection(offset, offset);
                text = text.Substring(length);
            }
            return OperationResult.Success;
        }
        return base.Insert(ref text);
    }

    public override OperationResult Remove()
    {
        if (this.ReadOnly)
        {
            int offset = this.SelectionStart <= this.SelectionEnd ? this.SelectionStart : this.SelectionEnd;
            this.SetSelection(offset, offset);
            return OperationResult.Success;
        }
        return base.Remove();
    }

    protected override void ResetSelection()
    {
        base.ResetSelection();
        if (!this.ReadOnly)
            return;
        // Picks the first item equal to Text by ordinal string equality, or -1 when none matches.
        int num = -1;
        for (int index = 0; index < this.Items.Length; ++index)
        {
            if (this.Items[index] == this.Text)
            {
                num = index;
                break;
            }
        }
        this.SetSelectedIndex(num);
    }
}
