/*
 * Records a push notification launch, using the push type as the tracker id.
 */
namespace BelviRen.Social.Analytics 
{
	public static class LaunchOptionsStoreEx
	{
		public static void StoreFromNotification(this ILaunchOptionsStore store, string pushType)
		{
			store.Save("Internal", "PushNotification", pushType);
		}
	}
}
