/*
 * Holds service ids and keys under the same six names as Constants. The iOS and HockeyApp values
 * here differ from those in Constants, while the AppsFlyer, GCM and Branch values are identical.
 */
namespace BelviRen.Common
{
    public static class LanmezaConstants
    {
        public const string AppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
        public const string IOSAppId = "YOUR_LANMEZA_IOS_APP_ID";
        public const string IOSHockeyAppId = "YOUR_LANMEZA_IOS_HOCKEYAPP_ID";
        public const string AndroidHockeyAppId = "YOUR_LANMEZA_ANDROID_HOCKEYAPP_ID";
        public const string GCMSenderId = "YOUR_GCM_SENDER_ID";
        public const string BranchKey = "YOUR_BRANCH_KEY";
    }
}
