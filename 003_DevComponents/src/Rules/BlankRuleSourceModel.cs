/// <summary>
/// A rule that formats cells that are not blank.
/// </summary>
internal class BlankRuleSourceModel : RuleOwner
{
}
