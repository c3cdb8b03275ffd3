/// <summary>
/// A rule that formats blank cells.
/// </summary>
internal class BlankRuleModel : RuleOwner
{
}
