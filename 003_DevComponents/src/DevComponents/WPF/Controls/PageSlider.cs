/*
 * An items control that hosts each item in a PageSliderPage container, has an Orientation that is
 * horizontal by default, and takes its default style from its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
	[System.ComponentModel.DesignTimeVisibleAttribute(false)]
	public class PageSlider : ItemsControl
    {
        public static readonly DependencyProperty OrientationProperty =
           DependencyProperty.Register(
              "Orientation",
              typeof(Orientation),
              typeof(PageSlider),
              new UIPropertyMetadata(Orientation.Horizontal));

        static PageSlider()
        {
            // Points the default style key at PageSlider, so the theme style for this type is used
            // instead of the ItemsControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageSlider), new FrameworkPropertyMetadata(typeof(PageSlider)));
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { this.SetCurrentValue(OrientationProperty, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are PageSliderPage objects serve as their own containers; any
            // other item gets a new PageSliderPage.
            return item is PageSliderPage;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PageSliderPage();
        }
    } 
}
