using Pulse;
using BelviRen.Social.Operations;

namespace BelviRen.Common
{
    /// <summary>
    /// Awaiting SwitchContext.To(game) resumes the method on the game thread.
    /// </summary>
    public static class SwitchContext
    {
        public static BelviRen.Social.Operations.SwitchContext.ContextAwaiter To(Game game)
        {
            return game.Platform.GameThreadEnvironment.GetAwaiter();
        }
    }
}
