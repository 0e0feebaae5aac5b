/*
 * Calls the protected VisualElement.InvalidateMeasure on any element by finding the method through
 * reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace MorseCode
{
    public static class ControlsHelper
    {
        public static void InvalidateMeasure(this Xamarin.Forms.VisualElement control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            // this must be called with reflection as InvalidateMeasure is protected
            var method = typeof(VisualElement).GetTypeInfo().DeclaredMethods
                .FirstOrDefault(x => x.Name == "InvalidateMeasure");

            // If no method with that name is found, the call does nothing; only a null control
            // throws.
            if (method != null)
            {
                method.Invoke(control, null);
            }
        }
    }
}
