/*
 * Defines a Button subclass that gets its template from a style keyed by its own type and animates
 * its outline colour in response to the mouse. Like SmallCancelButton, it registers corner,
 * stroke, opacity, thickness and highlight dependency properties. In OnApplyTemplate it subscribes
 * to entering, leaving, pressing and releasing. Every handler replaces Stroke with a newly created
 * SolidColorBrush whose Color runs through a two-frame, 0.1-second animation. The norbrush field
 * links the handlers: MouseEnter writes it, and MouseLeave and PreviewMouseDown read it as the
 * colour to return to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Input;

namespace DalroZo
{
    public class SmallFullScreenButton : Button
    {
        public static readonly DependencyProperty
               CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
               typeof(SmallFullScreenButton), new PropertyMetadata(new CornerRadius(2)));
        /// <summary>
        /// Default LightGray. The mouse handlers assign Stroke directly, so after the first hover
        /// this local value takes precedence over anything set by a style. It must hold a
        /// SolidColorBrush, because the handlers cast it.
        /// </summary>
        public static readonly DependencyProperty
                StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
                typeof(SmallFullScreenButton), new PropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty
               BorderOpacityProperty = DependencyProperty.Register("BorderOpacity", typeof(double),
               typeof(SmallFullScreenButton), new PropertyMetadata(1.0));
        public static readonly DependencyProperty
                StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double),
                typeof(SmallFullScreenButton), new PropertyMetadata(2.0));
        public static readonly DependencyProperty
                HighLightBrushProperty = DependencyProperty.Register("HighLightBrush", typeof(Brush),
                typeof(SmallFullScreenButton), new PropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty
               HighLightLevelProperty = DependencyProperty.Register("HighLightLevel", typeof(double),
               typeof(SmallFullScreenButton), new PropertyMetadata(1.0));
        /// <summary>
        /// Colour shown while the pointer is over the button. The handlers cast it, so it must also
        /// be a SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty
                HighLightStrokeProperty = DependencyProperty.Register("HighLightStroke", typeof(Brush),
                typeof(SmallFullScreenButton), new PropertyMetadata(Brushes.White));

        public CornerRadius CornerRadius
        {
            get
            {
                return ((CornerRadius)GetValue(CornerRadiusProperty));
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public Brush Stroke
        {
            get
            {
                return ((Brush)GetValue(StrokeProperty));
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }
        public double BorderOpacity
        {
            get
            {
                return ((double)GetValue(BorderOpacityProperty));
            }
            set
            {
                SetValue(BorderOpacityProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return ((double)GetValue(StrokeThicknessProperty));
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }
        public Brush HighLightBrush
        {
            get
            {
                return ((Brush)GetValue(HighLightBrushProperty));
            }
            set
            {
                SetValue(HighLightBrushProperty, value);
            }
        }
        public double HighLightLevel
        {
            get { return ((double)GetValue(HighLightLevelProperty)); }
            set
            {
                SetValue(HighLightLevelProperty, value);
            }
        }
        public Brush HighLightStroke
        {
            get
            {
                return ((Brush)GetValue(HighLightStrokeProperty));
            }
            set
            {
                SetValue(HighLightStrokeProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Saves the current Stroke as the normal brush and starts the fade to HighLightStroke.
            // Both reads of Stroke come before the final assignment, which is why the new brush
            // starts at the colour seen on entry.
            this.MouseEnter += (object sender, MouseEventArgs e) =>
                 {
                     // Creating a new brush avoids animating a frozen brush: the registered
                     // defaults come from Brushes, and BeginAnimation on a frozen brush throws.
                     SolidColorBrush sb = new SolidColorBrush();
                     norbrush = Stroke;
                     ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();
                     // The zero-time frame sets the starting colour and the linear frame reaches
                     // the target at 0.1 s. For the defaults, this goes from LightGray at 0 s to
                     // White at 0.1 s, and the brush then holds White.
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)Stroke).Color, TimeSpan.FromSeconds(0)));
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0.1)));
                     sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                     this.Stroke = sb;
                 };
            // Returns the outline from the highlight to the colour saved on entry, using the same
            // 0.1-second timing.
            this.MouseLeave += (object sender, MouseEventArgs e) =>
                 {
                     SolidColorBrush sb = new SolidColorBrush();
                     ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();

                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0)));
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)norbrush).Color, TimeSpan.FromSeconds(0.1)));
                     sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                     this.Stroke = sb;
                 };
            // PreviewMouseDown tunnels, so it fires even though ButtonBase handles the bubbling
            // mouse-down itself. While the button is held, the outline fades back to the normal
            // colour.
            this.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
                 {
                     SolidColorBrush sb = new SolidColorBrush();
                     ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();

                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0)));
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)norbrush).Color, TimeSpan.FromSeconds(0.1)));
                     sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                     this.Stroke = sb;
                 };
            // The start colour is the live animated Color of the brush set on press. A release
            // partway through the 0.1-second fade therefore continues smoothly toward
            // HighLightStroke from wherever it had reached.
            this.PreviewMouseUp += (object sender, MouseButtonEventArgs e) =>
                 {
                     SolidColorBrush sb = new SolidColorBrush();
                     ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)Stroke).Color, TimeSpan.FromSeconds(0)));
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0.1)));
                     sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                     this.Stroke = sb;
                 };

        }

        /// <summary>
        /// Makes WPF pick the theme style keyed by SmallFullScreenButton; without this the control
        /// would use Button's default style.
        /// </summary>
        static SmallFullScreenButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmallFullScreenButton), new FrameworkPropertyMetadata(typeof(SmallFullScreenButton)));
        }

        /// <summary>
        /// Normal brush captured on MouseEnter. It starts as Brushes.Black, so MouseLeave or
        /// PreviewMouseDown running before any entry would fade to black.
        /// </summary>
        private Brush norbrush = Brushes.Black;
    }
}
