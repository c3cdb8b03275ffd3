/*
 * Exposes the designer's localized strings as static properties. Each property looks up the
 * resource whose key is the property's own name. Lookups go through one lazily created
 * ResourceManager, in the culture currently held by Culture. Nothing is cached here, so every read
 * performs a fresh lookup.
 */
using System.Globalization;
using System.Resources;

namespace GrapeCity.Wpf.SpreadSheet.Design.Properties
{
    /// <summary>
    /// The designer's own strings, read from Resources.resx beside this file.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on first use and then kept. The check is not locked, so
                // two first reads on different threads may each create one and the last assignment
                // stays; either manager gives the same results.
                if (resourceManager == null)
                {
                    // typeof(Resources) makes the manager search this type's assembly for
                    // resources whose base name is the type's full name. Moving the class to
                    // another namespace or assembly changes that name. Lookups then throw
                    // MissingManifestResourceException once no neutral resources are found.
                    resourceManager = new ResourceManager(typeof(Resources));
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// When null (the default), each lookup uses the calling thread's CurrentUICulture at the
        /// moment of the call. Otherwise the given culture is used, falling back through its parent
        /// cultures to the neutral resources. Changing it affects only later reads; strings already
        /// read keep their old text.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof ties each key to its property's name. Renaming a property therefore changes the
        /// key it asks for, and the resource entry must be renamed too. A key that exists in no
        /// fallback culture gives null rather than an exception.
        /// </summary>
        internal static string BrushControl_AddNewGradientStop => ResourceManager.GetString(nameof(BrushControl_AddNewGradientStop), Culture);
        internal static string BrushControl_HorizontalGradientBrush => ResourceManager.GetString(nameof(BrushControl_HorizontalGradientBrush), Culture);
        internal static string BrushControl_NullBrush => ResourceManager.GetString(nameof(BrushControl_NullBrush), Culture);
        internal static string BrushControl_RadialGradientBrush => ResourceManager.GetString(nameof(BrushControl_RadialGradientBrush), Culture);
        internal static string BrushControl_SolidColorBrush => ResourceManager.GetString(nameof(BrushControl_SolidColorBrush), Culture);
        internal static string BrushControl_UnsupportedBrush => ResourceManager.GetString(nameof(BrushControl_UnsupportedBrush), Culture);
        internal static string BrushControl_VerticalGradientBrush => ResourceManager.GetString(nameof(BrushControl_VerticalGradientBrush), Culture);
        internal static string ColorControl_Alpha => ResourceManager.GetString(nameof(ColorControl_Alpha), Culture);
        internal static string ColorControl_Blue => ResourceManager.GetString(nameof(ColorControl_Blue), Culture);
        internal static string ColorControl_Green => ResourceManager.GetString(nameof(ColorControl_Green), Culture);
        internal static string ColorControl_Red => ResourceManager.GetString(nameof(ColorControl_Red), Culture);
        /// <summary>
        /// Each tooltip is a separate key from the header text it belongs to, so a header and its
        /// tooltip can be translated or changed independently.
        /// </summary>
        internal static string DesignSurface_Separator_CollapsePane_Tooltip => ResourceManager.GetString(nameof(DesignSurface_Separator_CollapsePane_Tooltip), Culture);
        internal static string DesignSurface_Separator_DesignerTabHeader => ResourceManager.GetString(nameof(DesignSurface_Separator_DesignerTabHeader), Culture);
        internal static string DesignSurface_Separator_DesignerTabHeader_Tooltip => ResourceManager.GetString(nameof(DesignSurface_Separator_DesignerTabHeader_Tooltip), Culture);
        internal static string DesignSurface_Separator_ExpandPane_Tooltip => ResourceManager.GetString(nameof(DesignSurface_Separator_ExpandPane_Tooltip), Culture);
        internal static string DesignSurface_Separator_SpreadTabHeader => ResourceManager.GetString(nameof(DesignSurface_Separator_SpreadTabHeader), Culture);
        internal static string DesignSurface_Separator_SpreadTabHeader_Tooltip => ResourceManager.GetString(nameof(DesignSurface_Separator_SpreadTabHeader_Tooltip), Culture);
        internal static string DesignSurface_Separator_SwapPanes_Tooltip => ResourceManager.GetString(nameof(DesignSurface_Separator_SwapPanes_Tooltip), Culture);
        internal static string FormulaBar_NameBox => ResourceManager.GetString(nameof(FormulaBar_NameBox), Culture);
        /// <summary>
        /// Headers and contents are separate entries, so one option may need two strings. Adding an
        /// option means adding both resource entries and both properties.
        /// </summary>
        internal static string Print_PrintArea_ActiveSheet => ResourceManager.GetString(nameof(Print_PrintArea_ActiveSheet), Culture);
        internal static string Print_PrintArea_ActiveSheet_Header => ResourceManager.GetString(nameof(Print_PrintArea_ActiveSheet_Header), Culture);
        internal static string Print_PrintArea_CurrentSelection_Content => ResourceManager.GetString(nameof(Print_PrintArea_CurrentSelection_Content), Culture);
        internal static string Print_PrintArea_CurrentSelection_Header => ResourceManager.GetString(nameof(Print_PrintArea_CurrentSelection_Header), Culture);
        internal static string Print_PrintArea_Entire_Workbook => ResourceManager.GetString(nameof(Print_PrintArea_Entire_Workbook), Culture);
        internal static string Print_PrintArea_Entire_Workbook_Header => ResourceManager.GetString(nameof(Print_PrintArea_Entire_Workbook_Header), Culture);
        internal static string Print_PrintMargins_LastCustomSetting => ResourceManager.GetString(nameof(Print_PrintMargins_LastCustomSetting), Culture);
        internal static string Print_PrintOrientation_Landscape_Content => ResourceManager.GetString(nameof(Print_PrintOrientation_Landscape_Content), Culture);
        internal static string Print_PrintOrientation_Portrait_Content => ResourceManager.GetString(nameof(Print_PrintOrientation_Portrait_Content), Culture);
        internal static string PropertyGrid_Reset => ResourceManager.GetString(nameof(PropertyGrid_Reset), Culture);
        internal static string Ribbon_Home_Font_ColorSelector_Automatic => ResourceManager.GetString(nameof(Ribbon_Home_Font_ColorSelector_Automatic), Culture);
        internal static string Ribbon_Home_Font_ColorSelector_MoreColors => ResourceManager.GetString(nameof(Ribbon_Home_Font_ColorSelector_MoreColors), Culture);
        internal static string Ribbon_Home_Font_ColorSelector_NoFill => ResourceManager.GetString(nameof(Ribbon_Home_Font_ColorSelector_NoFill), Culture);
        internal static string Ribbon_Home_Font_ColorSelector_StandardColors => ResourceManager.GetString(nameof(Ribbon_Home_Font_ColorSelector_StandardColors), Culture);
        internal static string Ribbon_Home_Font_ColorSelector_ThemeColors => ResourceManager.GetString(nameof(Ribbon_Home_Font_ColorSelector_ThemeColors), Culture);
        internal static string Ribbon_Home_Styles_AlternatingRow => ResourceManager.GetString(nameof(Ribbon_Home_Styles_AlternatingRow), Culture);
        internal static string Ribbon_Home_Styles_AlternatingRow_Dark => ResourceManager.GetString(nameof(Ribbon_Home_Styles_AlternatingRow_Dark), Culture);
        internal static string Ribbon_Home_Styles_AlternatingRow_Light => ResourceManager.GetString(nameof(Ribbon_Home_Styles_AlternatingRow_Light), Culture);
        internal static string Ribbon_Home_Styles_AlternatingRow_Medium => ResourceManager.GetString(nameof(Ribbon_Home_Styles_AlternatingRow_Medium), Culture);
        /// <summary>
        /// These keys differ only in their last segment, and each is a separate resource entry. A
        /// new rule variant needs both a new entry in the resources and a matching property here,
        /// or its description stays unavailable.
        /// </summary>
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above1StdDev => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above1StdDev), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above2StdDev => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above2StdDev), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above3StdDev => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Above3StdDev), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below1StdDev => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below1StdDev), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below2StdDev => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below2StdDev), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below3StdDev => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_Below3StdDev), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_EqualOrAbove => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_EqualOrAbove), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_EqualOrBelow => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_AverageRule_EqualOrBelow), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_ColorScaleRule => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_ColorScaleRule), Culture);
        /// <summary>
        /// Every date period has its own entry, so a period without a property here has no text
        /// this class can return.
        /// </summary>
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Last7Days => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Last7Days), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_LastMonth => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_LastMonth), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_LastWeek => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_LastWeek), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_NextMonth => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_NextMonth), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_NextWeek => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_NextWeek), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_ThisMonth => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_ThisMonth), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_ThisWeek => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_ThisWeek), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Today => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Today), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Tomorrow => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Tomorrow), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Yesterday => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_DateOccurringRule_Yesterday), Culture);
        internal static string Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_UniqueRule => ResourceManager.GetString(nameof(Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_UniqueRule), Culture);
    }
}
