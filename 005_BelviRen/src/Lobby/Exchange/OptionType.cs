/*
 * Exchange options, each with a lowercase Description key.
 */
using BelviRen.Network.Utils;

namespace BelviRen.Lobby.Exchange
{
    public enum OptionType
    {
        [Description("gems")]
        Gems,
        
        [Description("lives")]
        Lives       
    }
}
