using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections;

namespace DevComponents.WpfEditors
{
	/// <summary>
	/// A tab control with extra Header, Footer and TabInfo content areas, which its template is
	/// expected to place.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class TabHeaderControl : TabControl
	{
		#region Public Properties
		/// <summary>
		/// Identifies the TabStripVisibility dependency property
		/// </summary>
		public static readonly DependencyProperty TabStripVisibilityProperty =
				DependencyProperty.Register("TabStripVisibility", typeof(Visibility), typeof(TabHeaderControl),
											new UIPropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Gets or sets the visibility of the TabStrip
		/// </summary>
		public Visibility TabStripVisibility
		{
			get { return (Visibility)GetValue(TabStripVisibilityProperty); }
			set { SetValue(TabStripVisibilityProperty, value); }
		}
		/// <summary>
		/// Identifies the Header dependency property
		/// </summary>
		public static readonly DependencyProperty HeaderProperty =
				DependencyProperty.Register("Header", typeof(object), typeof(TabHeaderControl),
											new FrameworkPropertyMetadata((object)null,
																		  new PropertyChangedCallback(OnHeaderChanged)));

		private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabHeaderControl ctrl = d as TabHeaderControl;
			if (ctrl != null)
				ctrl.OnHeaderChanged(e.OldValue, e.NewValue);
		}
		/// <summary>
		/// The content is made a logical child so inherited properties, resource lookup and
		/// ElementName bindings work inside it; the old value is released first so it can be used
		/// elsewhere.
		/// </summary>
		protected virtual void OnHeaderChanged(object oldValue, object newValue)
		{
			if (oldValue != null)
				RemoveLogicalChild(oldValue);
			if (newValue != null)
				AddLogicalChild(newValue);
		}
		/// <summary>
		/// Gets or sets the Header of the Tab control. 
		/// </summary>
		public object Header
		{
			get { return (object)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
		/// <summary>
		/// Identifies the Footer dependency property
		/// </summary>
		public static readonly DependencyProperty FooterProperty =
				DependencyProperty.Register("Footer", typeof(object), typeof(TabHeaderControl),
											new FrameworkPropertyMetadata((object)null,
																		  new PropertyChangedCallback(OnFooterChanged)));

		private static void OnFooterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabHeaderControl ctrl = d as TabHeaderControl;
			if (ctrl != null)
				ctrl.OnFooterChanged(e.OldValue, e.NewValue);
		}
		protected virtual void OnFooterChanged(object oldValue, object newValue)
		{
			if (oldValue != null)
				RemoveLogicalChild(oldValue);
			if (newValue != null)
				AddLogicalChild(newValue);
		}
		/// <summary>
		/// Gets or sets the footer of the Tab control. 
		/// </summary>
		public object Footer
		{
			get { return (object)GetValue(FooterProperty); }
			set { SetValue(FooterProperty, value); }
		}
		/// <summary>
		/// Identifies the TabInfo dependency property
		/// </summary>
		public static readonly DependencyProperty TabInfoProperty =
				DependencyProperty.Register("TabInfo", typeof(object), typeof(TabHeaderControl),
											new FrameworkPropertyMetadata((object)null,
																		  new PropertyChangedCallback(OnTabInfoChanged)));

		private static void OnTabInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabHeaderControl ctrl = d as TabHeaderControl;
			if (ctrl != null)
				ctrl.OnTabInfoChanged(e.OldValue, e.NewValue);
		}
		protected virtual void OnTabInfoChanged(object oldValue, object newValue)
		{
			if (oldValue != null)
				RemoveLogicalChild(oldValue);
			if (newValue != null)
				AddLogicalChild(newValue);
		}
		/// <summary>
		/// Gets or sets the TabInfo of the Tab control. 
		/// </summary>
		public object TabInfo
		{
			get { return (object)GetValue(TabInfoProperty); }
			set { SetValue(TabInfoProperty, value); }
		}
		#endregion

		static TabHeaderControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TabHeaderControl), new FrameworkPropertyMetadata(typeof(TabHeaderControl)));
		}

		/// <summary>
		/// Called when a container is being prepared for an item.
		/// </summary>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);

			// Only TabItem containers get the themed style, through a resource reference so a
			// theme change restyles them. Any Style set earlier is replaced, unlike in
			// TabNavigation.
			FrameworkElement feElement = element as FrameworkElement;

			// Set some property if this is our own container
			if (feElement is TabItem)
				feElement.SetResourceReference(StyleProperty, GetItemStyleKey());
		}

		private ComponentResourceKey _ComponentKey=null;
		/// <summary>
		/// The key is created lazily, once per control instance.
		/// </summary>
		private object GetItemStyleKey()
		{
			if (_ComponentKey == null)
			{
				_ComponentKey = new ComponentResourceKey(typeof(TabHeaderControl), "TabItem");
			}
			return _ComponentKey;
		}

		/// <summary>
		/// Header, Footer and TabInfo are added to the base children so logical-tree walks reach
		/// them; their change handlers and this list must stay in step.
		/// </summary>
		protected override IEnumerator LogicalChildren
		{
			get
			{
				ArrayList list = new ArrayList();
				IEnumerator e = base.LogicalChildren;

				while (e.MoveNext())
					list.Add(e.Current);

				if (Header != null) 
					list.Add(Header);
				if (Footer != null)
					list.Add(Footer);
				if (TabInfo != null)
					list.Add(TabInfo);

				return list.GetEnumerator();
			}
		}
	}
}
