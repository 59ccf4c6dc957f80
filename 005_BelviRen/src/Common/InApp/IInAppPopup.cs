/*
 * In-app popup contract. Show returns an IInAppPopup, which allows Show().GetAction().
 */
using System.Threading.Tasks;

namespace BelviRen.Common.InApp {
    public interface IInAppPopup {
        IInAppPopup Show();
        Task<InAppAction> GetAction();
    }
}
