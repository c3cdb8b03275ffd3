/// <summary>
/// Walks the converted forms of a <see cref="ConvertedCharSet"/>; Current is null before the first
/// MoveNext and after the last.
/// </summary>
internal interface ElementEnumerator
{
    char[] Current { get; }

    void Reset();

    bool MoveNext();
}
