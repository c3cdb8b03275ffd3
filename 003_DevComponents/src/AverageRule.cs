/*
 * Builds the manage-rules description for an average-based conditional format rule. It reads the
 * owner model's condition and returns the matching localized resource string. The alias keeps the
 * long resource references shorter.
 */
using RuleResources = GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources;

internal class AverageRule : FormatRuleBase
{
    public AverageRule(AverageRuleModel r)
        : base(r)
    {
    }

    protected override string GetRuleDescription()
    {
        // If the owner is not an AverageRuleModel, rule is null and reading _condition throws.
        AverageRuleModel rule = Owner as AverageRuleModel;

        // The value is held as object so the type pattern below can check it and unwrap it in one
        // step.
        object op = rule._condition;
        switch (op)
        {
            // Only an AverageCondition value reaches the inner switch; null or any other type
            // falls to the outer default and yields an empty string.
            case AverageCondition condition:
                switch (condition)
                {
                    case AverageCondition.Above:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above;
                    case AverageCondition.Below:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below;
                    // The underscore-named members each return a fixed resource, as the resource
                    // names show; for example, _byq returns the Above2StdDev text and _byt the
                    // Below3StdDev text.
                    case AverageCondition._bym:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_EqualOrAbove;
                    case AverageCondition._byn:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_EqualOrBelow;
                    case AverageCondition._byo:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above1StdDev;
                    case AverageCondition._byp:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below1StdDev;
                    case AverageCondition._byq:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above2StdDev;
                    case AverageCondition._byr:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below2StdDev;
                    case AverageCondition._bys:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above3StdDev;
                    case AverageCondition._byt:
                        return RuleResources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below3StdDev;
                    // An enum value with no case, such as an integer cast to AverageCondition,
                    // gives an empty description instead of throwing.
                    default:
                        return string.Empty;
                }
            default:
                return string.Empty;
        }
    }
}
