/*
 * In-app message service: refresh the list, show messages through the given screen, loading and
 * operation helpers, and restart the queue.
 */
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common.InApp {
    public interface IInAppService {
        Task UpdateList();
        Task ShowInApps(IScreenShower screenShower, ILoadingScreen loadingShower, IAsyncOperation operationInsideFlow);
        Task RestartInAppQueueIfNeeded();
    }
}
