/*
 * Replaces the display text of a settings ribbon tab with strings looked up through
 * ResourceHelper.GetResource, once, right after the XAML has built the controls. The text covers
 * five groups (spread, sheet, appearance, other, designer), each group's buttons and, where a
 * button's tooltip is a Fluent ScreenTip, that tip's title and body. Most buttons reuse their
 * header key for the tooltip title. SplitBox, SpreadSkin, SheetSkin, FocusIndicator and TabStrip
 * read a separate TooltipTitle key instead. The final drop-down items get a header only.
 */
using Fluent;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using System.ComponentModel;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	/// <summary>
	/// Interaction logic for SettingsRibbonTabItem.xaml
	/// </summary>
	[DesignTimeVisible(false)]
	internal partial class SettingsRibbonTabItem : RibbonTabItem
	{
		/// <summary>
		/// Builds the tab from markup first and then overwrites the header and ScreenTip text with
		/// the looked-up strings, so text written directly in the XAML for these controls does not
		/// survive construction.
		/// </summary>
		public SettingsRibbonTabItem()
		{
			// InitializeComponent creates the named fields such as grpSpread and btnEdit; calling
			// InitializeString before it would dereference those fields while they are still null.
			this.InitializeComponent();
			// Must stay after InitializeComponent for the reason above; it assigns properties only
			// and adds no handlers.
			this.InitializeString();
		}
		/// <summary>
		/// Works group by group: the group header first, then each button's header, then its
		/// ScreenTip title and text. Every string comes from a GetResource call with a key and
		/// false as the second argument.
		/// </summary>
		private void InitializeString()
		{
			//tab
			this.grpSpread.Header = ResourceHelper.GetResource("Ribbon_Settings_SpreadSettings", false);

			//inner Button
			this.btnSpreadGeneral.Header = ResourceHelper.GetResource("Ribbon_Settings_General", false);
			// The as cast yields null when the markup gave this button no tooltip or a tooltip of
			// another type, such as a plain string. The null check then leaves that tooltip
			// untouched instead of throwing.
			var tempTooltip = this.btnSpreadGeneral.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				// Title uses the same key as the header just above, so the button label and the
				// tooltip heading show the same string.
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_General", false);
				// The body comes from a separate key ending in Tooltip, which holds the
				// description shown under the heading.
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_SpreadGeneralTooltip", false);
			}

			this.btnEdit.Header = ResourceHelper.GetResource("Ribbon_Settings_Edit", false);
			// The single tempTooltip variable is reassigned from each button's own ToolTip before
			// use, so no ScreenTip from an earlier block is ever written to by a later one.
			tempTooltip = this.btnEdit.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Edit", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_EditTooltip", false);
			}

			this.btnScrollBars.Header = ResourceHelper.GetResource("Ribbon_Settings_ScrollBars", false);
			tempTooltip = this.btnScrollBars.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_ScrollBars", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_ScrollBarsTooltip", false);
			}

			this.btnSplitBox.Header = ResourceHelper.GetResource("Ribbon_Settings_SplitBox", false);
			tempTooltip = this.btnSplitBox.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				// Unlike the buttons before it, the title reads its own SplitBoxTooltipTitle key,
				// so the tooltip heading can differ from the button label.
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_SplitBoxTooltipTitle", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_SplitBoxTooltip", false);
			}

			this.btnView.Header = ResourceHelper.GetResource("Ribbon_Settings_View", false);
			tempTooltip = this.btnView.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_View", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_ViewTooltip", false);
			}

			this.btnTitles.Header = ResourceHelper.GetResource("Ribbon_Settings_Title", false);
			tempTooltip = this.btnTitles.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Title", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_TitleTooltip", false);
			}

			//tab
			this.grpSheet.Header = ResourceHelper.GetResource("Ribbon_Settings_SheetSettings", false);

			//inner Button
			this.btnSheetGeneral.Header = ResourceHelper.GetResource("Ribbon_Settings_General", false);
			// Shares the header key Ribbon_Settings_General with btnSpreadGeneral, so both groups
			// show the same General label. Only the tooltip text key (SheetGeneralTooltip versus
			// SpreadGeneralTooltip) tells the two buttons apart.
			tempTooltip = this.btnSheetGeneral.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_General", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_SheetGeneralTooltip", false);
			}

			this.btnColors.Header = ResourceHelper.GetResource("Ribbon_Settings_Colors", false);
			tempTooltip = this.btnColors.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Colors", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_ColorsTooltip", false);
			}

			this.btnHeaders.Header = ResourceHelper.GetResource("Ribbon_Settings_Headers", false);
			tempTooltip = this.btnHeaders.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Headers", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_HeadersTooltip", false);
			}

			this.btnGridlines.Header = ResourceHelper.GetResource("Ribbon_Settings_GridLines", false);
			tempTooltip = this.btnGridlines.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_GridLines", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_GridLinesTooltip", false);
			}

			this.btnCalculation.Header = ResourceHelper.GetResource("Ribbon_Settings_Calculation", false);
			tempTooltip = this.btnCalculation.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Calculation", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_CalculationTooltip", false);
			}

			this.btnFonts.Header = ResourceHelper.GetResource("Ribbon_Settings_Fonts", false);
			tempTooltip = this.btnFonts.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Fonts", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_FontsTooltip", false);
			}

			// tab
			this.grpAppearance.Header = ResourceHelper.GetResource("Ribbon_Settings_AppearanceSettings", false);

			//inner Button
			this.btnSpreadSkin.Header = ResourceHelper.GetResource("Ribbon_Settings_SpreadSkin", false);
			//キーはTooltip用に"Ribbon_Settings_SpreadSkinTooltipTitle"に置き換えている。 
			tempTooltip = this.btnSpreadSkin.ToolTip as ScreenTip;
			// Same dedicated-title pattern as SplitBox: the header and the tooltip heading come
			// from different keys.
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_SpreadSkinTooltipTitle", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_SpreadSkinTooltip", false);
			}

			// All three keys in this block are spelled ShhetSkin. A renamed resource entry must
			// keep matching these exact strings, or the header, title and text will not find it.
			this.btnSheetSkin.Header = ResourceHelper.GetResource("Ribbon_Settings_ShhetSkin", false);
			tempTooltip = this.btnSheetSkin.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				// Uses a dedicated title key, as SpreadSkin does just above.
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_ShhetSkinTooltipTitle", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_ShhetSkinTooltip", false);
			}

			this.btnFocusIndicator.Header = ResourceHelper.GetResource("Ribbon_Settings_FocusIndicator", false);
			//キーはTooltip用に"Ribbon_Settings_FocusIndicatorTooltipTitle"に置き換えている。 
			tempTooltip = this.btnFocusIndicator.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				// The dedicated title key named in the comment above this block is the one read
				// here.
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_FocusIndicatorTooltipTitle", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_FocusIndicatorTooltip", false);
			}

			this.btnStyle.Header = ResourceHelper.GetResource("Ribbon_Settings_Style", false);
			tempTooltip = this.btnStyle.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Style", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_StyleTooltip", false);
			}

			this.btnTabStrip.Header = ResourceHelper.GetResource("Ribbon_Settings_TabStrip", false);
			//キーはTooltip用に"Ribbon_Settings_TabStripTooltipTitle"に置き換えている。 
			tempTooltip = this.btnTabStrip.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				// Third appearance button with a dedicated title key; Style and AlternatingRow
				// around it go back to reusing the header key.
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_TabStripTooltipTitle", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_TabStripTooltip", false);
			}

			this.btnAlternatingRow.Header = ResourceHelper.GetResource("Ribbon_Settings_AlternatingRow", false);
			tempTooltip = this.btnAlternatingRow.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_AlternatingRow", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_AlternatingRowTooltip", false);
			}

			//tab
			this.grpOther.Header = ResourceHelper.GetResource("Ribbon_Settings_OtherSettings", false);

			//inner Button
			this.btnGroupInfo.Header = ResourceHelper.GetResource("Ribbon_Settings_GroupInfo", false);
			// The other-settings group returns to the shared pattern, with the header key doubling
			// as the tooltip title for all three of its buttons.
			tempTooltip = this.btnGroupInfo.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_GroupInfo", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_GroupInfoTooltip", false);
			}

			this.btnCellsColsRows.Header = ResourceHelper.GetResource("Ribbon_Settings_CellsColsRows", false);
			tempTooltip = this.btnCellsColsRows.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_CellsColsRows", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_CellsColsRowsTooltip", false);
			}

			this.btnInputMap.Header = ResourceHelper.GetResource("Ribbon_Settings_InputMap", false);
			tempTooltip = this.btnInputMap.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_InputMap", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_InputMapTooltip", false);
			}

			//tab
			this.grpDesigner.Header = ResourceHelper.GetResource("Ribbon_Settings_DesignerSettings", false);

			//inner Button
			this.btnPreferences.Header = ResourceHelper.GetResource("Ribbon_Settings_Preferences", false);
			// Preferences is the only button in the designer group that gets a ScreenTip update;
			// the items after it are handled differently.
			tempTooltip = this.btnPreferences.ToolTip as ScreenTip;
			if (tempTooltip != null)
			{
				tempTooltip.Title = ResourceHelper.GetResource("Ribbon_Settings_Preferences", false);
				tempTooltip.Text = ResourceHelper.GetResource("Ribbon_Settings_PreferencesTooltip", false);
			}

			//DropDown List
			this.btnShowStartUpScreen.Header = ResourceHelper.GetResource("Ribbon_Settings_ShowStartup", false);
			// These drop-down items, like btnShowStartUpScreen above, receive a header only. No
			// tooltip is read or set for them here, so any tooltip they carry comes from markup
			// alone.
			this.btnAllowDesignerDragFill.Header = ResourceHelper.GetResource("Ribbon_Settings_AllowDesignerDragFill", false);
			// The key is spelled AutoLanch and must match the resource entry exactly.
			this.btnAutoLaunch.Header = ResourceHelper.GetResource("Ribbon_Settings_AutoLanch", false);
			this.btnSaveSplitBar.Header = ResourceHelper.GetResource("Ribbon_Settings_SaveSplitBar", false);
			this.btnSelectMenuAuto.Header = ResourceHelper.GetResource("Ribbon_Settings_SelectContectMenu", false);
			this.btnShowAllTypeCF.Header = ResourceHelper.GetResource("Ribbon_Settings_ShowAllCF", false);
		}
	}
}
