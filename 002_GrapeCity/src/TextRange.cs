/// <summary>
/// A replacement request: remove Length characters at Start and insert Text there.
/// </summary>
internal class TextRange
{
  private int start;
  private int length;
  private string text;

  public int Start
  {
    get
    {
      return this.start;
    }
    set
    {
      this.start = value;
    }
  }

  public int Length
  {
    get
    {
      return this.length;
    }
    set
    {
      this.length = value;
    }
  }

  public string Text
  {
    get
    {
      return this.text;
    }
    set
    {
      // Null becomes the empty string, so Text is never null.
      if (string.IsNullOrEmpty(value))
        value = string.Empty;
      this.text = value;
    }
  }

  public bool IsEmpty
  {
    get
    {
      if (this.Length == 0)
        return string.IsNullOrEmpty(this.Text);
      return false;
    }
  }

  public TextRange()
    : this(0, 0, string.Empty)
  {
  }

  public TextRange(int index, int removeLength, string text)
  {
    this.Start = index;
    this.Length = removeLength;
    this.Text = text;
  }
}
