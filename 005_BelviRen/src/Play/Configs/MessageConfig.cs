/*
 * Text and link settings for push notifications, sharing, invites, life requests, support mail,
 * rate-us prompts and the exit prompt. Every push entry shares PushData's title, message and type
 * fields. The empty subclasses add no fields and give each push its own type.
 */
namespace BelviRen.Play.Configs
{
    public class MessageConfig
    {
        public class PushData
        {
            public string Title;
            public string Message;
            public string Type;
        }

        /// <summary>
        /// Empty subclass; only its type differs from PushData.
        /// </summary>
        public class ReadyPushConfig : PushData
        {
            
        }

        public class LivesPushConfig : PushData
        {
            
        }

        public class ScoreboardPushConfig : PushData
        {
            
        }

        public class AreYouReadyPushConfig : PushData
        {
            
        }

        public class UpgradeYourCarNotificationConfig : PushData
        {

        }

        public ReadyPushConfig ReadyPush;
        public LivesPushConfig LivesPush;
        public ScoreboardPushConfig ScoreboardPush;
        public AreYouReadyPushConfig AreYouReadyPush;

        public UpgradeYourCarNotificationConfig UpgradeYourCarNotification;

        /// <summary>
        /// The rate-us link is kept separately for iOS and Android.
        /// </summary>
        public string RateUsUrlIOS;
        public string RateUsUrlAndroid;
        public int RateUsPeriod;

        public string InviteMessage;
        public string AskForLifeMessage;

        public string ShareMoreLink;
        public string ShareLink;
        public string ShareMessage;

        public string BragLink;
        public string BragButtonText;

        public string InviteLink;

        public string AskLink;
        public string AskButtonText;

        public string BragMessage;

        public string LivesLink;
        public string LivesButtonText;
        public string LivesMessage;

        /// <summary>
        /// Support mail settings: an address, a subject and a message template.
        /// </summary>
        public string SupportEmail;
        public string SupportSubject;
        public string SupportMessageTemplate;

        public string Yes;
        public string No;

        public string ExitTitle;
        public string ExitMessage;
    }
}
