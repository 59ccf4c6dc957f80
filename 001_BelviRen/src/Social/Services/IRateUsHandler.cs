/*
 * Pairs an asynchronous rate-us action with a synchronous needs-rating check.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Services
{
    public interface IRateUsHandler
    {
        Task DoRateUsIfNeeded();

        bool NeedToRate();
    }
}
