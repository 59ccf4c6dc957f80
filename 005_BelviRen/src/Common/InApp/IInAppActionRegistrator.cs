/*
 * Registers one async handler per InAppAction, with an optional filter that defaults to null.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Network.Api.InApp.Dto;

namespace BelviRen.Common.InApp {
    public interface IInAppActionRegistrator
    {
        void Register(InAppAction actionType, Func<InAppMessage, Task<InAppResult.Action>> actionHandler, Func<bool> actionFilter = null);
    }
}
