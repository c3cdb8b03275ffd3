/// <summary>
/// A rule whose kind has no description in the rules list.
/// </summary>
internal class EmptyRuleSource : RuleOwner
{
}
