/// <summary>
/// Wraps a BlankRuleModel owner as a format rule whose description is always an empty string.
/// </summary>
internal class EmptyDescriptionRule : FormatRuleBase
{
    public EmptyDescriptionRule(BlankRuleModel r)
        : base(r)
    {
    }

    private BlankRuleModel BlankRule
    {
        get
        {
            // The as cast yields null when Owner is not a BlankRuleModel.
            return Owner as BlankRuleModel;
        }
    }

    protected override string GetRuleDescription()
    {
        return string.Empty;
    }
}
