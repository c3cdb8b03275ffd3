using System.Windows.Input;

/// <summary>
/// One entry of the conditional-format galleries (data bars, colour scales, icon sets): its name,
/// which the click handlers switch on, its picture, the gallery group it sits in, and the command,
/// parameter and tooltip copied onto its gallery item.
/// </summary>
internal class RuleItemData
{
    public RuleItemData(string name, string image, string text)
    {
        Name = name;
        Image = image;
        Text = text;
    }

    public string Name { get; }

    /// <summary>
    /// Pack URI of the picture.
    /// </summary>
    public string Image { get; }

    public string Text { get; set; }

    public string Group { get; set; }

    public ICommand Command { get; set; }

    public object CommandParameter { get; set; }

    public string TooltipTitle { get; set; }

    public string TooltipBodyText { get; set; }

    public override string ToString()
    {
        return string.IsNullOrEmpty(Text) ? TooltipTitle ?? Name : Text;
    }
}
