// Stands in for com.google.android.gms.games.Games of Google Play services: the games API, its
// options, leaderboards and achievements. A client never connects on this device, and the games
// calls refuse an unconnected client, as Play services does.
using System;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Android.Gms.Games
{
	[Register("com/google/android/gms/games/Games")]
	public static class GamesClass
	{
		public static readonly Api Api = new Api();
		public static readonly Scope ScopeGames = new Scope();
		public static readonly ILeaderboards Leaderboards = new Calls();
		public static readonly IAchievements Achievements = new Calls();

		[Register("com/google/android/gms/games/Games$GamesOptions")]
		public sealed class GamesOptions : Java.Lang.Object, Api.IApiOptionsHasOptions
		{
			public static Builder InvokeBuilder()
			{
				return new Builder();
			}

			public sealed class Builder : Java.Lang.Object
			{
				private readonly GamesOptions _options = new GamesOptions();

				/// <summary>
				/// The popup shown while connecting; no connection is ever made here to show it.
				/// </summary>
				public Builder SetShowConnectingPopup(bool showConnectingPopup, int gravity)
				{
					return this;
				}

				public GamesOptions Build()
				{
					return _options;
				}
			}
		}

		private sealed class Calls : Java.Lang.Object, ILeaderboards, IAchievements
		{
			public void SubmitScore(IGoogleApiClient apiClient, string leaderboardId, long score)
			{
				CheckConnected(apiClient);
			}

			public Intent GetLeaderboardIntent(IGoogleApiClient apiClient, string leaderboardId)
			{
				CheckConnected(apiClient);
				return null;
			}

			public void Increment(IGoogleApiClient apiClient, string id, int numSteps)
			{
				CheckConnected(apiClient);
			}

			private static void CheckConnected(IGoogleApiClient apiClient)
			{
				if (!apiClient.IsConnected)
				{
					throw new InvalidOperationException("GoogleApiClient is not connected yet.");
				}
			}
		}
	}

	[Register("com/google/android/gms/games/leaderboard/Leaderboards")]
	public interface ILeaderboards : IJavaObject
	{
		void SubmitScore(IGoogleApiClient apiClient, string leaderboardId, long score);
		Intent GetLeaderboardIntent(IGoogleApiClient apiClient, string leaderboardId);
	}

	[Register("com/google/android/gms/games/achievement/Achievements")]
	public interface IAchievements : IJavaObject
	{
		void Increment(IGoogleApiClient apiClient, string id, int numSteps);
	}
}
