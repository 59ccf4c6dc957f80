/*
 * Asynchronously sends a single CrashModel report from the analytics models namespace.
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
