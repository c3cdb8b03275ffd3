/// <summary>
/// An above- or below-average rule; _cko holds its AverageCondition.
/// </summary>
internal class AverageRuleModel : RuleOwner
{
    internal object _cko;

    public AverageRuleModel(AverageCondition condition)
    {
        _cko = condition;
    }
}
