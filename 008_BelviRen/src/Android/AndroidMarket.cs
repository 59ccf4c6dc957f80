/*
 * Opens store pages through Android view intents started on the given Activity. OpenApp shows a
 * package's Play Store listing, and OpenMe opens the rating URL from the message config.
 */
using Android.Content;
using Android.Net;
using InAppBilling.Android;
using BelviRen.Common;
using BelviRen.Play;
using BelviRen.Play.Controllers;
using BelviRen.Play.Controllers.Store.Models;
using BelviRen.Play.Repositories;
using BelviRen.Network;
using BelviRen.Play.Configs;
using BelviRen.Social.Services;
using BelviRen.User;
using BelviRen.Utils;
using Activity = Android.App.Activity;

namespace BelviRen.Android
{
    public class AndroidMarket : IStore
    {
        private readonly Activity _activity;
        private readonly ConfigProvider _configProvider;

        public AndroidMarket( Activity activity, ConfigProvider configProvider )
        {
            _activity = activity;
            _configProvider = configProvider;
        }

        public void OpenApp(string appId)
        {
            OpenPackage( appId );
        }

        /// <summary>
        /// First tries the Play Store app's market scheme. If no installed activity handles it,
        /// ActivityNotFoundException triggers the same request against the Play Store web page for
        /// the same package id.
        /// </summary>
        private void OpenPackage( string appPackageName )
        {
            try
            {
                _activity.StartActivity( new Intent( Intent.ActionView, Uri.Parse( "market://details?id=" + appPackageName ) ) );
            }
            catch ( ActivityNotFoundException )
            {
                _activity.StartActivity( new Intent( Intent.ActionView, Uri.Parse( "http://play.google.com/store/apps/details?id=" + appPackageName ) ) ); 
            }
        }

        public void OpenMe()
        {
            // The message config is looked up on every call rather than cached in the constructor.
            MessageConfig config = _configProvider.Get<MessageConfig>( KnownConfigs.Messages.GetDescription() );
            _activity.StartActivity( new Intent( Intent.ActionView, Uri.Parse( config.RateUsUrlAndroid ) ) ); 
        }
    }
}
