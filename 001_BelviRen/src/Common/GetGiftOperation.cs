/*
 * Fetches the player's gift list, collects every gift that has an id one at a time, and grants one
 * life per collected gift. InternalExecute awaits ListGifts and hands the response to
 * ListGiftReceive through Do. ListGiftReceive then collects the gifts, reports a Gift bonus event
 * to analytics, adds the lives to the profile and raises GiftReceived with the count. The
 * constructor makes one exchange token per instance, and the analytics event carries it.
 */
using BelviRen.Network;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Gift.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Common
{
    public class GetGiftOperation : BaseAsyncOperation, IGiftReceiver
    {
        private readonly IGiftService _giftService;
        private readonly IUserInfoHolder _userInfo;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAnalyticsService _analyticsService;
        private readonly string _exchangeId;
        /// <summary>
        /// Starts with an empty handler, so GiftReceived can be raised without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action<double?> GiftReceived = param => { };

        public GetGiftOperation(IGiftService giftService, IUserInfoHolder userInfo,
                                IUserInfoHolder userInfoHolder, IAnalyticsService analyticsService)
        {
            _userInfoHolder = userInfoHolder;
            _giftService = giftService;
            _userInfo = userInfo;
            _analyticsService = analyticsService;
            _exchangeId = ClientEventsSender.GenerateEventToken();
        }

        /// <summary>
        /// ListGifts is awaited here, and so is ListGiftReceive, so this operation finishes only
        /// after the gifts are collected and the lives added.
        /// </summary>
        protected override async Task InternalExecute(CancellationToken token)
        {
            var response = await _giftService.ListGifts();
            Task receiveTask = null;
            // If Do does not invoke the callback, receiveTask stays null and the check below skips
            // the await.
            response.Do(r => receiveTask = ListGiftReceive(r));
            if (receiveTask != null)
                await receiveTask;
        }

        async private Task ListGiftReceive(GiftListResponse response)
        {
            double? count = 0;
            if (response.Gifts != null)
            {
                foreach (var gift in response.Gifts)
                {
                    if (gift.Id == null)
                        continue;
                    // Only gifts with an id count. For example, three gifts with one null id give
                    // two CollectGift calls, count 2, AddLives(2) and GiftReceived(2).
                    count += 1;
                    await _giftService.CollectGift((int)gift.Id);
                }
            }

            if (count > 0 && count!=null)
            {
                _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Gift,
                                                            BonusEvent.Type.Lifes.ToString(), (int)count, 0));
                _userInfo.Profile.AddLives((int)count);
                GiftReceived(count);
            }
        }
    }
}
