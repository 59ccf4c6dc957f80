/*
 * Process-wide static flags, plus one target object, for debug drawing and for turning off
 * rendering features.
 */
using Pulse.Components;
namespace Pulse.Dev
{
    public static class DebugOptions
    {
        public static bool DrawBounds;
        public static bool DrawTouchArea;
        public static bool DisableEffectProgram;
        public static bool DisableBatchState;
        public static object TargetObject;
        public static bool MarkTransformedSprites;
        public static bool MarkTransformedText;
    }
}
