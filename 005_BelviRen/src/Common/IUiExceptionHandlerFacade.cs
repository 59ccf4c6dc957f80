/*
 * Wraps asynchronous work given as task factories, so the facade decides when the work is started.
 */
using System.Threading.Tasks;
using BelviRen.Social;

namespace BelviRen.Common
{
    public interface IUIExceptionHandlerFacade
    {
        Task ConnectionLostPopup(System.Func<Task> taskFactory);
        Task<MessageSentResult> MessagesHandler(System.Func<Task<MessageSentResult>> taskFactory);
    }
}
