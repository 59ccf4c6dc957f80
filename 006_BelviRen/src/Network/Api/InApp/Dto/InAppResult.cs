namespace BelviRen.Network.Api.InApp.Dto
{
    /// <summary>
    /// What an in-app message's action handler tells the caller to do once it is done.
    /// </summary>
    public static class InAppResult
    {
        public enum Action
        {
            /// <summary>
            /// Go on with the next in-app message.
            /// </summary>
            Next
        }
    }
}
