/// <summary>
/// An above- or below-average rule; _condition holds its AverageCondition.
/// </summary>
internal class AverageRuleModel : RuleOwner
{
    internal object _condition;

    public AverageRuleModel(AverageCondition condition)
    {
        _condition = condition;
    }
}
