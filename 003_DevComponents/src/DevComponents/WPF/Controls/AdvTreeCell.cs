using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents tree node cell.
    /// </summary>
    [TemplateVisualState(GroupName = "EditStates", Name = "Editing")]
    [TemplateVisualState(GroupName = "EditStates", Name = "NotEditing")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "HighlightedStates", Name = "Highlighted")]
    [TemplateVisualState(GroupName = "HighlightedStates", Name = "NotHighlighted")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "SelectedInactive")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    [DesignTimeVisible(false)]
    public class AdvTreeCell : AdvCellControl
    {
        #region PaddingKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="Padding"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Thickness"/>.</value>
        public static readonly ComponentResourceKey PaddingKey;
        #endregion

        #region ForegroundKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="Foreground"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey ForegroundKey;
        #endregion

        #region SelectionBoxBorderStyleKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the selection box border <see cref="Style"/>.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Style"/>.</value>
        public static readonly ComponentResourceKey SelectionBoxBorderStyleKey;
        #endregion

        #region SelectionBoxBorderBrushKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="SelectionBoxBorderBrush"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey SelectionBoxBorderBrushKey;
        #endregion

        #region SelectionBoxBackgroundKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="SelectionBoxBackground"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey SelectionBoxBackgroundKey;
        #endregion

        #region HighlightBoxBorderStyleKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the highlight box border <see cref="Style"/>.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Style"/>.</value>
        public static readonly ComponentResourceKey HighlightBoxBorderStyleKey;
        #endregion

        #region HighlightBoxBorderBrushKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="HighlightBoxBorderBrush"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey HighlightBoxBorderBrushKey;
        #endregion

        #region HighlightBoxBackgroundKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="HighlightBoxBackground"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey HighlightBoxBackgroundKey;
        #endregion

        #region InactiveSelectionBoxBackgroundKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="InactiveSelectionBoxBackground"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey InactiveSelectionBoxBackgroundKey;
        #endregion

        #region InactiveSelectionBoxBorderBrushKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the <see cref="InactiveSelectionBoxBorderBrush"/> property.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Brush"/>.</value>
        public static readonly ComponentResourceKey InactiveSelectionBoxBorderBrushKey;
        #endregion

        #region ErrorTemplateKey
        /// <summary>
        /// Identifies the <see cref="ResourceKey"/> for the error <see cref="Style"/>.
        /// This member is read-only.
        /// </summary>
        /// <value><see cref="Style"/>.</value>
        public static readonly ComponentResourceKey ErrorTemplateKey;
        #endregion

        static AdvTreeCell()
        {
            PaddingKey = new ComponentResourceKey(typeof(AdvTreeCell), "PaddingKey");
            ForegroundKey = new ComponentResourceKey(typeof(AdvTreeCell), "ForegroundKey");
            SelectionBoxBorderStyleKey = new ComponentResourceKey(typeof(AdvTreeCell), "SelectionBoxBorderStyleKey");
            SelectionBoxBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeCell), "SelectionBoxBorderBrushKey");
            // The key name here differs from the field name, so theme dictionaries must use
            // "SelectionBackgroundKey" to supply this resource.
            SelectionBoxBackgroundKey = new ComponentResourceKey(typeof(AdvTreeCell), "SelectionBackgroundKey");
            HighlightBoxBorderStyleKey = new ComponentResourceKey(typeof(AdvTreeCell), "HighlightBoxBorderStyleKey");
            HighlightBoxBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeCell), "HighlightBoxBorderBrushKey");
            HighlightBoxBackgroundKey = new ComponentResourceKey(typeof(AdvTreeCell), "HighlightBoxBackgroundKey");
            InactiveSelectionBoxBackgroundKey = new ComponentResourceKey(typeof(AdvTreeCell), "InactiveSelectionBoxBackgroundKey");
            InactiveSelectionBoxBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeCell), "InactiveSelectionBoxBorderBrushKey");
            ErrorTemplateKey = new ComponentResourceKey(typeof(AdvTreeCell), "ErrorTemplateKey");
            // Without this override the cell would keep using the base class default style instead
            // of a theme style keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvTreeCell), new FrameworkPropertyMetadata(typeof(AdvTreeCell)));
        }

        ///<summary>Gets the node that contains this cell.</summary>
        ///<value>The parent.</value>
        public AdvTreeNode ParentNode
        {
            // Null when the containing row is not an AdvTreeNode; the members below dereference it
            // without a check, so this cell is only expected inside tree nodes.
            get { return ParentRow as AdvTreeNode; }
        }

        #region Base Overrides
        ///<summary>Invoked before the <see cref="ContentControl.KeyDown"/> event occurs and toggles expand/collapse of the parent node for the Enter key.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // While a cell is being edited, Enter belongs to the editor, so every key goes to the
            // base handler and never toggles the node.
            if (IsEditing)
            {
                base.OnKeyDown(e);

                return;
            }

            // Enter toggles only in single selection mode, only for a node with children, and only
            // when the user may collapse it; otherwise Enter keeps its base behaviour.
            if (e.Key == Key.Enter && ParentRow.ParentTable.SelectionMode == SelectionMode.Single && ParentNode.HasItems && ParentNode.CanUserCollapse)
            {
                ParentNode.IsExpanded = !ParentNode.IsExpanded;
                // Marking the event handled stops the base handler and outer elements from also
                // acting on this Enter.
                e.Handled = true; 

                return;
            }

            base.OnKeyDown(e);
        }
        #endregion

        protected override bool IsSelectableInternal
        {
            // A cell is selectable only if the base rules allow it and the owning node permits
            // cell selection; either one being false is enough to block it.
            get { return base.IsSelectableInternal & ParentNode.CellSelect; }
        }
        
    }
}
