using System.Windows;
using System.Windows.Controls;

namespace DalroZo
{
    /// <summary>
    /// A start/stop button: each click flips IsStart. Its theme template shows a play glyph while
    /// IsStart is false and a stop glyph while it is true.
    /// </summary>
    public class PlayButton : Button
    {
        /// <summary>
        /// Bubbles from the button after every change of IsStart, whether a click, code or a
        /// binding made it.
        /// </summary>
        public static readonly RoutedEvent
               IsStartChangedEvent = EventManager.RegisterRoutedEvent("IsStartChanged", RoutingStrategy.Bubble,
               typeof(RoutedEventHandler), typeof(PlayButton));
        /// <summary>
        /// Binds two-way by default, like ToggleButton.IsChecked, so a click reaches a bound source.
        /// </summary>
        public static readonly DependencyProperty
               IsStartProperty = DependencyProperty.Register("IsStart", typeof(bool),
               typeof(PlayButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
               (sender, e) => ((PlayButton)sender).RaiseEvent(new RoutedEventArgs(IsStartChangedEvent, sender))));

        public bool IsStart
        {
            get
            {
                return ((bool)GetValue(IsStartProperty));
            }
            set
            {
                SetValue(IsStartProperty, value);
            }
        }

        public event RoutedEventHandler IsStartChanged
        {
            add
            {
                AddHandler(IsStartChangedEvent, value);
            }
            remove
            {
                RemoveHandler(IsStartChangedEvent, value);
            }
        }

        /// <summary>
        /// Flips IsStart before Click and Command run, so their handlers see the new state.
        /// SetCurrentValue keeps a binding on IsStart in place.
        /// </summary>
        protected override void OnClick()
        {
            SetCurrentValue(IsStartProperty, !IsStart);
            base.OnClick();
        }

        /// <summary>
        /// Makes the button look up the style keyed by its own type rather than the Button style.
        /// </summary>
        static PlayButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlayButton), new FrameworkPropertyMetadata(typeof(PlayButton)));
        }
    }
}
