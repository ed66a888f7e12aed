// Stands in for Lottie.Forms' AnimationView and RepeatMode (package Com.Airbnb.Xamarin.Forms.Lottie).
// The plugin's platform renderer draws the animation; off a phone there is none, so the view holds the
// animation file and its play settings, where a host that shows the screen as text reads them.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>How an animation starts again when it reaches its end.</summary>
    public enum RepeatMode
    {
        /// <summary>Starts again from the beginning.</summary>
        Restart = 1,

        /// <summary>Plays backward, then forward again.</summary>
        Reverse = 2
    }

    /// <summary>A view that plays a Lottie animation.</summary>
    public class AnimationView : View
    {
        /// <summary>Backs <see cref="Animation"/>.</summary>
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(
            nameof(Animation), typeof(object), typeof(AnimationView), null);

        /// <summary>Backs <see cref="IsAnimating"/>.</summary>
        public static readonly BindableProperty IsAnimatingProperty = BindableProperty.Create(
            nameof(IsAnimating), typeof(bool), typeof(AnimationView), false);

        /// <summary>Backs <see cref="AutoPlay"/>.</summary>
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);

        /// <summary>Backs <see cref="RepeatMode"/>.</summary>
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(
            nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        /// <summary>The animation: the name of a Lottie JSON file among the app's assets.</summary>
        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Whether the animation is playing.</summary>
        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        /// <summary>Whether the animation starts as soon as it is loaded.</summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        /// <summary>How the animation starts again at its end.</summary>
        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }
    }
}
