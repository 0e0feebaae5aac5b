/*
 * Builds a FormattedString from text with inline link tags, so the text can show clickable links.
 * The input is scanned once from left to right, and any text before a tag becomes a plain Span.
 * Each tag becomes a HyperlinkSpan, and the text after the last tag becomes a final Span. For
 * example, "see [link u]t[/link] end" gives "see ", a link titled "t" to "u", and " end".
 */
using System;
using MorseCode.Views;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    public class TextWithLinksConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = value as string;

            var formatted = new FormattedString();

            // The target type is checked before the empty-input case, so a wrong target throws
            // even when the text is null.
            if (!targetType.IsAssignableFrom(typeof(FormattedString)))
            {
                throw new ApplicationException("Target type must be FormattedString");
            }

            if (string.IsNullOrEmpty(str))
            {
                return formatted;
            }

            // currentPos marks the start of plain text not yet emitted, and pos is the scan
            // cursor.
            var currentPos = 0;
            for (var pos = 0; pos < str.Length;)
            {
                if (str.HasSubstringOnPosition("[link ", pos, StringComparison.Ordinal))
                {
                    if (currentPos < pos)
                    {
                        formatted.Spans.Add(new Span
                        {
                            Text = str.Substring(currentPos, pos - currentPos)
                        });
                    }

                    pos += "[link ".Length;

                    var linkUrlStart = pos;
                    var linkUrlEnd = linkUrlStart;
                    while (linkUrlEnd < str.Length && !str.HasSubstringOnPosition("]", linkUrlEnd, StringComparison.Ordinal)) linkUrlEnd += 1;

                    var linkTitleStart = Math.Min(linkUrlEnd + "]".Length, str.Length);
                    var linkTitleEnd = linkTitleStart;
                    while (linkTitleEnd < str.Length && !str.HasSubstringOnPosition("[/link]", linkTitleEnd, StringComparison.Ordinal)) linkTitleEnd += 1;

                    var url = str.Substring(linkUrlStart, linkUrlEnd - linkUrlStart);
                    var title = str.Substring(linkTitleStart, linkTitleEnd - linkTitleStart);

                    // A tag with an empty URL or an empty title adds no span, but the tag text is
                    // still consumed and left out of the output.
                    if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(title))
                    {
                        formatted.Spans.Add(new HyperlinkSpan
                        {
                            Text = title,
                            Url = url
                        });
                    }

                    // The cursor skips past "[/link]". An unclosed tag therefore pushes pos beyond
                    // the string's length, which ends the loop and drops any trailing text.
                    pos = linkTitleEnd + "[/link]".Length;

                    currentPos = pos;
                }
                else
                {
                    pos += 1;
                }
            }

            // Plain text that follows the last tag, or a whole string with no tags, becomes the
            // final Span.
            if (currentPos < str.Length)
            {
                formatted.Spans.Add(new Span
                {
                    Text = str.Substring(currentPos, str.Length - currentPos)
                });
            }

            return formatted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
