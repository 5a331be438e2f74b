/*
 * Builds a WPF chart series control that holds data points and maps them into display coordinates
 * for its template to draw. Points enter through Add, Remove or the Data list. UpdateLines turns
 * each point into an on-screen Point with ActuallyPoint and stores the result in ActualPoints. It
 * runs when a point is added or removed, when an added point raises PropertyChanged, and when any
 * of Xratio, Yratio, OffsetX or OffsetY changes. The other dependency properties only carry
 * styling values, and the Effect and IsSelected properties have callbacks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Markup;
using DalroZo.Libraries.ObservableClass;

namespace DalroZo.Graphic
{
    /// <summary>
    /// Because Data is the content property, points written as child elements of a Series in XAML
    /// go into the Data list.
    /// </summary>
    [ContentProperty("Data")]
    public class Series : Control
    {
        /// <summary>
        /// Only these four mapping properties register OnPointsChanged, so changing any of them
        /// recomputes ActualPoints.
        /// </summary>
        public static readonly DependencyProperty XratioProperty = DependencyProperty.Register("Xratio", typeof(double), typeof(Series), new PropertyMetadata(1.0, OnPointsChanged));
        /// <summary>
        /// The default of -1 flips the sign of Y, so larger data values give smaller screen Y,
        /// which means higher on screen.
        /// </summary>
        public static readonly DependencyProperty YratioProperty = DependencyProperty.Register("Yratio", typeof(double), typeof(Series), new PropertyMetadata(-1.0, OnPointsChanged));
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register("OffsetX", typeof(double), typeof(Series), new PropertyMetadata(0.0, OnPointsChanged));
        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register("OffsetY", typeof(double), typeof(Series), new PropertyMetadata(0.0, OnPointsChanged));
        /// <summary>
        /// "F3" is the standard fixed-point format with three decimals, so 1.5 would be shown as
        /// "1.500".
        /// </summary>
        public static readonly DependencyProperty XTextFormatProperty = DependencyProperty.Register("XTextFormat", typeof(string), typeof(Series), new PropertyMetadata("F3"));
        public static readonly DependencyProperty YTextFormatProperty = DependencyProperty.Register("YTextFormat", typeof(string), typeof(Series), new PropertyMetadata("F3"));
        public static readonly DependencyProperty FontOpacityProperty = DependencyProperty.Register("FontOpacity", typeof(double), typeof(Series), new PropertyMetadata(1.0));
        public static readonly DependencyProperty FontVisibilityProperty = DependencyProperty.Register("FontVisibility", typeof(Visibility), typeof(Series), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Series), new PropertyMetadata(0.0));
        public static readonly DependencyProperty FillgroundProperty = DependencyProperty.Register("Fillground", typeof(Brush), typeof(Series), new PropertyMetadata(Brushes.Red));
        public static readonly DependencyProperty FillStrokeProperty = DependencyProperty.Register("FillStroke", typeof(Brush), typeof(Series), new PropertyMetadata(Brushes.DarkRed));
        public static readonly DependencyProperty FillOpacityProperty = DependencyProperty.Register("FillOpacity", typeof(double), typeof(Series), new PropertyMetadata(1.0));
        public static readonly DependencyProperty FillVisibilityProperty = DependencyProperty.Register("FillVisibility", typeof(Visibility), typeof(Series), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty FillRadiusProperty = DependencyProperty.Register("FillRadius", typeof(double), typeof(Series), new PropertyMetadata(5.0));
        /// <summary>
        /// WPF runs this callback only when the stored value actually changes, so setting the same
        /// value again raises no IsSelectedChanged.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Series), new PropertyMetadata(false, (sender, e) => { if (sender as Series != null) (sender as Series).IsSelectedChanged?.Invoke(sender as Series, EventArgs.Empty); }));
        /// <summary>
        /// A new Effect is copied into both LineEffect and PointEffect, so setting Effect
        /// overwrites any per-part effect set earlier. Setting Effect to null clears both. Setting
        /// LineEffect or PointEffect afterwards changes only that part.
        /// </summary>
        public static readonly DependencyProperty EffectProperty = DependencyProperty.Register("Effect", typeof(Effect), typeof(Series), new PropertyMetadata(null, (sender, e) => { var series = sender as Series; series.LineEffect = (Effect)e.NewValue; series.PointEffect = (Effect)e.NewValue; }));
        public static readonly DependencyProperty LineEffectProperty = DependencyProperty.Register("LineEffect", typeof(Effect), typeof(Series), new PropertyMetadata(null));
        public static readonly DependencyProperty PointEffectProperty = DependencyProperty.Register("PointEffect", typeof(Effect), typeof(Series), new PropertyMetadata(null));
        public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register("LineThickness", typeof(double), typeof(Series), new PropertyMetadata(2.0));
        public static readonly DependencyProperty LineOpacityProperty = DependencyProperty.Register("LineOpacity", typeof(double), typeof(Series), new PropertyMetadata(1.0));
        public static readonly DependencyProperty LinegroundProperty = DependencyProperty.Register("Lineground", typeof(Brush), typeof(Series), new PropertyMetadata(Brushes.Red));
        /// <summary>
        /// Data has no change callback, so assigning a new list does not recompute ActualPoints.
        /// Each instance gets its own list from the constructor instead of sharing this single
        /// metadata default.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ObservableList<PointF>), typeof(Series), new PropertyMetadata(new ObservableList<PointF>()));
        /// <summary>
        /// UpdateLines assigns a newly built collection every time, so the property value itself
        /// changes and never just its contents.
        /// </summary>
        public static readonly DependencyProperty ActualPointsProperty = DependencyProperty.Register("ActualPoints", typeof(PointCollection), typeof(Series), new PropertyMetadata(new PointCollection()));

        private Polyline polyline;

        public MAC_Address_t MACAddress { get; set; }

        /// <summary>
        /// A plain CLR property, not a dependency property, so it raises no change notification.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// X 轴比例。
        /// </summary>
        public double Xratio { get { return (double)GetValue(XratioProperty); } set { SetValue(XratioProperty, value); } }

        /// <summary>
        /// The cast always succeeds here because the callback is registered only on properties
        /// owned by Series.
        /// </summary>
        private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as Series;
            s.UpdateLines();
        }

        /// <summary>
        /// Y 轴比例。
        /// </summary>
        public double Yratio { get { return (double)GetValue(YratioProperty); } set { SetValue(YratioProperty, value); } }
        public double OffsetX { get { return (double)GetValue(OffsetXProperty); } set { SetValue(OffsetXProperty, value); } }
        public double OffsetY { get { return (double)GetValue(OffsetYProperty); } set { SetValue(OffsetYProperty, value); } }
        public string XTextFormat { get { return (string)GetValue(XTextFormatProperty); } set { SetValue(XTextFormatProperty, value); } }
        public string YTextFormat { get { return (string)GetValue(YTextFormatProperty); } set { SetValue(YTextFormatProperty, value); } }
        public double FontOpacity { get { return (double)GetValue(FontOpacityProperty); } set { SetValue(FontOpacityProperty, value); } }
        public Visibility FontVisibility { get { return (Visibility)GetValue(FontVisibilityProperty); } set { SetValue(FontVisibilityProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public Brush Fillground { get { return (Brush)GetValue(FillgroundProperty); } set { SetValue(FillgroundProperty, value); } }
        public Brush FillStroke { get { return (Brush)GetValue(FillStrokeProperty); } set { SetValue(FillStrokeProperty, value); } }
        public double FillOpacity { get { return (double)GetValue(FillOpacityProperty); } set { SetValue(FillOpacityProperty, value); } }
        public Visibility FillVisibility { get { return (Visibility)GetValue(FillVisibilityProperty); } set { SetValue(FillVisibilityProperty, value); } }
        public double FillRadius { get { return (double)GetValue(FillRadiusProperty); } set { SetValue(FillRadiusProperty, value); } }
        public event EventHandler IsSelectedChanged;
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }
        public Effect Effect { get { return (Effect)GetValue(EffectProperty); } set { SetValue(EffectProperty, value); } }
        public Effect LineEffect { get { return (Effect)GetValue(LineEffectProperty); } set { SetValue(LineEffectProperty, value); } }
        public Effect PointEffect { get { return (Effect)GetValue(PointEffectProperty); } set { SetValue(PointEffectProperty, value); } }
        public double LineThickness { get { return (double)GetValue(LineThicknessProperty); } set { SetValue(LineThicknessProperty, value); } }
        public double LineOpacity { get { return (double)GetValue(LineOpacityProperty); } set { SetValue(LineOpacityProperty, value); } }
        public Brush Lineground { get { return (Brush)GetValue(LinegroundProperty); } set { SetValue(LinegroundProperty, value); } }
        public ObservableList<PointF> Data { get { return (ObservableList<PointF>)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
        public PointCollection ActualPoints { get { return (PointCollection)GetValue(ActualPointsProperty); } set { SetValue(ActualPointsProperty, value); } }

        /// <summary>
        /// Rebuilds the whole mapped list from Data. An empty Data gives an empty ActualPoints, and
        /// a null Data leaves ActualPoints untouched.
        /// </summary>
        private void UpdateLines()
        {
            if (Data == null) return;
            var actualpoints = new PointCollection();
            foreach (var p in Data)
            {
                actualpoints.Add(ActuallyPoint(p));
            }
            ActualPoints = actualpoints;
        }

        /// <summary>
        /// All three overloads use the same formula: subtract the offset, then scale. With OffsetX
        /// 1, OffsetY 0, Xratio 1 and Yratio -1, the point (3, 2) maps to ((3-1)*1, (2-0)*-1) = (2,
        /// -2).
        /// </summary>
        public Point ActuallyPoint(Point point)
        {
            return new Point((point.X - OffsetX) * Xratio, (point.Y - OffsetY) * Yratio);
        }

        public Point ActuallyPoint(double X, double Y)
        {
            return new Point((X - OffsetX) * Xratio, (Y - OffsetY) * Yratio);
        }

        /// <summary>
        /// This is the overload used by UpdateLines for the stored PointF values.
        /// </summary>
        public Point ActuallyPoint(PointF point)
        {
            return new Point((point.X - OffsetX) * Xratio, (point.Y - OffsetY) * Yratio);
        }

        /// <summary>
        /// Add is the only path that subscribes to a point's PropertyChanged. Points placed into
        /// Data directly are mapped only on the next UpdateLines call, and later edits to them do
        /// not trigger a remap.
        /// </summary>
        public void Add(double X, double Y)
        {
            var p = new PointF(X, Y);
            // Editing X or Y on a point added this way remaps the whole series through
            // UpdateLines.
            p.PropertyChanged += (sender, e) => UpdateLines();
            Data.Add(p);
            // Data.Add alone is not observed by this class, so the mapping is refreshed
            // explicitly.
            UpdateLines();
        }

        public void Remove(PointF P)
        {
            Data.Remove(P);
            // The mapping is recomputed even when P was not in Data.
            UpdateLines();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // When the template has no Polyline named "lines", polyline stays null.
            polyline = Template.FindName("lines", this) as Polyline;
        }
        /// <summary>
        /// Overriding the default style key makes WPF apply the default style keyed to
        /// typeof(Series) instead of the one for Control.
        /// </summary>
        static Series() { DefaultStyleKeyProperty.OverrideMetadata(typeof(Series), new FrameworkPropertyMetadata(typeof(Series))); }
        public Series()
        {
            // Assigning Data here does not call UpdateLines, so ActualPoints stays at its default
            // until a point is added or a mapping property changes.
            Data = new ObservableList<PointF>();
        }
    }
}
