/// <summary>
/// The ribbon's design-mode switch. IsActive is the template (design) mode; Reset brings the
/// ribbon back to its Home tab.
/// </summary>
internal interface IToggleable
{
    bool IsActive { get; set; }

    void Reset();
}
