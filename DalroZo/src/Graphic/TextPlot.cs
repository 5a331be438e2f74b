/*
 * A WPF control that stores the settings for labeling a list of points: the point list, a format
 * string, ratio and offset for each axis, text alignment and a selection flag. It has no drawing
 * code, so its look comes from the default style keyed to its type, which can bind to these
 * properties. The static constructor links that style, and the instance constructor gives each
 * control its own list. A change to IsSelected runs the property's change callback, which raises
 * IsSelectedChanged.
 */
using System;
using DalroZo.Libraries.ObservableClass;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace DalroZo.Graphic
{
    /// <summary>
    /// Child content in XAML sets Data, the points whose coordinates are shown as labels.
    /// </summary>
    [ContentProperty("Data")]
    public class TextPlot : System.Windows.Controls.Control
    {
        /// <summary>
        /// Only IsSelected has a change callback; it raises IsSelectedChanged so listeners need not
        /// watch the dependency property.
        /// </summary>
        public static readonly DependencyProperty 
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TextPlot), new PropertyMetadata(false, (sender, e) =>
                {
                    // The callback is static, so the instance comes from the sender and the event
                    // is read from it.
                    TextPlot tp = sender as TextPlot;
                    // The "as" cast gives null when the sender is not a TextPlot, so this check
                    // stops the event access from throwing.
                    if (tp != null)
                    {
                        // The event field is null while nothing is subscribed, and invoking it
                        // then would throw a NullReferenceException.
                        if (tp.IsSelectedChanged != null)
                            tp.IsSelectedChanged(tp, EventArgs.Empty);
                    }
                })),
            XTextFormatProperty = DependencyProperty.Register("XTextFormat", typeof(string), typeof(TextPlot), new PropertyMetadata("F3")),
            YTextFormatProperty = DependencyProperty.Register("YTextFormat", typeof(string), typeof(TextPlot), new PropertyMetadata("F3")),
            XratioProperty = DependencyProperty.Register("Xratio", typeof(double), typeof(TextPlot), new PropertyMetadata(1.0)),
            YratioProperty = DependencyProperty.Register("Yratio", typeof(double), typeof(TextPlot), new PropertyMetadata(-1.0)),
            OffsetXProperty = DependencyProperty.Register("OffsetX", typeof(double), typeof(TextPlot), new PropertyMetadata(0.0)),
            OffsetYProperty = DependencyProperty.Register("OffsetY", typeof(double), typeof(TextPlot), new PropertyMetadata(0.0)),
            VerticalTextAlignmentProperty = DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(TextPlot), new PropertyMetadata(VerticalAlignment.Bottom)),
            HorizontalTextAlignmentProperty = DependencyProperty.Register("HorizontalTextAlignment", typeof(HorizontalAlignment), typeof(TextPlot), new PropertyMetadata(HorizontalAlignment.Center)),
            DataProperty = DependencyProperty.Register("Data", typeof(ObservableList<PointF>), typeof(TextPlot), new PropertyMetadata(new ObservableList<PointF>()));
        /// <summary>
        /// WPF runs the change callback only when the effective value really differs. Setting
        /// IsSelected to true twice therefore raises this event once, and it fires synchronously
        /// inside SetValue.
        /// </summary>
        public event EventHandler IsSelectedChanged;
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        /// <summary>
        /// Defaults to "F3", the standard .NET fixed-point format with three decimals, so 2.71828
        /// formatted with it reads "2.718".
        /// </summary>
        public string XTextFormat
        {
            get { return (string)GetValue(XTextFormatProperty); }
            set { SetValue(XTextFormatProperty, value); }
        }
        public string YTextFormat
        {
            get { return (string)GetValue(YTextFormatProperty); }
            set { SetValue(YTextFormatProperty, value); }
        }


        /// <summary>
        /// The defaults differ in sign: Xratio starts at 1.0 and Yratio at -1.0.
        /// </summary>
        public double Xratio
        {
            get { return (double)GetValue(XratioProperty); }
            set { SetValue(XratioProperty, value); }
        }
        public double  Yratio
        {
            get { return (double)GetValue(YratioProperty); }
            set { SetValue(YratioProperty, value); }
        }
        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }
        public VerticalAlignment VerticalTextAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }
        public HorizontalAlignment HorizontalTextAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }
        /// <summary>
        /// The registration default is a single list created once when the type loads. Any instance
        /// that calls ClearValue on Data falls back to that list, which all such instances then
        /// share.
        /// </summary>
        public ObservableList<PointF> Data
        {
            get { return (ObservableList<PointF>)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        /// <summary>
        /// This override only runs the base step and looks up no named parts from the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

        }
        /// <summary>
        /// Points the control at its default style keyed by this type, so its look comes from that
        /// style.
        /// </summary>
        static TextPlot()
        {
            // The metadata override has to run once per type before any instance exists, so it
            // sits in the static constructor.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextPlot), new FrameworkPropertyMetadata(typeof(TextPlot)));
        }
        /// <summary>
        /// Data is set here as a local value, so a later XAML content element or binding for Data
        /// replaces this list.
        /// </summary>
        public TextPlot()
        {
            // Gives each instance its own list instead of the shared metadata default.
            Data = new ObservableList<PointF>();
        }
    }
}
