/// <summary>
/// A format rule over a PlainRuleModel whose description is always empty.
/// </summary>
internal class PlainEmptyRule : FormatRuleBase
{
    public PlainEmptyRule(PlainRuleModel r)
        : base(r)
    {
    }

    protected override string GetRuleDescription()
    {
        return string.Empty;
    }
}
