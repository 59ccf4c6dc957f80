/*
 * Declares two awaitable rate prompts, neither taking arguments.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Services
{
    public interface IRateUsHandler
    {
        Task DoRateUsIfNeeded();

        Task TryRateUs();
    }
}
