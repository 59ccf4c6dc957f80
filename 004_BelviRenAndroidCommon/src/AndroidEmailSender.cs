/*
 * Prepares a mail for one address as a send intent started from the held activity.
 */
using Android.Content;
using BelviRen.Common;
using Android.App;
namespace BelviRen.Android.Common
{
	public class AndroidEmailSender : IEmailSender
	{
		Activity _activity = null;
		public AndroidEmailSender (Activity activity)
		{
			_activity = activity;
		}

		public void SendEmail (string address, string subject, string message)
		{
			var email = new Intent (Intent.ActionSend);
			// The recipients extra takes a string array, so the single address is wrapped.
			email.PutExtra (Intent.ExtraEmail, new[]{ address });
			email.PutExtra (Intent.ExtraSubject, subject);
			email.PutExtra (Intent.ExtraText, message);

			email.SetType("message/rfc822") ;
			_activity.StartActivity (email);
		}
	}

}
