/// <summary>
/// The proposed text and selection that ApplyEdit computes for an EditAction and CommitEdit
/// applies. It does no clamping itself; ApplyEdit keeps the selection inside the text.
/// </summary>
internal class TextSnapshot
{
  private string text;
  private int selectionStart;
  private int selectionLength;

  public string Text
  {
    get
    {
      return this.text;
    }
    set
    {
      this.text = value;
    }
  }

  public int SelectionStart
  {
    get
    {
      return this.selectionStart;
    }
    set
    {
      this.selectionStart = value;
    }
  }

  public int SelectionLength
  {
    get
    {
      return this.selectionLength;
    }
    set
    {
      this.selectionLength = value;
    }
  }

  public TextSnapshot()
    : this(string.Empty, 0, 0)
  {
  }

  public TextSnapshot(string text, int selectionStart, int selectionLength)
  {
    this.Text = text;
    this.SelectionStart = selectionStart;
    this.SelectionLength = selectionLength;
  }
}
