/*
 * Static relay that lets platform code publish key events and shared code subscribe to them
 * without either side referencing the other. Each Send method raises its event only when it has
 * subscribers and passes the sender and arguments through unchanged.
 */
using System;

namespace MorseCode
{
    public static class KeyboardController
    {
        public static event EventHandler<KeyEventArgs> KeyPressed;
        public static event EventHandler<KeyEventArgs> KeyDown;
        public static event EventHandler<KeyEventArgs> KeyUp;

        public static void SendKeyPressed(object sender, KeyEventArgs e)
        {
            KeyPressed?.Invoke(sender, e);
        }

        public static void SendKeyDown(object sender, KeyEventArgs e)
        {
            KeyDown?.Invoke(sender, e);
        }

        public static void SendKeyUp(object sender, KeyEventArgs e)
        {
            KeyUp?.Invoke(sender, e);
        }
    }

    public class KeyEventArgs : EventArgs
    {
        public char KeyCode { get; set; }

        public string KeyAsString
        {
            get { return KeyCode.ToString(); }
        }
    }
}
