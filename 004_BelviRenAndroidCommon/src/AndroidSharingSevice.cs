/*
 * Shares a URL as plain text through Android's app chooser, started from the held activity.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BelviRen.Utils;

namespace BelviRen.Android.Common
{
	public class AndroidSharingSevice : BelviRen.Social.Services.ISharingSevice
	{
		private readonly Activity _activity;

		public AndroidSharingSevice(Activity activity)
		{
			_activity = activity;
		}

		public Task ShareUrl(string url)
		{
			var intent = new Intent(Intent.ActionSend);
			intent.SetType("text/plain");
			intent.PutExtra(Intent.ExtraSubject, "\n\n");
			intent.PutExtra(Intent.ExtraText, url);
			_activity.StartActivity(Intent.CreateChooser(intent, "Invite more"));

			// The task is already complete when returned; it does not wait for the user to pick an
			// app or finish sharing.
			return Task.FromResult(NullType.Value);
		}
	}
}
