/*
 * Android side of a Xamarin.Forms effect, registered under the name "MorseCode.LongPressedEffect",
 * that turns native taps and long presses into Forms commands. OnAttached subscribes both handlers
 * to the native view. Each handler reads a command and its parameter from the Forms element
 * through the LongPressedEffect accessors and executes the command. OnDetached removes the
 * handlers from the same view, and _attached keeps repeated attach or detach calls from
 * subscribing or unsubscribing twice.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using MorseCode.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LongPressedEffectDef = MorseCode.Effects.LongPressedEffect;

[assembly: ResolutionGroupName("MorseCode")]
[assembly: ExportEffect(typeof(PlatformLongPressedEffect), "LongPressedEffect")]

namespace MorseCode.Droid.Effects
{
    public class PlatformLongPressedEffect : PlatformEffect
    {
        /// <summary>
        /// Set after subscribing and cleared after unsubscribing, so each handler is attached at
        /// most once per effect instance.
        /// </summary>
        bool _attached;
        public static void Initialize()
        {
        }

        protected override void OnAttached()
        {
            if (!_attached)
            {
                // When the element has no separate native control, the handlers go on the
                // Container view instead.
                if (Control != null)
                {
                    Control.Clickable = true;
                    Control.Click += Control_ShortClick;
                    Control.LongClickable = true;
                    Control.LongClick += Control_LongClick;
                }
                else
                {
                    Container.Clickable = true;
                    Container.Click += Control_ShortClick;
                    Container.LongClickable = true;
                    Container.LongClick += Control_LongClick;
                }

                _attached = true;
            }
        }

        /// <summary>
        /// Runs the command stored on the Forms element, passing its stored parameter; if no
        /// command is set, the null-conditional call does nothing.
        /// </summary>
        private void Control_ShortClick(object sender, EventArgs e)
        {
            Console.WriteLine("Invoking short click command");
            ICommand tapCommand = LongPressedEffectDef.GetTapCommand(Element);
            object tapCommandParameter = LongPressedEffectDef.GetTapCommandParameter(Element);
            tapCommand?.Execute(tapCommandParameter);
        }

        /// <summary>
        /// Same lookup as the tap handler, but it reads the long-tap command and parameter.
        /// </summary>
        private void Control_LongClick(object sender, Android.Views.View.LongClickEventArgs e)
        {
            Console.WriteLine("Invoking long click command");
            ICommand longTapCommand = LongPressedEffectDef.GetLongTapCommand(Element);
            object longTapCommandParameter = LongPressedEffectDef.GetLongTapCommandParameter(Element);
            longTapCommand?.Execute(longTapCommandParameter);
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                // Chooses Control or Container by the same test as OnAttached, so the handlers
                // come off the view they were added to.
                if (Control != null)
                {
                    Control.Clickable = true;
                    Control.Click -= Control_ShortClick;
                    Control.LongClickable = true;
                    Control.LongClick -= Control_LongClick;
                }
                else
                {
                    Container.Clickable = true;
                    Container.Click -= Control_ShortClick;
                    Container.LongClickable = true;
                    Container.LongClick -= Control_LongClick;
                }

                _attached = false;
            }
        }
    }
}
