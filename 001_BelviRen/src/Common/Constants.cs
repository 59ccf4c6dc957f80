namespace BelviRen.Common
{
    /// <summary>
    /// Third-party service ids and keys. LanmezaConstants holds a parallel set under the same names,
    /// so keep both in step.
    /// </summary>
    public static class Constants
    {
        public const string AppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
        public const string IOSAppId = "YOUR_IOS_APP_ID";
        public const string IOSHockeyAppId = "YOUR_IOS_HOCKEYAPP_ID";
        public const string AndroidHockeyAppId = "YOUR_ANDROID_HOCKEYAPP_ID";
        public const string GCMSenderId = "YOUR_GCM_SENDER_ID";
        public const string BranchKey = "YOUR_BRANCH_KEY";
    }
}
