// Stand-in for Xamarin.Essentials.Vibration and Flashlight: the vibrator and the torch print what they do;
// the torch needs the flashlight permission, as on the phone.
using System;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate(double duration)
        {
            Phone.Print($"[vibrate] {duration:0} ms");
        }

        public static void Vibrate(TimeSpan duration)
        {
            Vibrate(duration.TotalMilliseconds);
        }

        public static void Cancel()
        {
            Phone.Print("[vibrate] cancel");
        }
    }

    public static class Flashlight
    {
        public static Task TurnOnAsync() => SwitchAsync("on");

        public static Task TurnOffAsync() => SwitchAsync("off");

        private static async Task SwitchAsync(string state)
        {
            if (await Permissions.RequestAsync<Permissions.Flashlight>() != PermissionStatus.Granted)
            {
                throw new PermissionException("Flashlight permission was not granted.");
            }
            Phone.Print("[torch] " + state);
        }
    }
}
