/*
 * Wraps conditional-formatting rule objects so they can be listed with a description, a formula
 * and the colors of a color scale. RuleCategoryEntry pairs a rule category with display text.
 * FormatRuleBase keeps the RuleOwner it was built with and fixes its description at construction.
 * ColorScaleRule specializes it for ColorScaleSettings.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Resources;
using GrapeCity.Wpf.SpreadSheet.Design;
using GrapeCity.Wpf.SpreadSheet.Design.Properties;

//条件付き書式ルールセット名と条件付き書式ルールカテゴリを保持します。
class RuleCategoryEntry
{
    FormattingRuleCategory category;
    string text;

    //ルールカテゴリと説明のテキストを指定して、<see cref="RuleCategoryEntry"/>クラスの新しいインスタンスを初期化します。
    public RuleCategoryEntry(FormattingRuleCategory ruleCategory, string text)
    {
        Category = ruleCategory;
        Text = text;
    }

    // ルールカテゴリを取得または設定します。
    public FormattingRuleCategory Category
    {
        get { return category; }
        set { category = value; }
    }
    //説明のテキストを取得または設定します。
    public string Text
    {
        get { return text; }
        set { text = value; }
    }
}

//条件付き書式ルールセットのルールを保持します。
class FormatRuleBase
{
    RuleOwner owner;
    string ruleDescription;
    string formula;
    public FormatRuleBase(RuleOwner rule)
    {
        owner = rule;
        // The description is taken once here through a virtual call, so a subclass override runs
        // before that subclass's own constructor body and must not depend on its fields.
        ruleDescription = GetRuleDescription();
    }

    public string RuleDescription
    {
        get { return ruleDescription; }
    }
    public string Formula
    {
        get { return formula; }
        set
        {
            if (Formula != value)
            {
                // A leading "=" is added when missing: "A1:B2" is stored as "=A1:B2", while "=A1"
                // is kept as is.
                formula = value.StartsWith("=", StringComparison.CurrentCulture) ? value : "=" + value;
            }
        }
    }
    public RuleOwner Owner
    {
        get { return owner; }
    }
    public CellRange[] Ranges
    {
        // The formula is parsed again on every read; nothing is cached.
        get { return SelectionUtilities.ParseSelectionList(formula); }
    }
    protected virtual string GetRuleDescription()
    {
        return string.Empty;
    }
    public override bool Equals(object obj)
    {
        FormatRuleBase r = obj as FormatRuleBase;
        if (obj == null || r == null)
        {
            return false;
        }
        // Two rules are equal when they wrap the same owner instance, compared by reference.
        return (object)Owner == (object)r.Owner;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

class ColorScaleRule : FormatRuleBase
{
    public ColorScaleRule(ColorScaleSettings colorScaleRule) : base(colorScaleRule) { }

    private ColorScaleSettings Settings
    {
        // The constructor only accepts ColorScaleSettings, so this cast returns the owner passed
        // in.
        get { return (object)Owner as ColorScaleSettings; }
    }

    public Color MinValueColor
    {
        get { return Settings.MinimumColor; }
    }
    public Color MaxValueColor
    {
        get { return Settings.MaximumColor; }
    }

    protected override string GetRuleDescription()
    {
        return Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_ColorScaleRule;
    }
}
