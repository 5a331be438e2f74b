/*
 * Declares a lookless WPF control that draws nothing itself and gets its whole appearance from its
 * default style. The class registers dependency properties for the label content, the outline and
 * fill brushes, the radius, the outline thickness and the visibility of the fill and the label.
 * Each one is wrapped in a CLR property over GetValue and SetValue. Because they are dependency
 * properties, a template can bind to them and styles, bindings and animations can set them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalroZo
{
    /// <summary>
    /// An Element reprenting visually as a Data Point:
    /// <list type="number">
    /// <item><term><i>A Circle indicating the Data</i></term></item>
    /// <item><term><i>A label</i></term></item>
    /// </list>
    /// </summary>
    public class PointElement : Control
    {
        /// <summary>
        /// Typed as object so any content can be supplied, not only text. The default object is
        /// created once at registration, so every PointElement without its own value shares that
        /// same instance.
        /// </summary>
        public static readonly DependencyProperty
            LabelTextProperty = DependencyProperty.Register("LabelText", typeof(object),
            typeof(PointElement), new PropertyMetadata(new object()));
        public static readonly DependencyProperty
            StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
            typeof(PointElement), new PropertyMetadata(Brushes.Gray));
        public static readonly DependencyProperty
            FillProperty = DependencyProperty.Register("Fill", typeof(Brush),
            typeof(PointElement), new PropertyMetadata(Brushes.Black));
        /// <summary>
        /// Defaults to 5.0 device-independent units. No validation callback is registered, so any
        /// double is accepted, including zero or negative values.
        /// </summary>
        public static readonly DependencyProperty
            RadiusProperty = DependencyProperty.Register("Radius", typeof(double),
            typeof(PointElement), new PropertyMetadata(5.0));
        /// <summary>
        /// Defaults to 0.0, so a point shows no outline until a thickness is set, even though
        /// Stroke already defaults to gray.
        /// </summary>
        public static readonly DependencyProperty
            StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double),
            typeof(PointElement), new PropertyMetadata(0.0));
        /// <summary>
        /// Uses the Visibility enum, so the fill and the label can each be Hidden or Collapsed on
        /// their own; both default to Visible.
        /// </summary>
        public static readonly DependencyProperty
            FillVisibilityProperty = DependencyProperty.Register("FillVisibility", typeof(Visibility),
            typeof(PointElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty
            LabelVisibilityProperty = DependencyProperty.Register("LabelVisibility", typeof(Visibility),
            typeof(PointElement), new PropertyMetadata(Visibility.Visible));





        public object LabelText
        {
            get
            {
                return GetValue(LabelTextProperty);
            }
            set
            {
                SetValue(LabelTextProperty, value);
            }
        }
        public Brush Stroke
        {
            get
            {
                return (Brush)GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }
        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }
        public double Radius
        {
            get
            {
                return (double)GetValue(RadiusProperty);
            }
            set
            {
                SetValue(RadiusProperty, value);
            }
        }
        public double StrokeThickness
        {
            get
            {
                return (double)GetValue(StrokeThicknessProperty);
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }
        public Visibility FillVisibility
        {
            get
            {
                return (Visibility)GetValue(FillVisibilityProperty);
            }
            set
            {
                SetValue(FillVisibilityProperty, value);
            }
        }

        public Visibility LabelVisibility
        {
            get
            {
                return (Visibility)GetValue(LabelVisibilityProperty);
            }
            set
            {
                SetValue(LabelVisibilityProperty, value);
            }
        }


        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the theme style keyed by PointElement.
        /// Without it the control would take Control's style, which supplies no template, and
        /// nothing would render.
        /// </summary>
        static PointElement()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PointElement), new FrameworkPropertyMetadata(typeof(PointElement)));
        }
    }
}
