/*
 * Defines a Button subclass that takes its look from its own theme style and fades its outline
 * colour on hover and on press. OnApplyTemplate attaches four mouse handlers. Each handler builds
 * a new SolidColorBrush, animates its Color between the normal colour and HighLightStroke over 0.1
 * seconds, and assigns the brush to Stroke. MouseEnter saves the pre-hover brush in norbrush, and
 * MouseLeave and PreviewMouseDown fade back to it. The enter handler therefore has to run first to
 * give them the real normal colour instead of the black default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Input;

namespace DalroZo
{
    public class SmallCancelButton : Button
    {
        public static readonly DependencyProperty
               CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
               typeof(SmallCancelButton), new PropertyMetadata(new CornerRadius(2)));
        /// <summary>
        /// This is the property the mouse handlers overwrite with a local value, so on the first
        /// hover a brush set in a style or in XAML is replaced. It must be a SolidColorBrush,
        /// because the handlers cast it to read its Color.
        /// </summary>
        public static readonly DependencyProperty
                StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
                typeof(SmallCancelButton), new PropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty
               BorderOpacityProperty = DependencyProperty.Register("BorderOpacity", typeof(double),
               typeof(SmallCancelButton), new PropertyMetadata(1.0));
        public static readonly DependencyProperty
                StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double),
                typeof(SmallCancelButton), new PropertyMetadata(2.0));
        public static readonly DependencyProperty
                HighLightBrushProperty = DependencyProperty.Register("HighLightBrush", typeof(Brush),
                typeof(SmallCancelButton), new PropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty
               HighLightLevelProperty = DependencyProperty.Register("HighLightLevel", typeof(double),
               typeof(SmallCancelButton), new PropertyMetadata(1.0));
        /// <summary>
        /// Target colour of the hover fade. The handlers cast it, so it must also be a
        /// SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty
                HighLightStrokeProperty = DependencyProperty.Register("HighLightStroke", typeof(Brush),
                typeof(SmallCancelButton), new PropertyMetadata(Brushes.White));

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
            // Stroke is read twice, once for norbrush and once for the start colour, both before
            // the last statement replaces it. The fade therefore begins at the colour shown on
            // entry.
            this.MouseEnter += (object sender, MouseEventArgs e) =>
              {
                  // A fresh brush is needed because the defaults come from Brushes, which are
                  // frozen, and starting an animation on a frozen brush throws.
                  SolidColorBrush sb = new SolidColorBrush();
                  norbrush = Stroke;
                  ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();
                  // The frame at time zero fixes the start colour, and the linear frame at 0.1 s
                  // interpolates to the highlight, for example from LightGray to White across a
                  // tenth of a second. Under the default HoldEnd fill behaviour the brush then
                  // stays White.
                  ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)Stroke).Color, TimeSpan.FromSeconds(0)));
                  ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0.1)));
                  sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                  this.Stroke = sb;
              };
            // Undoes the hover by fading from HighLightStroke back to the colour saved in
            // norbrush.
            this.MouseLeave += (object sender, MouseEventArgs e) =>
              {
                  SolidColorBrush sb = new SolidColorBrush();
                  ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();

                  ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0)));
                  ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)norbrush).Color, TimeSpan.FromSeconds(0.1)));
                  sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                  this.Stroke = sb;
              };
            // The tunnelling Preview event is used because ButtonBase marks the bubbling
            // mouse-down as handled, which would stop an ordinary MouseDown handler from running.
            // A press fades back to the normal colour.
            this.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
                 {
                     SolidColorBrush sb = new SolidColorBrush();
                     ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();

                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)HighLightStroke).Color, TimeSpan.FromSeconds(0)));
                     ca.KeyFrames.Add(new LinearColorKeyFrame(((SolidColorBrush)norbrush).Color, TimeSpan.FromSeconds(0.1)));
                     sb.BeginAnimation(SolidColorBrush.ColorProperty, ca);
                     this.Stroke = sb;
                 };
            // Starts from Stroke's current Color, which is the animated value of the brush set on
            // press. A release after about 0.05 s therefore fades to the highlight from roughly
            // midway instead of jumping.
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
        /// Makes WPF apply the theme style keyed by SmallCancelButton instead of Button's default
        /// style.
        /// </summary>
        static SmallCancelButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmallCancelButton), new FrameworkPropertyMetadata(typeof(SmallCancelButton)));
        }

        /// <summary>
        /// Holds the brush Stroke had on the last MouseEnter. If MouseLeave or PreviewMouseDown
        /// runs before any entry, it fades to this Brushes.Black starting value.
        /// </summary>
        private Brush norbrush = Brushes.Black;
    }
}
