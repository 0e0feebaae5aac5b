// Stand-in for Android.Graphics of Mono.Android: colours and the dummy preview texture of the legacy camera.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName)
        {
        }
    }
}
