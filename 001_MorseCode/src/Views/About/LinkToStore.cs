/*
 * Holds a store link's name, address and QR code image file name.
 */
namespace MorseCode.Views.About
{
    public class LinkToStore
    {
        public string Name { get; set; }

        public string Url { get; set; }

        public string QrCodeFileName { get; set; }
    }
}
