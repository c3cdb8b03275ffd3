/*
 * Mutable text storage on a lazily created StringBuilder. EditableText edits a Clone of it to
 * compute a proposed result, and then replaces the live contents through Text.
 */
using System;
using System.Text;

internal class TextBuffer : ICloneable
{
  private StringBuilder builder;

  public char this[int index]
  {
    get
    {
      return this.Builder[index];
    }
    set
    {
      this.Builder[index] = value;
    }
  }

  public string this[int start, int length]
  {
    get
    {
      // Builds the whole string first; an out-of-range start or length throws from Substring.
      return this.Text.Substring(start, length);
    }
    set
    {
      this.Replace(start, length, value);
    }
  }

  public StringBuilder Builder
  {
    get
    {
      if (this.builder == null)
        this.builder = new StringBuilder();
      return this.builder;
    }
  }

  public string Text
  {
    get
    {
      return this.Builder.ToString();
    }
    set
    {
      // Replaces the builder rather than editing it.
      this.builder = new StringBuilder(value);
    }
  }

  public int Length
  {
    get
    {
      return this.Builder.Length;
    }
  }

  public TextBuffer()
  {
  }

  public TextBuffer(string text)
  {
    this.builder = new StringBuilder(text);
  }

  public void Clear()
  {
    this.builder = new StringBuilder();
  }

  public void Insert(int index, string text)
  {
    if (string.IsNullOrEmpty(text))
      return;
    this.Builder.Insert(index, text);
  }

  public void Remove(int index, int length)
  {
    this.Builder.Remove(index, length);
  }

  public void Replace(int start, int length, string text)
  {
    // Removal happens first, so both steps use the same start index.
    this.Remove(start, length);
    this.Insert(start, text);
  }

  public object Clone()
  {
    // The copy has its own builder, so edits to it leave this buffer unchanged.
    TextBuffer copy = new TextBuffer(this.Text);
    return copy;
  }
}
