/// <summary>
/// The conditional-format rule an entry of the rules list stands for. The kinds of rule derive
/// from it and carry what their entry shows.
/// </summary>
internal abstract class RuleOwner
{
}
