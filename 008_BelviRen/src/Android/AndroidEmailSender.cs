/*
 * Opens the device's mail app, prefilled with one recipient, a subject and body text, by starting
 * a send intent from the activity given to the constructor.
 */
using Android.App;
using Android.Content;

namespace BelviRen.Android
{
    public class AndroidEmailSender : IEmailSender
    {
        private readonly Activity _activity;

        public AndroidEmailSender(Activity activity)
        {
            _activity = activity;
        }

        public void SendEmail(string address, string subject, string message)
        {
            var emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, new string[] { address });
            emailIntent.PutExtra(Intent.ExtraSubject, subject);
            emailIntent.PutExtra(Intent.ExtraText, message);
            // The "message/rfc822" type asks for apps that handle mail messages rather than any
            // app that accepts shared text.
            emailIntent.SetType("message/rfc822");

            _activity.StartActivity(emailIntent);
        }
    }
}
