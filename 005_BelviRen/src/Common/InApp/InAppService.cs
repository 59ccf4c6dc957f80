/*
 * The message list, the pending queue and the set of shown ids are all guarded by locking the
 * queue. Handlers are guarded by locking their own dictionary. UpdateList and
 * RestartInAppQueueIfNeeded refill the queue. ShowInApps drains it on the caller's flow, and
 * entries dropped there return only at the next refill. The profile's race counter links the two:
 * a flow that shows something resets it, and each finished race raises it toward the configured
 * threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MetroLog;
using Pulse.Scene;
using BelviRen.Common.Downloading.Loaders;
using BelviRen.Common.Utils;
using BelviRen.Network.Api.InApp;
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;

namespace BelviRen.Common.InApp
{
    /// <summary>
    /// Keeps the server's in-app messages and the queue of those still to show. A flow shows the
    /// queued messages that are current and loaded, one popup at a time, runs the handler of the
    /// action the player picked, then the operation handed in.
    /// </summary>
    public class InAppService : IInAppService, IInAppActionRegistrator, IFlowRunner
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("InAppService");

        private readonly InAppApiService _inAppApi;
        private readonly ISessionHolder _sessionHolder;
        private readonly IInAppResourceLoader _resourceLoader;
        private readonly ICoordinateSystemInfoProvider _coordinateSystemInfoProvider;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly ConfigProvider _configProvider;
        private readonly Func<IScreenShower, ILoadingScreen, Node, InAppAction, IInAppPopup> _createPopup;
        /// <summary>
        /// Maps each action to its handler and optional skip filter; reads and writes lock the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<InAppAction, Tuple<Func<InAppMessage, Task<InAppResult.Action>>, Func<bool>>> _handlers = new Dictionary<InAppAction, Tuple<Func<InAppMessage, Task<InAppResult.Action>>, Func<bool>>>();
        private readonly Queue<InAppMessage> _queue = new Queue<InAppMessage>();
        /// <summary>
        /// Ids of shown messages, which survive UpdateList so a refreshed list does not show them
        /// again; only RestartInAppQueueIfNeeded clears them.
        /// </summary>
        private readonly HashSet<int?> _shownIds = new HashSet<int?>();
        /// <summary>
        /// Replaced whole under the queue lock, never changed in place.
        /// </summary>
        private List<InAppMessage> _messages = new List<InAppMessage>();

        public InAppService(InAppApiService inAppApi, ISessionHolder sessionHolder, IInAppResourceLoader resourceLoader,
            ICoordinateSystemInfoProvider coordinateSystemInfoProvider, IUserInfoHolder userInfoHolder, ConfigProvider configProvider,
            Func<IScreenShower, ILoadingScreen, Node, InAppAction, IInAppPopup> createPopup)
        {
            _inAppApi = inAppApi;
            _sessionHolder = sessionHolder;
            _resourceLoader = resourceLoader;
            _coordinateSystemInfoProvider = coordinateSystemInfoProvider;
            _userInfoHolder = userInfoHolder;
            _configProvider = configProvider;
            _createPopup = createPopup;
        }

        /// <summary>
        /// Set only by ShowInApps; a call made while a flow runs returns at once and does not run
        /// its own operation.
        /// </summary>
        public bool IsFlowRunning { get; private set; }

        /// <summary>
        /// A later registration for the same action replaces the earlier one. The filter, when
        /// given, skips the message while it returns true.
        /// </summary>
        public void Register(InAppAction actionType, Func<InAppMessage, Task<InAppResult.Action>> actionHandler, Func<bool> actionFilter = null)
        {
            lock (_handlers)
            {
                _handlers[actionType] = Tuple.Create(actionHandler, actionFilter);
            }
        }

        /// <summary>
        /// Replaces the list with the server's, starts loading each message's resource and drops
        /// the cached ones of messages no longer listed. Listed messages not shown yet are queued.
        /// </summary>
        public async Task UpdateList()
        {
            var response = await _inAppApi.ListInApps(new InAppMessageListRequest
            {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                Resolution = _coordinateSystemInfoProvider.CoordinateSystemHeight.ToString()
            }).ConfigureAwait(false);

            // A null response or list counts as empty, which clears the queue and passes an empty
            // list to the cache cleanup.
            var messages = response != null && response.List != null ? response.List : new List<InAppMessage>();
            lock (_queue)
            {
                _messages = messages;
                _queue.Clear();
                // With listed ids 1, 2, 3 and shown ids {2}, the queue becomes 1 then 3.
                foreach (var message in messages.Where(message => !_shownIds.Contains(message.Id)))
                {
                    _queue.Enqueue(message);
                }
            }

            // Cache cleanup and loading start run outside the lock, after the queue is already
            // rebuilt.
            _resourceLoader.CleanupCache(messages);
            foreach (var message in messages)
            {
                _resourceLoader.StartLoadingResource(message);
            }
        }

        public async Task ShowInApps(IScreenShower screenShower, ILoadingScreen loadingShower, IAsyncOperation operationInsideFlow)
        {
            if (IsFlowRunning)
            {
                return;
            }
            IsFlowRunning = true;
            var shown = false;
            try
            {
                InAppMessage message;
                while ((message = NextMessage()) != null)
                {
                    // The message's action text is mapped to an enum value through its
                    // description.
                    var action = EnumEx.GetValueFromDescription<InAppAction>(message.Action);
                    var handler = GetHandler(action);
                    // A skipped message is already dequeued and is not marked shown, so it stays
                    // out until the next UpdateList or restart.
                    if (!IsCurrent(message) || (handler != null && handler.Item2 != null && handler.Item2()))
                    {
                        continue;
                    }
                    // When the resource is not ready, loading is started again and the message is
                    // left for a later refill.
                    var node = _resourceLoader.IsLoaded(message) ? _resourceLoader.CreatePopupNode(message) : null;
                    if (node == null)
                    {
                        _resourceLoader.StartLoadingResource(message);
                        continue;
                    }

                    shown = true;
                    lock (_queue)
                    {
                        // Marked shown before the popup opens, so a popup or handler that throws
                        // does not bring it back on the next UpdateList.
                        _shownIds.Add(message.Id);
                    }
                    // Not awaited; the report runs alongside the popup and logs its own failures.
                    TrackLastSeen(message);
                    loadingShower.ShowLoadingScreen();
                    // The handler runs only if the player picked an action other than None and a
                    // handler is registered; its returned action is not used here.
                    var picked = await _createPopup(screenShower, loadingShower, node, action).Show().GetAction();
                    if (picked != InAppAction.None && handler != null)
                    {
                        await handler.Item1(message);
                    }
                }

                // Runs once the queue is empty. It sits inside the try, so the loading screen is
                // hidden and the flag cleared even if it throws.
                await operationInsideFlow.Execute();
            }
            finally
            {
                loadingShower.HideLoadingScreen();
                if (shown)
                {
                    // A round of in-apps was seen, so the count of races before the next starts
                    // again.
                    _userInfoHolder.Profile.RacesBeforeInapp = 0;
                    // In the finally block, so the counter resets even when the flow ends in an
                    // exception after a popup was shown.
                    _userInfoHolder.SaveProfile();
                }
                IsFlowRunning = false;
            }
        }

        /// <summary>
        /// Counts a finished race; once the game config's number of races is reached, every listed
        /// message is queued again.
        /// </summary>
        public Task RestartInAppQueueIfNeeded()
        {
            var profile = _userInfoHolder.Profile;
            profile.RacesBeforeInapp += 1;
            _userInfoHolder.SaveProfile();

            // Read on every call, and a missing value means the queue is never refilled here. With
            // threshold 3, the third race after a reset refills the queue. Later races keep
            // refilling it until a flow shows something again.
            var threshold = _configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription()).InAppShowAfterNumberOfRaces;
            if (threshold.HasValue && profile.RacesBeforeInapp >= threshold.Value)
            {
                lock (_queue)
                {
                    _queue.Clear();
                    _shownIds.Clear();
                    foreach (var message in _messages)
                    {
                        _queue.Enqueue(message);
                    }
                }
            }
            // Runs synchronously and returns an already completed task.
            return Task.FromResult(VoidType.Value);
        }

        private InAppMessage NextMessage()
        {
            lock (_queue)
            {
                // Null marks an empty queue and ends the ShowInApps loop.
                return _queue.Count > 0 ? _queue.Dequeue() : null;
            }
        }

        private Tuple<Func<InAppMessage, Task<InAppResult.Action>>, Func<bool>> GetHandler(InAppAction action)
        {
            lock (_handlers)
            {
                Tuple<Func<InAppMessage, Task<InAppResult.Action>>, Func<bool>> handler;
                return _handlers.TryGetValue(action, out handler) ? handler : null;
            }
        }

        /// <summary>
        /// The window is in UTC milliseconds, or in the device's local clock when the message asks
        /// for the client's time zone; a missing bound leaves that side open.
        /// </summary>
        private static bool IsCurrent(InAppMessage message)
        {
            // Only an explicit true selects the local clock; null or false use UTC. Either clock's
            // wall time is counted from 1970-01-01 and compared with the bounds.
            var now = message.UseClientTimeZone == true ? DateTime.Now : DateTime.UtcNow;
            var nowMillis = (long)(now - new DateTime(1970, 1, 1)).TotalMilliseconds;
            // Both bounds are inclusive: with start 1000 and end 2000, 2000 counts as current and
            // 2001 does not.
            return (!message.StartTimeMillisUtc.HasValue || message.StartTimeMillisUtc.Value <= nowMillis)
                && (!message.EndTimeMillisUtc.HasValue || nowMillis <= message.EndTimeMillisUtc.Value);
        }

        private async void TrackLastSeen(InAppMessage message)
        {
            try
            {
                // The seen timestamp is UTC milliseconds whatever the message's time zone setting.
                await _inAppApi.UpdateUserLastSeenInApp(new UserLastSeenInAppRequest
                {
                    Session = _sessionHolder.SessionToken,
                    TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                    InAppId = message.Id,
                    LastSeenTimestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Warn("Last seen in-app not sent", e);
            }
        }
    }
}
