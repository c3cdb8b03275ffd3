/*
 * Fills a shape-picker gallery with eight groups of shape items and reports the picked item to
 * ancestors as one bubbling ItemsClick routed event, raised either by a mouse click or by Enter.
 * LoadItems builds the item list only on its first call. Click and KeyDown handlers are attached
 * once the gallery reports its item containers as generated. The focus handlers keep an item
 * selected while the control has keyboard focus and clear it when focus leaves. Each
 * ShapeGalleryItem carries a group label, a "gl"-prefixed element name, a shape key in Tag, a
 * tooltip and a 16x16 icon.
 */
using Fluent;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Image = System.Windows.Controls.Image;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// ShapeGalleryControl.xaml 的交互逻辑
    /// </summary>
    [Serializable]
    internal partial class ShapeGalleryControl : UserControl
    {
        /// <summary>
        /// Guards LoadItems so ItemsSource is set and StatusChanged is subscribed only once;
        /// without it, each call would add another StatusChanged subscription.
        /// </summary>
        private bool isGenerated;

        public ShapeGalleryControl()
        {
            InitializeComponent();
            // Selecting index 0 on focus gives arrow keys and Enter a current item, but only when
            // items exist and none is selected yet.
            this.GotFocus += ((a, b) => { if (this.btnShapeGallery.Items.Count > 0 && this.btnShapeGallery.SelectedIndex < 0) { this.btnShapeGallery.SelectedIndex = 0; } });
            // LostFocus bubbles up from inner elements, so the IsKeyboardFocusWithin check keeps
            // the selection while focus only moves between items inside this control.
            this.LostFocus += ((a, b) => { if (!this.IsKeyboardFocusWithin) { this.btnShapeGallery.SelectedIndex = -1; } });
        }

        /// <summary>
        /// 鼠标选中某个组件所触发的事件
        /// </summary>
        public static readonly RoutedEvent ItemsClickEvent = EventManager.RegisterRoutedEvent("ItemsClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShapeGalleryControl));

        /// <summary>
        /// CLR wrapper that lets XAML and code subscribe to ItemsClickEvent, which is raised for
        /// Enter as well as for mouse clicks.
        /// </summary>
        public event RoutedEventHandler ItemsClick
        {
            add => AddHandler(ItemsClickEvent, value);
            remove => RemoveHandler(ItemsClickEvent, value);
        }

        /// <summary>
        /// Clears the selection before re-raising, so the gallery shows no highlighted item after a
        /// pick. The new event keeps the incoming OriginalSource as its own.
        /// </summary>
        public void OnItemClicked(object sender, RoutedEventArgs e)
        {
            this.btnShapeGallery.SelectedIndex = -1;
            RaiseEvent(new RoutedEventArgs(ItemsClickEvent, e.OriginalSource));
        }

        /// <summary>
        /// Must run before the gallery can show any shapes; repeated calls do nothing.
        /// </summary>
        public void LoadItems()
        {
            if (!this.isGenerated)
            {
                // Containers for these items are generated later, so the click and key handlers
                // cannot be attached here and wait for GalleryStatusChanged.
                this.btnShapeGallery.ItemsSource = this.GetGalleryItemList();
                this.btnShapeGallery.ItemContainerGenerator.StatusChanged += this.GalleryStatusChanged;
                this.isGenerated = true;
            }
        }

        /// <summary>
        /// StatusChanged can fire more than once. Removing each handler before adding it keeps
        /// exactly one subscription, because delegate equality compares target and method. Passing
        /// true for handledEventsToo makes the handlers run even when an inner handler has already
        /// marked Click or KeyDown as handled.
        /// </summary>
        private void GalleryStatusChanged(object sender, EventArgs e)
        {
            if (this.btnShapeGallery.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.btnShapeGallery.RemoveHandler(GalleryItem.ClickEvent, new RoutedEventHandler(this.GalleryItemClick));
                this.btnShapeGallery.AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(this.GalleryItemClick), true);

                this.btnShapeGallery.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(this.OnGalleryKeyDown));
                this.btnShapeGallery.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(this.OnGalleryKeyDown), true);
            }
        }

        private void OnGalleryKeyDown(object sender, KeyEventArgs e)
        {
            // The event args are built before OnItemClicked resets SelectedIndex, so the selected
            // item is captured first. If nothing is selected, the event carries a null source.
            if (e.Key == Key.Enter)
            {
                // The selected item is passed on as OriginalSource, so listeners get the same
                // ShapeGalleryItem a click would give.
                this.OnItemClicked(sender, new RoutedEventArgs(GalleryItem.ClickEvent, this.btnShapeGallery.SelectedItem));
            }
        }

        /// <summary>
        /// 单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GalleryItemClick(object sender, RoutedEventArgs e)
        {
            // Mouse clicks take the same path as Enter, so listeners see a single event.
            this.OnItemClicked(sender, e);
        }

        /// <summary>
        /// Builds all items in display order, one group after another; the group label of each
        /// group comes from resources. Each item gets the name "gl" plus its shape key, and Tag
        /// holds the key itself. The line group is the exception: its Tag is "Connector#" plus the
        /// matching short name. For example, i = 1 gives the name "glstraightConnector1TailEnd" and
        /// the Tag "Connector#ConnectorStraight2". That group's two arrays are paired by index, so
        /// they must keep the same length and order.
        /// </summary>
        private List<ShapeGalleryItem> GetGalleryItemList()
        {
            List<ShapeGalleryItem> items = new List<ShapeGalleryItem>();
            // Every group overwrites this value before use.
            string groupName = string.Empty;

            groupName = ResourceHelper.GetString("lblLineShape.Text", false);
            string[] lineShapeNameList = {"line", "straightConnector1TailEnd", "straightConnector1HeadEndTailEnd",
                "bentConnector3", "bentConnector3TailEnd", "bentConnector3HeadEndTailEnd",
                "curvedConnector3", "curvedConnector3TailEnd", "curvedConnector3HeadEndTailEnd"};
            // Parallel to lineShapeNameList; a shorter array would throw IndexOutOfRangeException
            // inside the loop.
            var lineShapeShortNameList = new string[] { "ConnectorStraight1", "ConnectorStraight2", "ConnectorStraight3",
                "ConnectorElbow1", "ConnectorElbow2", "ConnectorElbow3",
                "ConnectorCurve1", "ConnectorCurve2", "ConnectorCurve3" };
            for (int i = 0, cnt = lineShapeNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", lineShapeNameList[i]), string.Format("Connector#{0}", lineShapeShortNameList[i])));
            }

            groupName = ResourceHelper.GetString("lblRectangle.Text", false);
            string[] rectangleNameList = {"rect", "roundRect", "snip1Rect", "snip2SameRect", "snip2DiagRect", "snipRoundRect",
                "round1Rect", "round2SameRect", "round2DiagRect"};
            for (int i = 0, cnt = rectangleNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", rectangleNameList[i]), rectangleNameList[i]));
            }

            groupName = ResourceHelper.GetString("lblBasicShape.Text", false);
            string[] basicShapeNameList = {"ellipse",  "triangle", "rtTriangle", "parallelogram", "trapezoid", "diamond", "pentagon",
                    "hexagon", "heptagon", "octagon", "decagon", "dodecagon", "pie", "chord", "teardrop", "frame", "halfFrame",
                    "corner", "diagStripe", "plus", "plaque", "can", "cube", "bevel", "donut", "noSmoking", "blockArc", "foldedCorner",
                    "smileyFace", "heart", "lightningBolt", "sun", "moon", "cloud", "arc", "bracketPair", "bracePair", "leftBracket",
                    "rightBracket", "leftBrace", "rightBrace"};
            for (int i = 0, cnt = basicShapeNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", basicShapeNameList[i]), basicShapeNameList[i]));
            }

            groupName = ResourceHelper.GetString("lblBlockArrowShape.Text", false);
            string[] blockArrowNameList = {"rightArrow", "leftArrow", "upArrow", "downArrow", "leftRightArrow", "upDownArrow",
                    "quadArrow", "leftRightUpArrow", "bentArrow", "uturnArrow", "leftUpArrow", "bentUpArrow", "curvedRightArrow",
                    "curvedLeftArrow", "curvedUpArrow", "curvedDownArrow", "stripedRightArrow", "notchedRightArrow", "homePlate", "chevron",
                    "rightArrowCallout", "downArrowCallout", "leftArrowCallout", "upArrowCallout", "leftRightArrowCallout",
                     "quadArrowCallout", "circularArrow"};
            for (int i = 0, cnt = blockArrowNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", blockArrowNameList[i]), blockArrowNameList[i]));
            }

            #region Equation Shapes

            groupName = ResourceHelper.GetString("lblEquationShape.Text", false);
            string[] equationNameList = { "mathPlus", "mathMinus", "mathMultiply", "mathDivide", "mathEqual", "mathNotEqual" };
            for (int i = 0, cnt = equationNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", equationNameList[i]), equationNameList[i]));
            }
            #endregion

            #region Flowchart Shapes

            groupName = ResourceHelper.GetString("lblFlowchart.Text", false);
            string[] flowchartNameList = { "flowChartProcess", "flowChartAlternateProcess", "flowChartDecision",
                    "flowChartInputOutput", "flowChartPredefinedProcess", "flowChartInternalStorage", "flowChartDocument", "flowChartMultidocument",
                    "flowChartTerminator", "flowChartPreparation", "flowChartManualInput", "flowChartManualOperation", "flowChartConnector",
                    "flowChartOffpageConnector", "flowChartPunchedCard", "flowChartPunchedTape", "flowChartSummingJunction",
                    "flowChartOr", "flowChartCollate", "flowChartSort", "flowChartExtract", "flowChartMerge", "flowChartOnlineStorage",
                    "flowChartDelay", "flowChartMagneticTape", "flowChartMagneticDisk", "flowChartMagneticDrum", "flowChartDisplay" };

            for (int i = 0, cnt = flowchartNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", flowchartNameList[i]), flowchartNameList[i]));
            }
            #endregion

            #region Starts and Banners Shapes

            groupName = ResourceHelper.GetString("lblStarBanner.Text", false);
            string[] starNameList = {"irregularSeal1", "irregularSeal2", "star4",  "star5", "star6", "star7", "star8",
                    "star10", "star12", "star16", "star24", "star32", "ribbon2", "ribbon", "ellipseRibbon2",  "ellipseRibbon",
                    "verticalScroll", "horizontalScroll", "wave", "doubleWave"};
            for (int i = 0, cnt = starNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", starNameList[i]), starNameList[i]));
            }
            #endregion

            #region Callout Shapes

            groupName = ResourceHelper.GetString("lblCalloutShape.Text", false);
            string[] callOutNameList = {"wedgeRectCallout", "wedgeRoundRectCallout", "wedgeEllipseCallout", "cloudCallout",
                    "borderCallout1", "borderCallout2", "borderCallout3", "accentCallout1", "accentCallout2", "accentCallout3",
                    "callout1", "callout2", "callout3", "accentBorderCallout1", "accentBorderCallout2", "accentBorderCallout3" };
            for (int i = 0, cnt = callOutNameList.Length; i < cnt; i++)
            {
                items.Add(new ShapeGalleryItem(groupName, string.Format("gl{0}", callOutNameList[i]), callOutNameList[i]));
            }
            #endregion

            return items;
        }
    }
}

