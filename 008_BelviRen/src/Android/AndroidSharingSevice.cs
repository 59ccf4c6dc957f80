/*
 * Opens Android's share chooser titled "Invite more", with the URL as a plain-text extra.
 */
using System.Threading.Tasks;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Activity = Android.App.Activity;
using Intent = Android.Content.Intent;

namespace BelviRen.Android
{
    public class AndroidSharingSevice : ISharingSevice
    {
        private readonly Activity _activity;

        public AndroidSharingSevice( Activity activity )
        {
            _activity = activity;
        }

        public Task ShareUrl( string url )
        {
            Intent sharingIntent = new Intent( Intent.ActionSend );
            sharingIntent.SetType( "text/plain" );
            sharingIntent.PutExtra( Intent.ExtraSubject, "\n\n" );
            // The url goes in the text extra.
            sharingIntent.PutExtra( Intent.ExtraText, url );

            _activity.StartActivity( Intent.CreateChooser( sharingIntent, "Invite more" ) );

            // Returns an already completed task because the chooser is only launched. Nothing
            // waits for the user's choice or the outcome.
            return Task.FromResult( NullType.Value );
        }
    }
}
