// Stand-in for Xamarin.CommunityToolkit.Effects.TouchEffect (package not served here): the attached
// properties the XAML sets; a tap on the element runs Command.
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: OnCommandChanged);

        /// <summary>
        /// Nothing reads NativeAnimation here, so taps give no feedback; in the toolkit, true turns
        /// on native touch animation.
        /// </summary>
        public static readonly BindableProperty NativeAnimationProperty =
            BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);

        public static bool GetNativeAnimation(BindableObject bindable) => (bool)bindable.GetValue(NativeAnimationProperty);

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view)
            {
                TapRecognizers.GetValue(view, AddTapRecognizer);
            }
        }

        private static readonly ConditionalWeakTable<View, TapGestureRecognizer> TapRecognizers =
            new ConditionalWeakTable<View, TapGestureRecognizer>();

        private static TapGestureRecognizer AddTapRecognizer(View view)
        {
            var recognizer = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    var command = GetCommand(view);
                    // Runs with a null parameter; the toolkit passes its CommandParameter.
                    if (command?.CanExecute(null) == true)
                    {
                        command.Execute(null);
                    }
                }),
            };
            view.GestureRecognizers.Add(recognizer);
            return recognizer;
        }
    }
}
