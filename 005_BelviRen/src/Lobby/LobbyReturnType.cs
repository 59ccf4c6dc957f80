namespace BelviRen.Lobby
{
    /// <summary>
    /// What the lobby shows on the return from a race: the onboarding step, 0 for none. The stage
    /// controller's callers and the lobby carry it as a plain int, so it converts both ways.
    /// </summary>
    public struct LobbyReturnType
    {
        private readonly int _onboarding;

        private LobbyReturnType(int onboarding)
        {
            _onboarding = onboarding;
        }

        public static implicit operator LobbyReturnType(int onboarding)
        {
            return new LobbyReturnType(onboarding);
        }

        public static implicit operator int(LobbyReturnType returnType)
        {
            return returnType._onboarding;
        }
    }
}
