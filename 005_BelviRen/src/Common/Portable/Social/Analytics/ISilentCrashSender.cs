/*
 * Sends one CrashModel asynchronously. The returned Task carries no result.
 */
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics.Models;

namespace BelviRen.Common.Portable.Social.Analytics
{
    public interface ISilentCrashSender
    {
        Task SendCrash(CrashModel crashModel);
    }
}
