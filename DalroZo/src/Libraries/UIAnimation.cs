/*
 * Static helpers that start a WPF animation in one call. The double overloads run a single
 * DoubleAnimation on an element's dependency property through a one-child Storyboard. The color
 * overloads animate the Color of a given brush directly with BeginAnimation. BrushAnimation
 * animates a whole Brush-typed property from its current brush to a linear gradient, using the
 * nested BrushAnimationC timeline, which cross-fades the two brushes. Each helper starts or
 * schedules its animation and returns at once, keeping no reference for stopping it later.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;

namespace DalroZo.Libraries
{
    public static class UIAnimation
    {
        /// <summary>
        /// Begin(element) uses the default SnapshotAndReplace handoff, so an animation already
        /// running on the same property is replaced, starting from the property's current value.
        /// </summary>
        public static void DoubleAnimation(FrameworkElement element, DependencyProperty property, double From, double To, TimeSpan Duration)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = From;
            doubleAnimation.To = To;
            doubleAnimation.Duration = Duration;
            Storyboard.SetTarget(doubleAnimation, element);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(property));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(doubleAnimation);
            storyboard.Begin(element);
        }

        /// <summary>
        /// With AutoReverse the value runs From to To and back again, so 0 to 1 over 200 ms returns
        /// to 0 after 400 ms.
        /// </summary>
        public static void DoubleAnimation(FrameworkElement element, DependencyProperty property, double From, double To, TimeSpan Duration, bool AutoReverse)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = From;
            doubleAnimation.To = To;
            doubleAnimation.Duration = Duration;
            doubleAnimation.AutoReverse = AutoReverse;
            Storyboard.SetTarget(doubleAnimation, element);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(property));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(doubleAnimation);
            storyboard.Begin(element);
        }

        public static void DoubleAnimation(FrameworkElement element, DependencyProperty property, double From, double To, TimeSpan Duration, TimeSpan BeginTime)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = From;
            doubleAnimation.To = To;
            doubleAnimation.Duration = Duration;
            Storyboard.SetTarget(doubleAnimation, element);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(property));
            Storyboard storyboard = new Storyboard();
            // BeginTime delays the start: a 1 s BeginTime with a 500 ms Duration ends 1.5 s after
            // the call.
            storyboard.BeginTime = BeginTime;
            storyboard.Children.Add(doubleAnimation);
            storyboard.Begin(element);
        }

        /// <summary>
        /// Animates the brush's Color in place, so every element painted with that brush changes
        /// with it. A frozen brush, such as one taken from Brushes, cannot be animated, and
        /// BeginAnimation throws.
        /// </summary>
        public static void ColorAnimation(Brush BrushProperty, SolidColorBrush from, SolidColorBrush to, TimeSpan duration, bool AuroReverse, RepeatBehavior repeatBehavior)
        {
            ColorAnimation colorAnimation = new ColorAnimation();
            // FromArgb copies the four channels into a new Color, so only each brush's color is
            // read, not its Opacity.
            colorAnimation.From = Color.FromArgb(from.Color.A, from.Color.R, from.Color.G, from.Color.B);
            colorAnimation.To = Color.FromArgb(to.Color.A, to.Color.R, to.Color.G, to.Color.B);
            colorAnimation.Duration = duration;
            colorAnimation.AutoReverse = AuroReverse;
            // Each repetition includes the reverse pass when AutoReverse is set, so Forever keeps
            // swinging between the two colors.
            colorAnimation.RepeatBehavior = repeatBehavior;
            BrushProperty.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        }
        public static void ColorAnimation(Brush BrushProperty, SolidColorBrush from, SolidColorBrush to, TimeSpan duration, bool AuroReverse)
        {
            ColorAnimation colorAnimation = new ColorAnimation();
            colorAnimation.From = Color.FromArgb(from.Color.A, from.Color.R, from.Color.G, from.Color.B);
            colorAnimation.To = Color.FromArgb(to.Color.A, to.Color.R, to.Color.G, to.Color.B);
            colorAnimation.Duration = duration;
            colorAnimation.AutoReverse = AuroReverse;
            BrushProperty.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        }
        public static void ColorAnimation(Brush BrushProperty, SolidColorBrush from, SolidColorBrush to, TimeSpan duration )
        {
            ColorAnimation colorAnimation = new ColorAnimation();
            colorAnimation.From = Color.FromArgb(from.Color.A, from.Color.R, from.Color.G, from.Color.B);
            colorAnimation.To = Color.FromArgb(to.Color.A, to.Color.R, to.Color.G, to.Color.B);
            colorAnimation.Duration = duration;
            BrushProperty.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        }
        public static void ColorAnimation(Brush BrushProperty, Color from, Color to, TimeSpan duration)
        {
            ColorAnimation colorAnimation = new ColorAnimation();
            colorAnimation.From = Color.FromArgb(from.A, from.R, from.G, from.B);
            colorAnimation.To = Color.FromArgb(to.A, to.R, to.G, to.B);
            colorAnimation.Duration = duration;
            BrushProperty.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        }
        /// <summary>
        /// Builds a brush animation from the element's current brush to a linear gradient from the
        /// from color to the to color at the given angle in degrees.
        /// </summary>
        public static void BrushAnimation(FrameworkElement element, DependencyProperty property, SolidColorBrush from, SolidColorBrush to , double angle, TimeSpan duration)
        {
            
            // From is the property's value at the moment of the call. The To gradient runs from
            // the from color to the to color at the angle in degrees, for example 90 for top to
            // bottom.
            BrushAnimationC brushAnimationC = new BrushAnimationC()
            {
                From = element.GetValue(property) as Brush,
                To = new LinearGradientBrush(from.Color, to.Color, angle),
                Duration = duration
            };
            Storyboard.SetTarget(brushAnimationC, element);
            Storyboard.SetTargetProperty(brushAnimationC, new PropertyPath(property));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(brushAnimationC);
            // With no containing object, Begin finds the element through the target that SetTarget
            // stored.
            storyboard.Begin();
        }
        /// <summary>
        /// Custom timeline that produces Brush values. WPF calls GetCurrentValue on each tick with
        /// the clock's progress from 0 to 1.
        /// </summary>
        public class BrushAnimationC : AnimationTimeline
        {
            public static readonly DependencyProperty FromProperty =
           DependencyProperty.Register("From", typeof(Brush), typeof(BrushAnimationC));

            public Brush From
            {
                get { return (Brush)GetValue(FromProperty); }
                set { SetValue(FromProperty, value); }
            }

            public static readonly DependencyProperty ToProperty =
                DependencyProperty.Register("To", typeof(Brush), typeof(BrushAnimationC));
            public Brush To
            {
                get { return (Brush)GetValue(ToProperty); }
                set { SetValue(ToProperty, value); }
            }

            public override Type TargetPropertyType
            {
                get { return typeof(Brush); }
            }

            public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
            {
                return GetCurrentValue(defaultOriginValue as Brush, defaultDestinationValue as Brush, animationClock);
            }

            public object GetCurrentValue(Brush defaultOriginValue, Brush defaultDestinationValue, AnimationClock animationClock)
            {
                if (!animationClock.CurrentProgress.HasValue)
                    return Brushes.Transparent;

                // From and To set on the timeline take precedence over the origin and destination
                // values that WPF passes in.
                defaultOriginValue = this.From ?? defaultOriginValue;
                defaultDestinationValue = this.To ?? defaultDestinationValue;

                // The ends return the brushes themselves, so a finished animation holds the exact
                // To gradient rather than a composite.
                if (animationClock.CurrentProgress.Value == 0)
                    return defaultOriginValue;
                else if (animationClock.CurrentProgress.Value == 1)
                    return defaultDestinationValue;

                // Between the ends, a 1-by-1 Border filled with the origin brush holds a child
                // Border with the destination brush at opacity equal to progress, and the
                // VisualBrush stretches this over the target. For example, at progress 0.25 the
                // gradient shows at 25% over the old brush. Each tick builds a new brush and two
                // Borders.
                return new VisualBrush
                {
                    Visual = new Border
                    {
                        Width = 1,
                        Height = 1,
                        Background = defaultOriginValue,
                        Child = new Border
                        {
                            Background = defaultDestinationValue,
                            Opacity = animationClock.CurrentProgress.Value
                        }
                    }
                };
            }

            /// <summary>
            /// Freezable calls this factory whenever it needs a fresh instance to copy the timeline
            /// into.
            /// </summary>
            protected override Freezable CreateInstanceCore()
            {
                return new BrushAnimationC();
            }
        }
        /// <summary>
        /// Returns a new Color with the brush's alpha, red, green and blue, the same conversion the
        /// ColorAnimation overloads write inline.
        /// </summary>
        private static Color BrushToDrawingColor(SolidColorBrush br)
        {
            return Color.FromArgb(br.Color.A, br.Color.R, br.Color.G, br.Color.B);
        }
    }
}
