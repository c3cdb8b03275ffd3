using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfEditors;

namespace DevComponents.WpfEditors
{
	/// <summary>
	/// Represents tab drag visual preview that is displayed when tabs are being dragged.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class TabDragPreview : Control
	{
		#region Static Constructor

		/// <summary>
		/// Points the default style key at this type, so the look comes from a style keyed by
		/// TabDragPreview in the theme resources; without it the control renders with no template.
		/// </summary>
		static TabDragPreview()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TabDragPreview), new FrameworkPropertyMetadata(typeof(TabDragPreview)));
		}

		#endregion

		#region DragTabProperty

		/// <summary>
		/// Represents the tab that is being dragged.
		/// </summary>
		public static readonly DependencyProperty DragTabProperty =
			DependencyProperty.Register("DragTab", typeof(SuperTabItem), typeof(TabDragPreview),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the tab that is being dragged.
		/// </summary>
		public SuperTabItem DragTab
		{
			// Returns null until a drag supplies the tab.
			get { return (SuperTabItem)GetValue(DragTabProperty); }
			set { SetValue(DragTabProperty, value); }
		}

		#endregion
	}
}
