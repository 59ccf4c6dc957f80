/*
 * Lists in-app actions, each tied by a Description attribute to a lowercase string key. Members
 * after None take consecutive values 1 to 14 in declaration order.
 */
namespace BelviRen.Common.InApp
{
    public enum InAppAction
    {
		/// <summary>
		/// None is pinned to 0, so a default InAppAction is None. Inserting a member anywhere below
		/// shifts the numeric value of every member after it.
		/// </summary>
		[BelviRen.Network.Utils.Description("no_action")]
        None = 0,
        [BelviRen.Network.Utils.Description("open_shop")]
        OpenShop,
        [BelviRen.Network.Utils.Description("open_shop_car")]
        OpenShopCar,
        [BelviRen.Network.Utils.Description("open_shop_boosters")]
        OpenShopBoosters,
        [BelviRen.Network.Utils.Description("open_lives")]
        OpenLives,
        [BelviRen.Network.Utils.Description("open_coins")]
        OpenCoins,
        /// <summary>
        /// The key and the member name differ here, as they do for ShowVideo, OpenRace and
        /// OpenLobby, so the name cannot stand in for the key.
        /// </summary>
        [BelviRen.Network.Utils.Description("open_payment")]
        OpenPaymentPage,
        [BelviRen.Network.Utils.Description("social_invite_friends")]
        InviteFriends,
        [BelviRen.Network.Utils.Description("social_connect")]
        Connect,
        [BelviRen.Network.Utils.Description("share_video")]
        ShowVideo,
        [BelviRen.Network.Utils.Description("rate_us_store")]
        RateUs,
        [BelviRen.Network.Utils.Description("open_store")]
        OpenStore,
		[BelviRen.Network.Utils.Description("open_spin2win")]
		OpenSpin2Win,
		[BelviRen.Network.Utils.Description("goto_race")]
		OpenRace,
		[BelviRen.Network.Utils.Description("goto_main_screen")]
		OpenLobby

    }

}
