/*
 * Sends a URL to another app and waits for that app to reopen this one with a reply URL.
 * SendMessageAsync launches a browsable VIEW intent and returns a task. The activity passes
 * incoming intents to HandleIntent, which completes the task with the reply URL, and
 * HandlePostResumeIntent cancels it if no reply came. Only one exchange is pending at a time.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.App;

namespace BelviRen
{
  using Intent = global::Android.Content.Intent;
  using Uri = global::Android.Net.Uri;
  using AndroidWebView = global::Android.Webkit.WebView;
  using AndroidApplication = global::Android.App.Application;

  using BelviRen.Lanmeza;

  public class AndroidAppToAppCommunicator : IAppToAppCommunicator
  {
    private readonly LanmezaAuthConfig _lanmezaAuthConfig;

    private TaskCompletionSource<string> _taskCompletionSource = new TaskCompletionSource<string>();

    public AndroidAppToAppCommunicator( LanmezaAuthConfig lanmezaAuthConfig )
    {
      _lanmezaAuthConfig = lanmezaAuthConfig;
    }

    public Task<string> SendMessageAsync( string urlToSend, string urlPrefixToReceive )
    {
      // A new send cancels any task still waiting from an earlier send.
      _taskCompletionSource.TrySetCanceled();
      _taskCompletionSource = new TaskCompletionSource<string>();

      var intent = new Intent( Intent.ActionView, Uri.Parse( urlToSend ) );

      intent.AddCategory( Intent.CategoryBrowsable );
      intent.SetFlags( global::Android.Content.ActivityFlags.NewTask );

      if ( Application.Context != null )
      {
        try
        {
          Application.Context.StartActivity( intent );
        }
        catch ( Exception )
        {
          // If StartActivity throws, for example when no app handles the URL, the task completes
          // with an empty string instead of faulting.
          _taskCompletionSource.TrySetResult( string.Empty );
        }
      }
      else
      {
        throw new OperationCanceledException();
      }

      return _taskCompletionSource.Task;
    }

    public void HandleIntent( Intent intent )
    {
      if ( intent == null )
      {
        return;
      }

      // The expected scheme is "vb" plus the app id; an AppId of "1007" gives "vb1007", the scheme
      // in MainActivity's intent filter.
      if ( intent.Scheme == "vb" + _lanmezaAuthConfig.AppId )
      {
        Uri uri = intent.Data;
        if ( uri != null )
        {
          _taskCompletionSource.TrySetResult( uri.ToString() );
        }

        // If a result was just set this cancel does nothing; a matching intent with no data
        // cancels the task.
        _taskCompletionSource.TrySetCanceled();
      }
    }

    public void HandlePostResumeIntent()
    {
      _taskCompletionSource.TrySetCanceled();
    }
  }
}
