using System;
using System.Drawing;
using System.Text;

namespace Talvovik.Common.Utils
{
    public class StringUtils
    {
        /// <summary>
        /// Breaks the text into lines no wider than the given width in pixels, as measured with
        /// this Graphics and font. Every line, including the last, ends with a newline.
        /// </summary>
        public static string GetWordwrapped(string original, Graphics g, Font font, int width)
        {
            StringBuilder builder = new StringBuilder();
            string work = String.Empty;
            for (int i = 0; i < original.Length; i++)
            {
                char ch = original[i];
                // The text is measured again after each added character, so the cost grows roughly
                // with the square of each line's length.
                work += ch;

                // Here, check to see if the string is too long
                if (g.MeasureString(work, font).Width > width)
                {
                    // Backtrack until we get to a space if required
                    int backtrack = 0;
                    // Walks i back to the last space in the current line, but never past the
                    // line's first character.
                    while (ch != ' ' && backtrack < work.Length - 1)
                    {
                        backtrack++;
                        i--;
                        ch = original[i];
                    }

                    // No space on this line: break the word before the overflowing character
                    if (ch != ' ' && work.Length > 1)
                    {
                        // Moves i back to just before the overflowing character, so that character
                        // starts the next line.
                        i += backtrack - 1;
                        // A backtrack of 1 drops only the overflowing character from this line.
                        backtrack = 1;
                    }

                    // Append the string, and reset
                    string toAppend = work.Substring(0, work.Length - backtrack);
                    builder.AppendLine(toAppend);
                    work = String.Empty;
                }
            }

            // Append the rest if required
            if (!String.IsNullOrEmpty(work))
            {
                builder.AppendLine(work);
                work = String.Empty;
            }

            return builder.ToString();
        }
    }
}
