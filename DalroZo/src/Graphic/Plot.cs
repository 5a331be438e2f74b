using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DalroZo.Libraries.ObservableClass;

namespace DalroZo.Graphic
{
    /// <summary>
    /// A chart: an AxisPlot under a Canvas that holds only the series. Both fill the same Grid, so
    /// one ratio and offset per axis place ticks and series alike: screen = (value - offset) *
    /// ratio. The tree is built here, so Axis and Series work before the Plot is shown.
    /// </summary>
    public class Plot : ContentControl
    {
        private Grid grid = new Grid();
        private AxisPlot axisPlot = new AxisPlot();
        private Canvas canvas = new Canvas();

        public Axis_t Axis { get; }
        public SeriesList Series { get; }

        public Plot()
        {
            grid.SetBinding(Panel.BackgroundProperty, new Binding("Background") { Source = this });
            grid.Children.Add(axisPlot);
            grid.Children.Add(canvas);
            Content = grid;
            Axis = new Axis_t(this);
            Series = new SeriesList(Axis, canvas);
            // The ratio turns the range into pixels, so it follows every size change.
            grid.SizeChanged += (sender, e) => { Axis.X.Update(); Axis.Y.Update(); };
            // AxisPlot draws the labels outside the axis range: Y labels left of the Y axis, X
            // labels below the X axis, and the end labels past the ends. The grid leaves room for
            // them inside the Plot, sized by the labels' font.
            Axis.X.FontSize.PropertyChanged += (sender, e) => LeaveLabelRoom();
            LeaveLabelRoom();
        }

        private void LeaveLabelRoom()
        {
            double size = Axis.X.FontSize.Object;
            grid.Margin = new Thickness(size * 6, size, size * 2, size * 2);
        }

        public class Axis_t
        {
            public AxisSetting_t X { get; }
            public AxisSetting_t Y { get; }

            public Axis_t(Plot plot)
            {
                // AxisPlot has one FontSize for the text of both axes, so X and Y share it.
                var fontSize = new BindingObject<double>(12);
                plot.axisPlot.SetBinding(Control.FontSizeProperty, fontSize.Binding);
                X = new AxisSetting_t(plot, true, fontSize);
                Y = new AxisSetting_t(plot, false, fontSize);
            }
        }

        /// <summary>
        /// The settings of one axis, kept in the hosted AxisPlot's X or Y properties.
        /// </summary>
        public class AxisSetting_t
        {
            private Plot plot;
            private bool isX;
            private DependencyProperty dock, text, stroke, unitStroke, length, mode, alignment, format, ratio, offset, max, min, index;

            public BindingObject<double> FontSize { get; }
            public BindingBase RatioBinding { get; }
            public BindingBase OffsetBinding { get; }

            public AxisSetting_t(Plot plot, bool isX, BindingObject<double> fontSize)
            {
                this.plot = plot;
                this.isX = isX;
                FontSize = fontSize;
                if (isX)
                {
                    dock = AxisPlot.DockModeXProperty; text = AxisPlot.XTextVisibilityProperty;
                    stroke = AxisPlot.StrokeXProperty; unitStroke = AxisPlot.UnitStrokeXProperty;
                    length = AxisPlot.XMajorUnitLineLengthProperty; mode = AxisPlot.XMajorUnitModeProperty;
                    alignment = AxisPlot.HorizontalTextAligmentPropertyX; format = AxisPlot.XTextFormatProperty;
                    ratio = AxisPlot.XratioProperty; offset = AxisPlot.OffsetXProperty;
                    max = DalroZo.Graphic.Axis.MaxXProperty; min = DalroZo.Graphic.Axis.MinXProperty; index = DalroZo.Graphic.Axis.IndexXProperty;
                }
                else
                {
                    dock = AxisPlot.DockModeYProperty; text = AxisPlot.YTextVisibilityProperty;
                    stroke = AxisPlot.StrokeYProperty; unitStroke = AxisPlot.UnitStrokeYProperty;
                    length = AxisPlot.YMajorUnitLineLengthProperty; mode = AxisPlot.YMajorUnitModeProperty;
                    alignment = AxisPlot.HorizontalTextAligmentPropertyY; format = AxisPlot.YTextFormatProperty;
                    ratio = AxisPlot.YratioProperty; offset = AxisPlot.OffsetYProperty;
                    max = DalroZo.Graphic.Axis.MaxYProperty; min = DalroZo.Graphic.Axis.MinYProperty; index = DalroZo.Graphic.Axis.IndexYProperty;
                }
                // Series bind to the AxisPlot's own ratio and offset, so both move together.
                RatioBinding = new Binding { Source = plot.axisPlot, Path = new PropertyPath(ratio) };
                OffsetBinding = new Binding { Source = plot.axisPlot, Path = new PropertyPath(offset) };
            }

            public AxisPlot.DockMode_t DockMode { get { return (AxisPlot.DockMode_t)Get(dock); } set { Set(dock, value); } }
            public Visibility TextVisibility { get { return (Visibility)Get(text); } set { Set(text, value); } }
            public double MajorUnitLineLength { get { return (double)Get(length); } set { Set(length, value); } }
            public AxisPlot.MajorUnitMode_t MajorUnitMode { get { return (AxisPlot.MajorUnitMode_t)Get(mode); } set { Set(mode, value); } }
            public HorizontalAlignment HorizontalTextAlignment { get { return (HorizontalAlignment)Get(alignment); } set { Set(alignment, value); } }
            public string TextFormat { get { return (string)Get(format); } set { Set(format, value); } }
            public double Index { get { return (double)Get(index); } set { Set(index, value); } }
            public double Max { get { return (double)Get(max); } set { Set(max, value); Update(); } }
            public double Min { get { return (double)Get(min); } set { Set(min, value); Update(); } }

            /// <summary>
            /// The brush of the axis line and of its ticks.
            /// </summary>
            public Brush Color { get { return (Brush)Get(stroke); } set { Set(stroke, value); Set(unitStroke, value); } }

            public void SetAxis(double max, double min, double index)
            {
                Set(this.max, max);
                Set(this.min, min);
                Set(this.index, index);
                Update();
            }

            /// <summary>
            /// X maps Min to the left edge and Max to the right; Y maps Max to the top and Min to
            /// the bottom, so its ratio is negative.
            /// </summary>
            internal void Update()
            {
                double range = Max - Min;
                Set(offset, isX ? Min : Max);
                Set(ratio, isX ? plot.grid.ActualWidth / range : -plot.grid.ActualHeight / range);
            }

            private object Get(DependencyProperty property) { return plot.axisPlot.GetValue(property); }
            private void Set(DependencyProperty property, object value) { plot.axisPlot.SetValue(property, value); }
        }
    }
}
