/*
 * Supported languages, each tagged with its code ("en" or "ru") in a Description attribute.
 */
using BelviRen.Network.Utils;

namespace BelviRen.Common
{
    public enum Language
    {
        [DescriptionAttribute("en")]
        English,

        [DescriptionAttribute("ru")]
        Russian
    }
}
