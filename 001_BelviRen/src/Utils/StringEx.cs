/*
 * String helpers for right-to-left text and for base64 escaping. CheckArabicAndHebrew and
 * ReversHebrew use IsArabicSymbol to find characters in the Hebrew and Arabic code point range.
 * ReversHebrew reverses each run of such characters in place through ReverseString, using IsSymbol
 * to extend runs, and leaves all other text in its original order. EscapeBase64 and UnescapeBase64
 * percent-encode and percent-decode three characters.
 */
using System;

namespace BelviRen.Utils
{
    public static class StringEx
    {
        public static bool CheckArabicAndHebrew(this string line)
        {
            // Only the first and last characters are checked. The string must not be null, and an
            // empty string returns false.
            if (line.Length > 0)
            {
                char first = line[line.Length - 1];
                char last = line[0];

                if (IsArabicSymbol(last) || IsArabicSymbol(first))
                {
                    return true;
                }
            }
            return false;
        }
        
        public static string ReversHebrew(this string text)
        {
            // Null or empty input is returned as is.
            if (!string.IsNullOrEmpty(text))
            {
                bool hebrewState = false;
                string hebrewText = string.Empty;

                char[] txt = text.ToCharArray();

                text = string.Empty;

                // Trace with A and B as right-to-left letters: "x AB y" copies "x " unchanged and
                // collects "AB". The space before y ends the run, so "BA " is appended, then "y",
                // giving "x BA y".
                for (int i = 0; i < txt.Length; i++)
                {
                    if (IsArabicSymbol(txt[i]))
                    {
                        hebrewText += txt[i];
                        hebrewState = true;
                        continue;
                    }
                    else if (i != 0 && i < txt.Length - 1 && hebrewState != false && txt[i] == ' ' && IsArabicSymbol(txt[i + 1]))
                    {
                        hebrewText += txt[i];
                        continue;
                    }
                    else if (i != 0 && hebrewState != false && IsSymbol(txt[i]))
                    {
                        hebrewText += txt[i];
                        continue;
                    }

                    text += ReverseString(hebrewText) + txt[i];
                    hebrewState = false;
                    hebrewText = string.Empty;
                }

                // Flushes a run that reaches the end of the string.
                text += ReverseString(hebrewText);
            }

            return text;
        }

        /// <summary>
        /// Both bounds are exclusive.
        /// </summary>
        private static bool IsArabicSymbol(char symbol)
        {
            // Hebrew || Arabic
            if (symbol > 0x591 && symbol < 0x6FE)
            {
                return true;
            }

            return false;
        }

        public static string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        private static bool IsSymbol(char symbol)
        {
            // Accepts ASCII 0x21 to 0x40, 0x5B to 0x60 and 0x7B to 0x7E: digits and printable
            // non-letters, excluding space.
            if ((symbol > 0x20 && symbol <= 0x40) ||
                (symbol >= 0x5B && symbol <= 0x60) ||
                (symbol >= 0x7B && symbol < 0x7F))
            {
                return true;
            }

            return false;
        }

        public static string UnescapeBase64(this string value)
        {
            // Matching is case-sensitive, so only the upper-case sequences are decoded; "a%2Bb"
            // becomes "a+b".
            return value.Replace("%2B", "+").Replace("%2F", "/").Replace("%5C", @"\");
        }

        public static string EscapeBase64(this string value)
        {
            // None of the inserted sequences contains +, / or \, so the order of replacements
            // cannot escape twice; "a+b/c" becomes "a%2Bb%2Fc".
            return value.Replace("+", "%2B").Replace("/", "%2F").Replace(@"\", "%5C");
        }
    }
}
