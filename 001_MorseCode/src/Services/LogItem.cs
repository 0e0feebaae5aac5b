using Xamarin.Forms;

namespace MorseCode.Services
{
    /// <summary>
    /// One line of the in-memory log. Type: 'P' page, 'E' error, 'W' warning, 'I' info, 'D' debug.
    /// </summary>
    public class LogItem
    {
        public LogItem(char type, string text)
        {
            Type = type;
            Text = text;
        }

        public char Type { get; }

        public string Text { get; }

        public Color Color
        {
            get
            {
                switch (Type)
                {
                    case 'E': return Color.Red;
                    case 'W': return Color.Orange;
                    case 'P': return Color.CornflowerBlue;
                    case 'D': return Color.Gray;
                    default: return Color.Default;
                }
            }
        }
    }
}
