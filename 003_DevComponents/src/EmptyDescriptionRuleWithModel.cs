/// <summary>
/// Wraps a BlankRuleSourceModel owner as a format rule whose description is always empty, exposing
/// the owner through Model.
/// </summary>
internal class EmptyDescriptionRuleWithModel : FormatRuleBase
{
    public EmptyDescriptionRuleWithModel(BlankRuleSourceModel r)
        : base(r)
    {
    }

    public BlankRuleSourceModel Model
    {
        get
        {
            // Null when Owner is not a BlankRuleSourceModel.
            return Owner as BlankRuleSourceModel;
        }
    }

    protected override string GetRuleDescription()
    {
        return string.Empty;
    }
}
