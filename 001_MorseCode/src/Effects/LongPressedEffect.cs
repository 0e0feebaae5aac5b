/*
 * Declares a Xamarin.Forms routing effect together with four attached bindable properties. On any
 * view they store a command and a parameter for a tap, and another command and parameter for a
 * long tap. The effect itself keeps no state. The static getters read each value back from the
 * view it was attached to, so code handling the gesture can fetch the matching command and its
 * parameter.
 */
#nullable enable
using System.Windows.Input;
using Xamarin.Forms;

namespace MorseCode.Effects
{
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// The id passed to the base must match the group and name under which a platform effect is
        /// exported, or Xamarin.Forms resolves no platform implementation for this effect.
        /// </summary>
        public LongPressedEffect()
            : base("MorseCode.LongPressedEffect")
        {
        }

        public static readonly BindableProperty TapCommandProperty = BindableProperty.CreateAttached(
            propertyName: "TapCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(LongPressedEffect),
            defaultValue: default(ICommand));

        public static ICommand GetTapCommand(BindableObject view)
        {
            // Returns null when nothing was attached, since the property's default value is null.
            return (ICommand)view.GetValue(TapCommandProperty);
        }

        public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.CreateAttached(
            propertyName: "TapCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(LongPressedEffect),
            defaultValue: default(object));

        public static object GetTapCommandParameter(BindableObject view)
        {
            return view.GetValue(TapCommandParameterProperty);
        }

        public static readonly BindableProperty LongTapCommandProperty = BindableProperty.CreateAttached(
            propertyName: "LongTapCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(LongPressedEffect),
            defaultValue: default(ICommand));

        public static ICommand GetLongTapCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(LongTapCommandProperty);
        }

        public static readonly BindableProperty LongTapCommandParameterProperty = BindableProperty.CreateAttached(
            propertyName: "LongTapCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(LongPressedEffect),
            defaultValue: default(object));

        public static object GetLongTapCommandParameter(BindableObject view)
        {
            return view.GetValue(LongTapCommandParameterProperty);
        }
    }
}
