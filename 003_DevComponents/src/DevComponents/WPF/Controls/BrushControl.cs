/*
 * Edits a WPF Brush through a templated control. The Brush property is classified into a
 * BrushMode, and setting Mode converts the brush to a solid color, a horizontal or vertical linear
 * gradient, a radial gradient, or null. For gradient brushes, one GradientStopWrapper per stop is
 * kept by index. It holds the stop's color, its offset and a pixel Position along the template's
 * GradientStops list. Thumb drags, arrow keys, the add button and Delete move, add or remove
 * stops. Color, offset and delete edits clone the brush, change the clone and assign it, so
 * OnBrushChanged resyncs every wrapper; adding a stop instead changes the current brush in place.
 * ActiveColor carries the solid brush's color or the selected stop's color in both directions.
 */
namespace DevComponents.WPF.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using DevComponents.WPF.Controls.Primitives;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Windows.Controls.Primitives;
    using System.Linq;
    using System.Windows.Threading;

    /// <summary>
    /// Named template parts, the selected wrapper and the wrapper list are kept here so that key,
    /// drag and color handlers can reach the stop being edited.
    /// </summary>
    [DesignTimeVisible(false)]
    public class BrushControl : Control
    {
        #region Fields

        private ListBox _GradientStops;
        private ColorControl _ColorControl;
        /// <summary>
        /// Set when a wrapper becomes selected; Delete and ActiveColor changes act on this wrapper
        /// only.
        /// </summary>
        private GradientStopWrapper _SelectedGradientStop;
        private ObservableCollection<GradientStopWrapper> _ActiveGradientStops;

        #endregion // Fields

        #region Constructor

        static BrushControl()
        {
            // Points the default style key at this type so the theme's template for BrushControl
            // is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushControl),
            new FrameworkPropertyMetadata(typeof(BrushControl)));
        }

        public BrushControl()
        {
            // Drag events bubble up from the Thumbs inside the template, so one handler pair
            // serves every stop marker.
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnDragDelta));
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnDragStarted));
        }

        #endregion // Constructor

        #region Properties

        #region _ActiveGradientStops

        /// <summary>
        /// Created on first access; UpdateGradientStops and the add button fill it in the same
        /// index order as the brush's GradientStops.
        /// </summary>
        public ObservableCollection<GradientStopWrapper> ActiveGradientStops
        {
            get
            {
                if (_ActiveGradientStops == null)
                {
                    _ActiveGradientStops = new ObservableCollection<GradientStopWrapper>();
                }

                return _ActiveGradientStops;
            }
        }

        #endregion // ActiveGradientStops

        #endregion // Properties

        #region DependencyProperties

        #region ActiveColor

        /// <summary>
        /// Defaults to black; the callback routes each change to the solid brush or to the selected
        /// gradient stop.
        /// </summary>
        public static readonly DependencyProperty ActiveColorProperty =
            DependencyProperty.Register(nameof(ActiveColor), typeof(Color), typeof(BrushControl),
            new PropertyMetadata(Colors.Black, (d, e) =>
                ((BrushControl)d).OnActiveColorChanged((Color)e.OldValue, (Color)e.NewValue)));

        [Browsable(true), Category("ColorBrush"),
        Description("The color selected by the internal ColorControl.")]
        public Color ActiveColor
        {
            get { return (Color)GetValue(ActiveColorProperty); }
            // SetCurrentValue changes the value without replacing a binding set on the property,
            // which matters because the control sets this itself during edits.
            set { SetCurrentValue(ActiveColorProperty, value); }
        }

        #endregion // ActiveColor

        #region Brush

        /// <summary>
        /// Defaults to null, which GetMode maps to NullBrush; each change re-derives Mode and
        /// resyncs the stop wrappers.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(BrushControl),
            new PropertyMetadata(null, (d, e) => ((BrushControl)d).OnBrushChanged((Brush)e.OldValue, (Brush)e.NewValue)));

        [Browsable(true), Category("BrushControl"), Description("The brush being modified.")]
        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetCurrentValue(BrushProperty, value); }
        }

        #endregion // Brush

        #region Mode

        /// <summary>
        /// Kinds that GetMode can report. GetMode never returns None or ImageBrush, and
        /// OnModeChanged builds a new brush only for SolidColorBrush, the two axis-aligned linear
        /// kinds and RadialGradientBrush.
        /// </summary>
        public enum BrushMode
        {
            None,
            NullBrush,
            SolidColorBrush,
            HorizontalLinearGradientBrush,
            VerticalLinearGradientBrush,
            UncommonLinearGradientBrush,
            RadialGradientBrush,
            ImageBrush,
            Unsupported
        }

        /// <summary>
        /// The brush's kind, derived from Brush; the template's picker sets it to convert the brush
        /// to another kind.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode), typeof(BrushMode), typeof(BrushControl),
            new PropertyMetadata(BrushMode.None, (d, e) => ((BrushControl)d).OnModeChanged((BrushMode)e.OldValue, (BrushMode)e.NewValue)));

        public BrushMode Mode
        {
            get { return (BrushMode)GetValue(ModeProperty); }
            set { SetCurrentValue(ModeProperty, value); }
        }

        #endregion // Mode

        #endregion //  DependencyProperties

        #region ResourceKeys

        #region VerticalGradientBrushString

        /// <summary>
        /// Theme resource keys for the picker's labels, each scoped to this control type.
        /// </summary>
        public static readonly ComponentResourceKey VerticalGradientBrushStringKey =
            new ComponentResourceKey(typeof(BrushControl), "VerticalGradientBrushStringKey");

        #endregion VerticalGradientBrushString

        #region HorizontalGradientBrushString

        public static readonly ComponentResourceKey HorizontalGradientBrushStringKey =
            new ComponentResourceKey(typeof(BrushControl), "HorizontalGradientBrushStringKey");

        #endregion HorizontalGradientBrushString

        #region RadialGradientBrushString

        public static readonly ComponentResourceKey RadialGradientBrushStringKey =
            new ComponentResourceKey(typeof(BrushControl), "RadialGradientBrushStringKey");

        #endregion RadialGradientBrushString

        #region NullBrushString

        public static readonly ComponentResourceKey NullBrushStringKey =
            new ComponentResourceKey(typeof(BrushControl), "NullBrushStringKey");

        #endregion NullBrushString

        #region SolidColorBrushString

        public static readonly ComponentResourceKey SolidColorBrushStringKey =
            new ComponentResourceKey(typeof(BrushControl), "SolidColorBrushStringKey");

        #endregion SolidColorBrushString

        #region UnsupportedBrushString

        public static readonly ComponentResourceKey UnsupportedBrushStringKey =
            new ComponentResourceKey(typeof(BrushControl), "UnsupportedBrushStringKey");

        #endregion UnsupportedBrushString

        #region AddNewGradientStopString

        public static readonly ComponentResourceKey AddNewGradientStopStringKey =
            new ComponentResourceKey(typeof(BrushControl), "AddNewGradientStopStringKey");

        #endregion AddNewGradientStopString

        #endregion ResourceKeys

        #region Strings

        // The labels' text, which the theme gives the keys above.
        public static string VerticalGradientBrushString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_VerticalGradientBrush;
        public static string HorizontalGradientBrushString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_HorizontalGradientBrush;
        public static string RadialGradientBrushString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_RadialGradientBrush;
        public static string NullBrushString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_NullBrush;
        public static string SolidColorBrushString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_SolidColorBrush;
        public static string UnsupportedBrushString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_UnsupportedBrush;
        public static string AddNewGradientStopString => GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.BrushControl_AddNewGradientStop;

        #endregion Strings

        #region Public methods

        /// <summary>
        /// Looks up the named parts, wires the add button and syncs Mode with the current Brush.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing part leaves its field null; UpdateGradientStops then returns early, and
            // the add button is simply not wired.
            _ColorControl = GetTemplateChild("ColorControl") as ColorControl;
            _GradientStops = GetTemplateChild("GradientStops") as ListBox;
            if (GetTemplateChild("NewGradientStopButton") is Button addNew)
                addNew.Click += OnNewGradientStopButtonClick;
            // The stop list is filled once the template is laid out, so the stops' positions take
            // the list's width; the mode is set right away.
            if (Brush is GradientBrush gb)
                Dispatcher.BeginInvoke(new Action<GradientBrush>(UpdateGradientStops), DispatcherPriority.Loaded, gb);
            // If Mode already equals the derived value, no change callback runs and the brush is
            // left as it is.
            Mode = GetMode(Brush);
        }

        /// <summary>
        /// Delete removes the selected stop only while more than two stops exist, so a gradient
        /// always keeps at least two. The arrow keys move the focused stop by one pixel along the
        /// list, clamped in UpdatePosition.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Delete)
            {
                if (ActiveGradientStops.Count > 2 && Brush is GradientBrush && _SelectedGradientStop != null)
                    _SelectedGradientStop.Delete();
            }
            else if (e.Key == Key.Right)
            {
                // The focused element's DataContext identifies the stop; other sources fall
                // through with the event unhandled.
                if ((((FrameworkElement)e.OriginalSource).DataContext as GradientStopWrapper) is GradientStopWrapper w)
                {
                    e.Handled = true;
                    w.UpdatePosition(1);
                }
            }
            else if (e.Key == Key.Left)
            {
                if ((((FrameworkElement)e.OriginalSource).DataContext as GradientStopWrapper) is GradientStopWrapper w)
                {
                    w.UpdatePosition(-1);
                    e.Handled = true;
                }
            }
        }

        #endregion Public methods

        #region Handling BrushObject
        /// <summary>
        /// Reached only when a wrapper's IsSelected turns true. Setting ActiveColor then runs
        /// OnActiveColorChanged, which writes the same color back to this wrapper and stops there
        /// because the color is unchanged.
        /// </summary>
        private void OnGradientStopSelectionChanged(GradientStopWrapper ss)
        {
            if (ss.IsSelected)
            {
                _SelectedGradientStop = ss;
                ActiveColor = _SelectedGradientStop.Color;
            }
            else
            {
                _SelectedGradientStop = null;
            }
        }

        private void OnNewGradientStopButtonClick(object sender, RoutedEventArgs e)
        {
            OnAddNewClick();
        }

        /// <summary>
        /// Places the new stop in the middle of the widest gap between sorted offsets, starting
        /// from 0. For example, stops at 0, 0.2 and 1 give gaps of 0.2 and 0.8, so the stop goes at
        /// 0.6. The gap after the last stop is not counted, and with no stops the position stays 0.
        /// </summary>
        private void OnAddNewClick()
        {
            if (Brush is GradientBrush gb)
            {
                var gsc = gb.GradientStops;
                var gsCount = gsc.Count;
                var offset = 0d;
                var pw = 0d;
                var pos = 0d;
                foreach (var gs in gsc.OrderBy(gs => gs.Offset))
                {
                    var diff = gs.Offset - offset;
                    if (diff > pw)
                    {
                        pw = diff;
                        pos = offset + (gs.Offset - offset) / 2;
                    }
                    offset = gs.Offset;
                }

                // The stop is added to the current brush in place, so the Brush value does not
                // change and OnBrushChanged does not run. The wrapper therefore has to be added by
                // hand below.
                gb.GradientStops.Add(new GradientStop(ActiveColor, pos));
                // Add appends the stop, so the count taken before adding is the new stop's index.
                // The color and offset already match the stop, so the wrapper's setters find
                // nothing to write back.
                var gsw = new GradientStopWrapper(this, gsCount){ Color = ActiveColor, Offset = pos };
                ActiveGradientStops.Add(gsw);
                // Selecting the new stop makes it the target of later color and Delete edits.
                gsw.IsSelected = true;
            }
        }


        /// <summary>
        /// Selects the stop whose thumb is grabbed, so a drag also moves the ColorControl's target.
        /// </summary>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            /* set the pointed object to IsSelected */
            Thumb t = e.OriginalSource as Thumb;
            if ((t.DataContext as GradientStopWrapper) is GradientStopWrapper w)
                w.IsSelected = true;
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Vertical-only drags are ignored because stops move along a single horizontal axis.
            if (e.HorizontalChange == 0) { return; }

            Thumb t = (Thumb)e.OriginalSource;
            if ((t.DataContext as GradientStopWrapper) is GradientStopWrapper w)
                w.UpdatePosition(e.HorizontalChange);
        }

        /// <summary>
        /// Order matters: Mode is synced first, and its callback returns early because
        /// GetMode(Brush) already matches. Then a solid brush's color is pushed to ActiveColor, and
        /// finally the wrappers are rebuilt from the new brush.
        /// </summary>
        private void OnBrushChanged(Brush oldValue, Brush newValue)
        {
            BrushMode newMode = GetMode(newValue);
            if (newMode != Mode)
                Mode = newMode;
            if(newMode == BrushMode.SolidColorBrush)
            {
                SolidColorBrush sb = (SolidColorBrush)newValue;
                ActiveColor = sb.Color;
            }
            UpdateGradientStops(newValue);
        }

        /// <summary>
        /// Runs when Mode is set from outside or by OnBrushChanged. NullBrush clears the brush,
        /// Unsupported keeps it, and a mode that already matches the brush returns. Otherwise a
        /// brush of the requested kind is built from the old one and the current ActiveColor.
        /// UncommonLinear, ImageBrush and None match no branch and leave Brush unchanged.
        /// </summary>
        private void OnModeChanged(BrushMode oldValue, BrushMode newValue)
        {
            if(newValue == BrushMode.NullBrush || newValue == BrushMode.Unsupported)
            {
                if (newValue == BrushMode.NullBrush)
                    Brush = null;
                return;
            }
            if (GetMode(Brush) == newValue)
                return;

            if(newValue == BrushMode.SolidColorBrush)
            {
                Brush = new SolidColorBrush{ Color = ActiveColor };
            }
            else if(newValue == BrushMode.VerticalLinearGradientBrush)
            {
                // Both linear modes use the same builder, which picks the axis from newValue.
                Brush = GetVerticalLinearBrush(oldValue, newValue);
            }
            else if (newValue == BrushMode.HorizontalLinearGradientBrush)
            {
                Brush = GetVerticalLinearBrush(oldValue, newValue);
            }
            else if (newValue == BrushMode.RadialGradientBrush)
            {
                Brush = GetRadialGradientBrush(oldValue);
            }
        }

        /// <summary>
        /// Converting from a linear gradient reuses that brush's GradientStops collection itself,
        /// not a copy, so the stops carry over. From any other kind, it builds two stops:
        /// ActiveColor at 0 and black at 1. Black is swapped for white at 0 so the two stops
        /// differ.
        /// </summary>
        private Brush GetRadialGradientBrush(BrushMode oldMode)
        {
            RadialGradientBrush radialGradientBrush = null;
            if (oldMode == BrushMode.HorizontalLinearGradientBrush || oldMode == BrushMode.VerticalLinearGradientBrush)
            {
                if (Brush is LinearGradientBrush lgb)
                {
                    radialGradientBrush = new RadialGradientBrush();
                    radialGradientBrush.GradientStops = lgb.GradientStops;
                }
            }
            return radialGradientBrush ??
                    new RadialGradientBrush
                    {
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop(ActiveColor!= Colors.Black ? ActiveColor: Colors.White, 0),
                            new GradientStop(Colors.Black, 1)
                        }
                    };
        }

        /// <summary>
        /// A linear-to-linear change clones the old brush and swaps the X and Y of both end points.
        /// For example, vertical (0.5,0)→(0.5,1) becomes horizontal (0,0.5)→(1,0.5). Otherwise the
        /// stops come from a radial brush, shared rather than copied, or from a default pair, and
        /// the end points are set for the target axis.
        /// </summary>
        private Brush GetVerticalLinearBrush(BrushMode oldMode, BrushMode newMode)
        {
            LinearGradientBrush lgb = null;
            if (oldMode == BrushMode.HorizontalLinearGradientBrush || oldMode == BrushMode.VerticalLinearGradientBrush)
            {
                if (Brush is LinearGradientBrush olgb)
                {
                    lgb = olgb.Clone();
                    if (newMode != oldMode)
                    {
                        lgb.StartPoint = new Point(lgb.StartPoint.Y, lgb.StartPoint.X);
                        lgb.EndPoint = new Point(lgb.EndPoint.Y, lgb.EndPoint.X);
                    }
                }
            }

            // Only new brushes get fixed end points here; a cloned linear brush keeps its swapped
            // ones.
            if(lgb == null )
            {
                if(oldMode == BrushMode.RadialGradientBrush)
                {
                    if(Brush is RadialGradientBrush rgb)
                    {
                        lgb = new LinearGradientBrush();
                        lgb.GradientStops = rgb.GradientStops;
                    }
                }
                lgb = lgb ??
                        new LinearGradientBrush
                        {
                            GradientStops = new GradientStopCollection
                                {
                                    new GradientStop(ActiveColor!= Colors.Black ? ActiveColor: Colors.White, 0),
                                    new GradientStop(Colors.Black, 1)
                                }
                        };

                if (newMode == BrushMode.VerticalLinearGradientBrush)
                {
                    lgb.StartPoint = new Point(0.5, 0);
                    lgb.EndPoint = new Point(0.5, 1);
                }
                else
                {
                    lgb.StartPoint = new Point(0, 0.5);
                    lgb.EndPoint = new Point(1, 0.5);
                }
            }
            return lgb;
        }

        /// <summary>
        /// Relative-mapped linear brushes are classified by their end points: equal X means
        /// vertical and equal Y means horizontal. Equal X is tested first, so a brush whose start
        /// and end coincide counts as vertical; anything else counts as uncommon. Absolute mapping
        /// and all other brush types are Unsupported.
        /// </summary>
        private BrushMode GetMode(Brush brush)
        {
            if (brush == null)
                return BrushMode.NullBrush;
            else if (brush is SolidColorBrush)
                return BrushMode.SolidColorBrush;
            else if (brush is LinearGradientBrush lgb)
            {
                if (lgb.MappingMode == BrushMappingMode.Absolute)
                    return BrushMode.Unsupported;
                else if (lgb.StartPoint.X.Equals(lgb.EndPoint.X))
                    return BrushMode.VerticalLinearGradientBrush;
                else if (lgb.StartPoint.Y.Equals(lgb.EndPoint.Y))
                    return BrushMode.HorizontalLinearGradientBrush;
                else
                    return BrushMode.UncommonLinearGradientBrush;
            }
            else if(brush is RadialGradientBrush rgb)
            {
                if (rgb.MappingMode == BrushMappingMode.Absolute)
                    return BrushMode.Unsupported;
                else
                    return BrushMode.RadialGradientBrush;
            }
            else
            {
                return BrushMode.Unsupported;
            }
        }

        /// <summary>
        /// Under NullBrush, a color choice switches to a solid brush. Setting Mode there builds a
        /// SolidColorBrush from the already-updated ActiveColor, so the next check finds nothing to
        /// replace. For gradients, only the selected stop takes the color.
        /// </summary>
        private void OnActiveColorChanged(Color oldValue, Color newValue)
        {
            if (Mode == BrushMode.NullBrush)
                Mode = BrushMode.SolidColorBrush;
            if(Mode == BrushMode.SolidColorBrush)
            {
                // A new brush is assigned rather than the old one changed, so Brush raises its
                // change callback.
                if (Brush is SolidColorBrush sb && !sb.Color.Equals(newValue))
                {
                    Brush = new SolidColorBrush{ Color = newValue };
                }
                return;
            }
            if (_SelectedGradientStop != null && Brush is GradientBrush)
                _SelectedGradientStop.Color = newValue;
        }

        /// <summary>
        /// The parameter is the brush to mirror, not an older value. Wrappers are matched to stops
        /// by index: surplus wrappers are removed from the end, missing ones are appended, and each
        /// gets its stop's color and offset without writing back to the brush.
        /// </summary>
        private void UpdateGradientStops(Brush oldValue)
        {
            // Before the template is applied there is no list width to place stops by, so nothing
            // is synced yet.
            if (_GradientStops == null)
                return;
            if (oldValue is GradientBrush brush == false)
            {
                // Clears via the field so the collection is not created just to be emptied.
                if(_ActiveGradientStops != null)
                    _ActiveGradientStops.Clear();
                return;
            }
            var newCount = brush.GradientStops.Count;

            for (var i = ActiveGradientStops.Count - 1; i >= newCount; i--)
            {
                ActiveGradientStops.RemoveAt(i);
            }
            for (var i = 0; i < newCount; i++)
            {
                if (ActiveGradientStops.Count <= i)
                {
                    ActiveGradientStops.Add(new GradientStopWrapper(this, i));
                }
                GradientStopWrapper gsw = ActiveGradientStops[i];
                GradientStop gs = brush.GradientStops[i];
                gsw.SetStop(gs.Color, gs.Offset);
            }

            // Keeps an existing selection across resyncs; if none remains, for example after the
            // selected stop was deleted, the first stop is selected.
            var firstSelected = ActiveGradientStops.Where(ss => ss.IsSelected).FirstOrDefault();
            if(firstSelected == null && ActiveGradientStops.Count > 0)
            {
                ActiveGradientStops[0].IsSelected = true;
            }
        }
        #endregion // Handling BrushObject

        #region GradientStopWrapper
        /// <summary>
        /// A bindable view of one gradient stop in the Brush, found by its StopIndex. Offset is the
        /// stop's 0–1 offset and Position is that offset in pixels along the template's list.
        /// </summary>
        public sealed class GradientStopWrapper : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            private readonly BrushControl _brushControl;
            private int _stopIndex;
            internal int StopIndex 
            { 
                get => _stopIndex; 
                set => _stopIndex = value; 
            }

            internal GradientStopWrapper(BrushControl brushControl, int index)
            {
                _brushControl = brushControl;
                StopIndex = index;
            }

            /// <summary>
            /// Writes the backing fields directly so that the Offset and Color setters do not push
            /// the values back into the brush or ActiveColor. Position is then recomputed from the
            /// new offset.
            /// </summary>
            internal void SetStop(Color c, double o)
            {
                _Color = c;
                _Offset = o;
                OnOffsetChanged();
                OnPropertyChanged("Color");
                OnPropertyChanged("Offset");
            }

            #region Properties

            /// <summary>
            /// The Offset setter derives Position, then writes the offset into a cloned brush. The
            /// Position round trip sets Offset back to the same value and returns at the equality
            /// check.
            /// </summary>
            public double Offset
            {
                get { return _Offset; }
                set
                {
                    if (value == _Offset) return;
                    _Offset = value;
                    OnOffsetChanged();
                    UpdateOffset();
                    OnPropertyChanged("Offset");
                }
            }

            private double _Offset;

            public double Position
            {
                get { return _Position; }
                set
                {
                    if (value == _Position) return;
                    _Position = value;
                    OnPositionChanged();
                    OnPropertyChanged("Position");
                }
            }

            private double _Position;

            /// <summary>
            /// Changing a stop's color also sets ActiveColor when they differ, then clones the
            /// brush with the new stop color.
            /// </summary>
            public Color Color
            {
                get { return _Color; }
                set
                {
                    if (_Color.Equals(value)) return;
                    _Color = value;
                    if (!_brushControl.ActiveColor.Equals(_Color))
                    {
                        _brushControl.ActiveColor = _Color;
                    }
                    UpdateColor();
                    OnPropertyChanged("Color");
                }
            }

            private Color _Color;

            /// <summary>
            /// Only the change to true notifies the control; deselection just raises
            /// PropertyChanged.
            /// </summary>
            public bool IsSelected
            {
                get { return _IsSelected; }
                set
                {
                    if (_IsSelected != value)
                    {
                        _IsSelected = value;
                        if (_IsSelected)
                        {
                            _brushControl.OnGradientStopSelectionChanged(this);
                        }
                        OnPropertyChanged("IsSelected");
                    }
                }
            }

            private bool _IsSelected;

            /// <summary>
            /// Looks the stop up by index in whatever brush is current, so it is valid only while
            /// StopIndex matches that brush.
            /// </summary>
            internal GradientStop GradientStop
            {
                get
                {
                    if (_brushControl.Brush is GradientBrush brush)
                        return brush.GradientStops[StopIndex];
                    return null;
                }
            }

            #endregion // Properties

            /// <summary>
            /// Clamps the new Position to the range 0 to the list's ActualWidth. For example,
            /// Position 5 moved by −10 gives 0, and 199 moved by +10 in a 200-pixel list gives 200,
            /// which is offset 1.
            /// </summary>
            internal void UpdatePosition(double change)
            {
                var newPosition = Position + change;
                if (newPosition < 0)
                {
                    newPosition = 0;
                }
                else if (newPosition > _brushControl._GradientStops.ActualWidth)
                {
                    newPosition = _brushControl._GradientStops.ActualWidth;
                }
                Position = newPosition;
            }

            /// <summary>
            /// Later wrappers are renumbered first, so indexes stay aligned after the stop is
            /// removed. Deleting index 1 of four stops turns wrappers 2 and 3 into 1 and 2.
            /// Assigning the clone then runs UpdateGradientStops against the shortened brush.
            /// </summary>
            internal void Delete()
            {
                var g = _brushControl.Brush as GradientBrush;
                GradientBrush clone = g.Clone();
                if(clone != null)
                {
                    foreach (var gs in _brushControl.ActiveGradientStops.Where(gsw => gsw.StopIndex > StopIndex))
                        gs.StopIndex -= 1;
                    _brushControl.ActiveGradientStops.Remove(this);
                    clone.GradientStops.RemoveAt(StopIndex);
                    _brushControl.Brush = clone;
                }
            }

            #region handling GradientStop

            #region Position

            private void OnOffsetChanged()
            {
                // Offset 0.25 in a 200-pixel list gives Position 50.
                Position = Offset * _brushControl._GradientStops.ActualWidth;
            }

            #endregion // Position

            #region Offset

            private void OnPositionChanged()
            {
                // Position 50 in a 200-pixel list gives Offset 0.25. The Offset setter then writes
                // it into the brush.
                Offset = Position / _brushControl._GradientStops.ActualWidth;
            }

            #endregion // Offset

            #region Color

            /// <summary>
            /// Returns when the stop already has this color, which ends the loop between
            /// ActiveColor, the wrapper and the rebuilt brush. Otherwise the brush is cloned so
            /// that the new Brush value raises its change callback.
            /// </summary>
            private void UpdateColor()
            {
                var g = _brushControl.Brush as GradientBrush;
                var c = g.GradientStops[StopIndex];
                if (c.Color.Equals(Color))
                    return;
                GradientBrush clone = g.Clone();
                if (clone != null)
                {
                    clone.GradientStops[StopIndex].Color = Color;
                    _brushControl.Brush = clone;
                }
            }

            #endregion // Color

            /// <summary>
            /// Like UpdateColor: an unchanged offset returns early, and otherwise a cloned brush
            /// with the moved stop replaces Brush, which resyncs all wrappers.
            /// </summary>
            private void UpdateOffset()
            {
                if (_brushControl.Brush is GradientBrush g == false)
                    return;

                var c = g.GradientStops[StopIndex];
                if (c.Offset == Offset)
                    return;
                GradientBrush clone = g.Clone();
                if (clone != null)
                {
                    clone.GradientStops[StopIndex].Offset = Offset;
                    _brushControl.Brush = clone;
                }
            }
            #endregion // handling GradientStop
        }
        #endregion // GradientStopWrapper
    }
}
