// Stand-in for Android.Graphics of Mono.Android: colours and the dummy preview texture of the legacy camera.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
        }
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName)
        {
        }
    }
}
