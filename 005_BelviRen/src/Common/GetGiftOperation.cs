/*
 * Collects pending gifts and passes on incoming gift requests, but only when the user is in social
 * mode. InternalExecute fetches the gift list once, hands it to ListGiftReceive to collect the
 * gifts, and only after that raises RequestRecived with the asking list. Collecting gifts credits
 * lives to the profile, tracks a bonus event and raises GiftReceived with the number of gifts
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Gift.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
    public partial class GetGiftOperation : BaseAsyncOperation, IGiftReceiver
    {
        private readonly IGiftService _giftService;
        private readonly IUserInfoHolder _userInfo;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAnalyticsService _analyticsService;
        /// <summary>
        /// Generated once per operation instance, so every bonus event this instance tracks carries
        /// the same token.
        /// </summary>
        private readonly string _exchangeId;

        public GetGiftOperation(IGiftService giftService, IUserInfoHolder userInfo, 
            IUserInfoHolder userInfoHolder, IAnalyticsService analyticsService)
        {
            _userInfoHolder = userInfoHolder;
            _giftService = giftService;
            _userInfo = userInfo;
            _analyticsService = analyticsService;
            _exchangeId = EventTokenGenerator.GenerateEventToken();
        }

        public event Func<List<string>, Task> RequestRecived;
        /// <summary>
        /// The empty default handler lets GiftReceived be invoked with no subscribers without a
        /// null check.
        /// </summary>
        public event Action<double?> GiftReceived = val => { };


        protected override async Task InternalExecute(CancellationToken token)
        {
            if (_userInfoHolder.IsSocialMode)
            {
                var giftListResponse = await _giftService.ListGifts();
                if (giftListResponse.HasValue)
                    await ListGiftReceive(giftListResponse.Value);

                // Runs after the gifts are collected, so request handlers see lives already
                // credited. An empty or null asking list raises nothing.
                if (giftListResponse.HasValue && giftListResponse.Value.AskingList != null &&
                    giftListResponse.Value.AskingList.Count > 0)
                {
                    await RequestRecived(giftListResponse.Value.AskingList);
                }
            }
        }

        /// <summary>
        /// Collects each listed gift that has an id, one at a time; the lives, the event and
        /// GiftReceived follow only when at least one gift was collected.
        /// </summary>
        private async Task ListGiftReceive(GiftListResponse response)
        {
            int count = 0;
            if (response.Gifts != null)
            {
                foreach (var gift in response.Gifts)
                {
                    if (gift.Id == null)
                        continue;
                    // The count grows before CollectGift is awaited and its result is not checked.
                    // Three gifts with one null id give a count of 2.
                    count += 1;
                    await _giftService.CollectGift((long)gift.Id);
                }
            }

            if (count > 0)
            {
                _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Gift,
                                                            BonusEvent.Type.Lifes.ToString(), count, 0, null, null));
                // With a count of 2, two lives are added and GiftReceived gets 2.0, since the int
                // widens to double?.
                _userInfo.Profile.AddLives(count);
                GiftReceived(count);
            }
        }
    }
}
