/// <summary>
/// フィルタのフォーマットで使用する文字です。
/// </summary>
internal class FilterChars
{
	/// <summary>
	/// U+3000, the full-width space; SpaceTextFilter and LiteralTextFilter compare the same
	/// character written as (char)0x3000.
	/// </summary>
	public const char IdeographicSpace = '\u3000';
	public const char Space = ' ';
	public const char Escape = '\\';
	public const char Caret = '^';
	public const char Tab = '\t';
	public const char NewLine = '\n';
	public const char CarriageReturn = '\r';

	public FilterChars()
	{
	}
}
