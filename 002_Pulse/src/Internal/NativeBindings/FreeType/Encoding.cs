/*
 * FreeType encoding tags, each made of four ASCII characters packed into an int with the first
 * character in bits 24 to 31 and the last in bits 0 to 7. Every first character is below 0x80, so
 * no value sets the sign bit and all of them stay positive. ENCODING_NONE is the only zero value.
 */
using System.Text;

namespace Pulse.Internal.NativeBindings.FreeType
{
    public enum Encoding
    {
        ENCODING_NONE = 0,
        ENCODING_MS_SYMBOL = (((int)('s')) << 24) | (((int)('y')) << 16) | (((int)('m')) << 8) | ((int)'b'),
        /// <summary>
        /// Worked example: 'u', 'n', 'i' and 'c' are 0x75, 0x6E, 0x69 and 0x63, so this value is
        /// 0x756E6963.
        /// </summary>
        ENCODING_UNICODE = (((int)('u')) << 24) | (((int)('n')) << 16) | (((int)('i')) << 8) | ((int)'c'),
        ENCODING_SJIS = (((int)('s')) << 24) | (((int)('j')) << 16) | (((int)('i')) << 8) | ((int)'s'),
        /// <summary>
        /// The last two characters are spaces (0x20), which fill the unused places.
        /// </summary>
        ENCODING_GB2312 = (((int)('g')) << 24) | (((int)('b')) << 16) | (((int)(' ')) << 8) | ((int)' '),
        ENCODING_BIG5 = (((int)('b')) << 24) | (((int)('i')) << 16) | (((int)('g')) << 8) | ((int)'5'),
        ENCODING_WANSUNG = (((int)('w')) << 24) | (((int)('a')) << 16) | (((int)('n')) << 8) | ((int)'s'),
        ENCODING_JOHAB = (((int)('j')) << 24) | (((int)('o')) << 16) | (((int)('h')) << 8) | ((int)'a'),
        /// <summary>
        /// The MS_ names are aliases that share the exact values of the tags above, so they cannot
        /// be told apart at run time.
        /// </summary>
        ENCODING_MS_SJIS = ENCODING_SJIS,
        ENCODING_MS_GB2312 = ENCODING_GB2312,
        ENCODING_MS_BIG5 = ENCODING_BIG5,
        ENCODING_MS_WANSUNG = ENCODING_WANSUNG,
        ENCODING_MS_JOHAB = ENCODING_JOHAB,
        ENCODING_ADOBE_STANDARD = (((int)('A')) << 24) | (((int)('D')) << 16) | (((int)('O')) << 8) | ((int)'B'),
        ENCODING_ADOBE_EXPERT = (((int)('A')) << 24) | (((int)('D')) << 16) | (((int)('B')) << 8) | ((int)'E'),
        ENCODING_ADOBE_CUSTOM = (((int)('A')) << 24) | (((int)('D')) << 16) | (((int)('B')) << 8) | ((int)'C'),
        ENCODING_ADOBE_LATIN_1 = (((int)('l')) << 24) | (((int)('a')) << 16) | (((int)('t')) << 8) | ((int)'1'),
        ENCODING_OLD_LATIN_2 = (((int)('l')) << 24) | (((int)('a')) << 16) | (((int)('t')) << 8) | ((int)'2'),
        ENCODING_APPLE_ROMAN = (((int)('a')) << 24) | (((int)('r')) << 16) | (((int)('m')) << 8) | ((int)'n'),
    }
}
