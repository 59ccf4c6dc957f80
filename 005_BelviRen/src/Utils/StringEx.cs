/*
 * String extension helpers: a UTF-8 stream wrapper, detection and reordering of Hebrew/Arabic
 * text, a short display form of a name, and swapping three characters with percent escapes in
 * Base64 text. ReversHebrew uses IsArabicSymbol and IsSymbol to find right-to-left runs and
 * ReverseString to flip each run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BelviRen.Utils
{
    public static class StringEx
    {
        /// <summary>
        /// The string's UTF-8 bytes in a stream positioned at the start.
        /// </summary>
        public static MemoryStream AsMemoryStream(this string value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Only the first and last characters are tested, so right-to-left text in the middle alone
        /// gives false; an empty string gives false.
        /// </summary>
        public static bool CheckArabicAndHebrew(this string line)
        {
            if (line.Length > 0)
            {
                char begSymbol = line[line.Length - 1];

                char endSymbol = line[0];

                if (IsArabicSymbol(endSymbol) || IsArabicSymbol(begSymbol))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the first space-separated word plus the initial of the second, so "John Smith"
        /// becomes "John S."; with a double space the second word is empty and only "John" remains.
        /// </summary>
        public static string GetShortUserName(this string sourceName)
        {
            var shortName = sourceName;
            if (string.IsNullOrEmpty(sourceName))
            {
                return shortName;
            }

            var names = sourceName.Split(' ');
            if (names.Length >= 1)
            {
                shortName = names[0];
                if (names.Length >= 2 && names[1].Length > 0)
                {
                    shortName = shortName + " " + names[1][0] + ".";
                }
            }

            return shortName;
        }

        /// <summary>
        /// Collects each right-to-left run, together with inner spaces followed by another
        /// right-to-left letter and trailing punctuation or digits, then writes it reversed; for
        /// "ab XY." with X and Y Hebrew it returns "ab .YX".
        /// </summary>
        public static string ReversHebrew(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var IsHebrew = false;
                var heb_text = string.Empty;
                var ch = text.ToCharArray();
                text = string.Empty;
                for (int i = 0; i < ch.Length; i++)
                    if (IsArabicSymbol(ch[i]))
                    {
                        heb_text += ch[i];
                        IsHebrew = true;
                    }
                    else if ((i != 0) && (i < ch.Length - 1) && IsHebrew && (ch[i] == ' ') && (IsArabicSymbol(ch[i + 1])))
                    {
                        heb_text += ch[i];
                    }
                    else if ((i != 0) && IsHebrew && IsSymbol(ch[i]))
                    {
                        heb_text += ch[i];
                    }
                    else
                    {
                        // A character that ends a run is appended after the reversed run, keeping
                        // its position.
                        text = text + StringEx.ReverseString(heb_text) + ch[i];
                        IsHebrew = false;
                        heb_text = string.Empty;
                    }
                text += StringEx.ReverseString(heb_text);
            }
            return text;
        }

        /// <summary>
        /// The bounds are exclusive, so this accepts code points 1426 to 1789, which fall inside
        /// the Hebrew and Arabic Unicode blocks.
        /// </summary>
        private static bool IsArabicSymbol(char symbol)
        {
            if ((symbol > 1425) && (symbol < 1790))
                return true;
            else
                return false;
        }

        public static string ReverseString(string s)
        {
            var charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Covers ASCII punctuation and also the digits, which lie in 0x30 to 0x39.
        /// </summary>
        private static bool IsSymbol(char symbol)
        {
            return ((symbol >= 0x21) && (symbol <= 0x40) || (symbol >= 0x5B) && (symbol <= 0x60) || (symbol >= 0x7B) && (symbol <= 0x7E));
        }

        public static string UnescapeBase64(this string value)
        {
            return value
                .Replace("%2B", "+")
                .Replace("%2F", "/")
                .Replace("%5C", "\\");
        }

        public static string EscapeBase64(this string value)
        {
            return value
                .Replace("+", "%2B")
                .Replace("/", "%2F")
                .Replace("\\", "%5C");
        }
    }
}
