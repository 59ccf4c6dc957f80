/*
 * Five uppercase token strings, each starting with $.
 */
namespace BelviRen.Social.Services
{
    public static class Variables
    {
        public const string Root = "$ROOT";

        public const string Settings = "$SETTINGS";

        public const string Icons = "$ICONS";

        public const string Cache = "$CACHE";

        public const string Logs = "$LOGS";
    }
}