/// <summary>
/// A gallery entry whose element name also selects its tooltip resource key and its icon file name.
/// </summary>
internal class ShapeGalleryItem : Fluent.GalleryItem
{
    /// <summary>
    /// Image源
    /// </summary>
    private const string icoPathSource = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ShapeFormat\\Icons\\";
    /// <summary>
    /// Fixed at construction and exposed only through the GroupName getter.
    /// </summary>
    private readonly string groupName;
    public ShapeGalleryItem(string groupName, string itemName, string shapeType)
    {
        this.groupName = groupName;
        // The "gl" name produced in GetGalleryItemList; the lookup and the icon path below both
        // depend on it.
        this.Name = itemName;
        // The shape key that click listeners read back from the item.
        this.Tag = shapeType;
        // Looks up "<itemName>.ToolTip", for example "glrect.ToolTip"; a null or empty result
        // falls back to the bare name "glrect".
        var toolipText = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString(string.Format("{0}.ToolTip", itemName), true);
        this.ToolTip = !string.IsNullOrEmpty(toolipText) ? toolipText : itemName;
        System.Windows.Controls.Image imageCtrl = new System.Windows.Controls.Image();
        try
        {
            // Builds the pack URI from the icon folder, the item name and ".ico", for example
            // ending in "Icons\glrect.ico". The empty catch lets an item whose image fails to load
            // still be created, with no image source.
            imageCtrl.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(string.Format("{0}.ico", icoPathSource + itemName), System.UriKind.RelativeOrAbsolute));
        }
        catch { }
        // The icon is shown at a fixed 16x16 whatever the size of the loaded image.
        imageCtrl.Width = imageCtrl.Height = 16;
        this.Content = imageCtrl;
        // A 3-unit margin on every side spaces the icons evenly in the gallery grid.
        this.Margin = new System.Windows.Thickness(3);
    }
    /// <summary>
    /// 分组名称
    /// </summary>
    public string GroupName
    {
        get => this.groupName;
    }
}
