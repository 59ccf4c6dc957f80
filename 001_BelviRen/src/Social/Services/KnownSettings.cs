/*
 * Holds string constants: two known setting names whose values equal their identifiers, and five
 * dollar-prefixed variable tokens kept in a separate class.
 */
namespace BelviRen.Social.Services
{
    public static class KnownSettings
    {
        public const string Downloads = "Downloads";
        public const string Authorization = "Authorization";
    }

    public static class Variables
    {
        public const string Root = "$ROOT";
        public const string Settings = "$SETTINGS";
        public const string Icons = "$ICONS";
        public const string Cache = "$CACHE";
        public const string Logs = "$LOGS";
    }
}
