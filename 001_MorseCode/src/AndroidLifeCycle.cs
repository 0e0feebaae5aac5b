using System;

namespace MorseCode
{
    /// <summary>
    /// Pause and resume of the Android activity, raised by the Android head.
    /// </summary>
    public static class AndroidLifeCycle
    {
        public static event EventHandler OnPause;

        public static event EventHandler OnResume;

        public static void RaiseOnPause(object sender) => OnPause?.Invoke(sender, EventArgs.Empty);

        public static void RaiseOnResume(object sender) => OnResume?.Invoke(sender, EventArgs.Empty);
    }
}
