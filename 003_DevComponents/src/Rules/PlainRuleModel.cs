/// <summary>
/// A rule on the text of cells.
/// </summary>
internal class PlainRuleModel : RuleOwner
{
}
