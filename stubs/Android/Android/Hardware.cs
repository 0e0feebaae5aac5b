// Stand-in for Android.Hardware (legacy Camera) and Android.Hardware.Camera2 of Mono.Android: one back camera
// with a flash unit; the torch prints "[torch] on|off" whenever it changes.
using System;
using Android.Graphics;
using Android.StandIn;

namespace Android.Hardware
{
    internal static class Torch
    {
        private static bool isOn;

        public static void Set(bool on)
        {
            lock (typeof(Torch))
            {
                if (on == isOn)
                    return;
                isOn = on;
                Phone.Print(on ? "[torch] on" : "[torch] off");
            }
        }
    }

    [Obsolete]
    public class Camera : Java.Lang.Object
    {
        private Parameters parameters = new Parameters();

        /// <summary>
        /// Never fails, even while a camera is already open, where Android throws a
        /// RuntimeException.
        /// </summary>
        public static Camera Open() => new Camera();

        public void SetPreviewTexture(SurfaceTexture surfaceTexture) { }

        public Parameters GetParameters() => new Parameters { FlashMode = parameters.FlashMode };

        public void SetParameters(Parameters newParameters)
        {
            parameters = newParameters;
            Torch.Set(parameters.FlashMode == Parameters.FlashModeTorch);
        }

        public void StartPreview() { }

        public void StopPreview() { }

        public void Release() => Torch.Set(false);

        public class Parameters : Java.Lang.Object
        {
            public const string FlashModeTorch = "torch";
            public const string FlashModeOff = "off";

            public string FlashMode { get; set; } = FlashModeOff;
        }
    }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
        internal static CameraManager Instance { get; } = new CameraManager();

        public string[] GetCameraIdList() => new[] { "0" };

        public CameraCharacteristics GetCameraCharacteristics(string cameraId) => new CameraCharacteristics();

        /// <summary>
        /// The camera id is ignored and the single torch is switched; Android throws
        /// IllegalArgumentException for an unknown id.
        /// </summary>
        public void SetTorchMode(string cameraId, bool enabled) => Torch.Set(enabled);
    }

    public class CameraCharacteristics : Java.Lang.Object
    {
        public static Key FlashInfoAvailable { get; } = new Key();

        public Java.Lang.Object Get(Key key) => key == FlashInfoAvailable ? Java.Lang.Boolean.True : null;

        public class Key : Java.Lang.Object
        {
        }
    }
}
