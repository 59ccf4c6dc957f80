/*
 * Drives a ChallengeSystem without the game running. Unlocked builds it over in-memory config
 * files, no stored configs, English device info, a player with its own Profile and a toasts system
 * that has only a queue, then loads it. Race feeds it one race in PlayStage's order. One test sums
 * coins over two races and reloads the result through the same player's profile; the other reports
 * distance across lane changes for a lane-bound mission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Toasts;
using BelviRen.Network;
using BelviRen.Play;
using BelviRen.Social.Network.Api.Common.Dto;
using GameConfig = BelviRen.Social.Network.Api.Game.Dto.GameConfig;
using BelviRen.Social.Services;
using Pulse.Content;
using Xunit;

namespace BelviRen.Tests.Play
{
	public class ChallengeTests
	{
		// Mission 1 counts coins over any number of races, mission 10 within one race.
		const string ChallengesJson = "{\"Challenges\":[{\"Missions\":[[1,50],[10,30]],\"Reward\":10,\"SkipCost\":5}]}";
		/// <summary>
		/// Each description's {0} is filled with the mission's target, so mission 1 with target 50
		/// reads "Collect 50 coins".
		/// </summary>
		const string MissionsJson = "{\"Missions\":{\"1\":\"Collect {0} coins\",\"10\":\"Collect {0} coins in one race\",\"44\":\"Drive {0} m on the outer lanes\"}}";

		[Fact]
		public void CoinsOfTwoRacesCompleteTheChallengeWhichTheProfileKeeps()
		{
			var player = new Player();
			var toasts = new Queue<Toast>();
			var challenges = Unlocked(player, toasts);

			Race(challenges, 20);
			Race(challenges, 30);

			// Mission 1 adds 20 and 30 to reach its 50; mission 10 counts one race only, so its 30
			// comes from the second race alone.
			Assert.Equal(new[] { 50, 30 }, challenges.Missions.Select(m => m.Current));
			Assert.True(challenges.IsChallengeCompleted);
			Assert.Equal(new[] { Toast.Type.MissionCompleted, Toast.Type.MissionCompleted, Toast.Type.ChallengeCompleted },
				toasts.Select(t => t.ToastType));

			challenges.Save();
			// A new system over the same player loads what Save put in its profile, which is why
			// its missions come back done.
			var restored = Unlocked(player, new Queue<Toast>());
			Assert.Equal("Collect 50 coins", restored.Missions[0].Description);
			Assert.True(restored.Missions.All(m => m.IsDone));
			Assert.Equal(10, restored.Reward);
		}

		[Fact]
		public void DistanceDrivenOffTheOuterLanesIsNotCountedWhenThePlayerComesBack()
		{
			var challenges = Unlocked(new Player(), new Queue<Toast>(), "{\"Challenges\":[{\"Missions\":[[44,100]],\"Reward\":10,\"SkipCost\":5}]}");
			var stats = new RaceStats(0);
			challenges.RaceStats(stats);
			challenges.StartRace(Guid.NewGuid().ToString());
			foreach (var (line, distance) in new[] { (0, 10), (1, 200), (2, 210) })
			{
				challenges.LineChanged(line, 3);
				stats.Distance = distance;
				challenges.RaceStats(stats);
			}

			// Of the 210 m reported, the mission keeps 10: the 190 m added while on lane 1 are
			// left out.
			Assert.Equal(10, challenges.Missions[0].Current);
		}

		/// <summary>
		/// One race as PlayStage runs it: the stats go in, the race starts, coins come in, and the
		/// frame's update and the race end follow.
		/// </summary>
		static void Race(ChallengeSystem challenges, int coins)
		{
			challenges.RaceStats(new RaceStats(0));
			challenges.StartRace(Guid.NewGuid().ToString());
			challenges.CoinsCollected(coins);
			// A zero game time runs the per-frame update with no time passing before the race
			// ends.
			challenges.Update(new global::Pulse.GameTime(TimeSpan.Zero, TimeSpan.Zero));
			challenges.EndRace();
		}

		/// <summary>
		/// The challenge system as the container makes it, loaded as UpdateChallengesOperation
		/// loads it for a player whose level unlocks challenges.
		/// </summary>
		static ChallengeSystem Unlocked(Player player, Queue<Toast> shown, string challengesJson = ChallengesJson)
		{
			var configs = new ConfigProvider(new JsonSerializer(), new NoStoredConfigs(),
				new ConfigFiles { { "challenges.json", challengesJson }, { "missions.json", MissionsJson } }, new English());
			// The two nulls are enough for loading, racing and saving as these tests use them.
			var challenges = new ChallengeSystem(configs, ToastsOnNoScreen(shown), player, null, null) { Unlocked = true };
			challenges.Load();
			return challenges;
		}

		/// <summary>
		/// The toasts' scenes come from asset bundles that are not here, so the toasts system is
		/// made without its scene, its queue being the one given.
		/// </summary>
		static ToastsSystem ToastsOnNoScreen(Queue<Toast> queue)
		{
			// No constructor runs, so every field but _queue keeps its default; toasts that the
			// system queues land in the test's queue.
			var toasts = (ToastsSystem)RuntimeHelpers.GetUninitializedObject(typeof(ToastsSystem));
			typeof(ToastsSystem).GetField("_queue", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(toasts, queue);
			return toasts;
		}

		class ConfigFiles : Dictionary<string, string>, IContentManager
		{
			public Stream OpenStream(string name)
			{
				string text;
				// Matched on file name alone, so any folder the provider puts before the name
				// still finds the entry; an unknown name gives null.
				return TryGetValue(Path.GetFileName(name), out text) ? new MemoryStream(Encoding.UTF8.GetBytes(text)) : null;
			}

			public void Dispose() { }
			public string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }
			public string GetFileName(string path) { return Path.GetFileName(path); }
			public string CombinePath(string path1, string path2) { return Path.Combine(path1, path2); }
			/// <summary>
			/// No asset is loaded through this manager; only OpenStream serves content.
			/// </summary>
			public T Load<T>(string name) where T : class { return null; }
			public object Load(Type type, string name) { return null; }
			public T Load<T>(ResourceInfo resourceInfo) where T : class { return null; }
			public object Load(ResourceInfo resourceInfo) { return null; }
			public void UnLoad() { }
		}

		class NoStoredConfigs : IConfigStore
		{
			/// <summary>
			/// Nothing is stored and Save keeps nothing, so each call sees an empty store.
			/// </summary>
			public bool ContainsConfig(string configKey) { return false; }
			public void Save(GameConfig config) { }
			public GameConfig Load(string configKey) { return null; }
			public void Remove(string configKey) { }
			public IEnumerable<GameConfig> ListConfigs() { return new GameConfig[0]; }
		}

		class English : IDeviceInfoProvider
		{
			public Task<DeviceAuthorizationInfo> GetAuthorizationDeviceInfo() { return Task.FromResult<DeviceAuthorizationInfo>(null); }
			public DeviceInfo GetDeviceInfo() { return null; }
			public string ResPlatform { get { return "android"; } }
			public string Language { get { return "en"; } }
		}

		class Player : IUserInfoHolder
		{
			/// <summary>
			/// One Profile per Player, kept across Unlocked calls on the same player, which is what
			/// the restore in the first test reads.
			/// </summary>
			readonly Profile _profile = new Profile();

			/// <summary>
			/// Handlers are dropped, so the event is never raised.
			/// </summary>
			public event Action<bool, bool> ProfileChanged { add { } remove { } }
			public Profile Profile { get { return _profile; } }
			public User GetUserInfo() { return null; }
			public string SocialId { get { return null; } }
			public bool IsSocialMode { get { return false; } }
			public string Name { get { return "player"; } }
			public void UpdateUserInfo(User user) { }
			public void UpdateProfile(string data, User user) { }
			public void SetProfile(string data, User user) { }
			public void SaveProfile() { }
			public int ScoreboardPosition { get; set; }
			public void Update(global::Pulse.GameTime time) { }
			public void ResetProfile() { }
			public void SetRaceId(string raceId) { }
			public string RaceId { get { return null; } }
			public void ClearRaceId() { }
		}
	}
}
