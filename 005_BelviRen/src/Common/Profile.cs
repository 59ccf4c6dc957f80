/*
 * Holds the player's saved progress and currencies, reads it from JSON that may be XOR-masked, and
 * writes it back as plain JSON. Lives, gems and coins live in masked backing fields behind
 * properties. Adding or spending them raises change or shortfall events that other code subscribes
 * to. A loaded profile reaches a live one either through SetProfile, which overwrites it, or
 * through Merge, which also combines bots by level; both raise ProfileChanged at the end. The
 * daily-prize model's KeysChanged is forwarded through this class's own KeysChanged, so DailyPrize
 * has to be subscribed again every time it is replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Common {

public class Profile {
    /// <summary>
    /// Tries the masked form first and falls back to plain JSON, returning null when both attempts
    /// fail. Save writes unmasked JSON, which this method reaches through the second attempt when
    /// the first one fails to parse.
    /// </summary>
    public static Profile Load(string data) {
        var profile = TryLoadInternalProfile(data, encrypted: true);

        // ReSharper disable once InvertIf
        if (profile == null) {
            profile = TryLoadInternalProfile(data, encrypted: false);
        }

        return profile;
    }

    /// <summary>
    /// Any unmasking or deserialization exception is swallowed and turned into null, so the caller
    /// can go on to try the other form.
    /// </summary>
    static Profile TryLoadInternalProfile(string data, bool encrypted) {
        Profile profile = null;
        try {
            profile = encrypted
                ? JsonConvert.DeserializeObject<Profile>(XOREncryption.EncryptDecrypt(data, "gie5Cota"))
                : JsonConvert.DeserializeObject<Profile>(data);
        } catch (Exception) {
        }
        return profile;
    }

    /// <summary>
    /// Reads the whole stream as text and hands it to Load(string). Disposing the StreamReader also
    /// closes the stream, so the caller cannot reuse it afterwards.
    /// </summary>
    public static Profile Load(Stream stream) {
        using (var reader = new StreamReader(stream)) {
            var json = reader.ReadToEnd();
            var profile = Load(json);
            return profile;
        }
    }

    public int Level = 1;
    public int NitroLevel = 1;
    public int MagnetLevel = 1;
    public int FirePowerLevel = 1;
    public int DoubleScoreLevel = 1;
    public int RepairKitLevel = 1;
    public int CoinsLevel = 1;

    /// <summary>
    /// Four vehicle slots by default, all null in a freshly constructed profile until CreateDefault
    /// fills them. ExpandCarsCount can grow the array later.
    /// </summary>
    public VehicleParams[] VehiclesParams = new VehicleParams[4];

    public string AvatarId;
    public List<Bot> Bots;

    public int SelectedVehicle;
    int _lives;
    int _gems;
    public int Experience;
    int _coins;
    public long HighScore;
    public double HighScoreEver;
    public Vehicle VehicleWon;
    public int ScoreBonus;

    int _freeSpins;

    public int BoosterTime;
    public int DoubleScore;
    public int GetAhead;
    public int FreeContinue;

    public int RewardedVideoCounter;

    public int RacesBeforeUpgradePopup;

    public int FreeSuperNitro;
    public int FreeExtraKillScore;
    public int FreeMegaMagnet;
    public int FreeFirePower;

    public bool ChallengeTutorialSeen;
    public bool TutorialSeen;
    public bool GasStationTutorialSeen;
    public bool FacebookRewardTaken;
    public bool RivalTutorialShown;
    public bool DailyTutorialShown;

    public List<string> Features;

    public DailyPrizeModel DailyPrize;
    public ChallengeParams Challenge;

    public int ChallengeIndex;

    public DateTime LastRewardedVideoShown = DateTime.UtcNow;

    public int RacesBeforeInapp;

    public DateTime LastLiveReplenishTime = DateTime.UtcNow;

    /// <summary>
    /// Starts with 3 lives and zero gems and coins, stored in masked form through the same
    /// EncryptDecrypt call the properties use. It also starts with a daily-prize model on a default
    /// config whose key events are forwarded.
    /// </summary>
    public Profile() {
        DailyPrize = new DailyPrizeModel(new DailyPrizeConfig());
        DailyPrize.KeysChanged += OnKeysChanged;
        _lives = XOREncryption.EncryptDecrypt(3);
        _gems = XOREncryption.EncryptDecrypt(0);
        _coins = XOREncryption.EncryptDecrypt(0);
    }

    private void OnKeysChanged() {
        KeysChanged();
    }

    /// <summary>
    /// Every assignment raises SpinsChanged, including the ones made by SetProfile and Merge.
    /// </summary>
    public int FreeSpins {
        get { return _freeSpins; }
        set {
            _freeSpins = value;
            SpinsChanged();
        }
    }

    public long SpawnChance { get; set; }


    /// <summary>
    /// The backing field never holds the plain count: the setter stores EncryptDecrypt(value) and
    /// the getter runs EncryptDecrypt on the stored field again, so all reads and writes must go
    /// through the property. Gems and Coins below work the same way. Setting the property raises no
    /// event; the Add and Pay methods raise the change events themselves.
    /// </summary>
    public int Lives {
        get {
            var real = XOREncryption.EncryptDecrypt(_lives);
            return real;
        }
        set { _lives = XOREncryption.EncryptDecrypt(value); }
    }
    public int Gems {
        get {
            var real = XOREncryption.EncryptDecrypt(_gems);
            return real;
        }
        set { _gems = XOREncryption.EncryptDecrypt(value); }
    }
    public int Coins {
        get {
            var real = XOREncryption.EncryptDecrypt(_coins);
            return real;
        }
        set { _coins = XOREncryption.EncryptDecrypt(value); }
    }

    public void AddLives(int count, bool animation = true) {
        Lives += count;
        LivesChanged(animation);
    }

    public void AddCoins(int count) {
        Coins += count;
        CoinsChanged();
    }

    public void AddGems(int count, bool animation = true) {
        Gems += count;
        GemsChanged(animation);
    }

	/// <summary>
	/// Checks the balance before spending. With 2 lives and count 3, it raises OutOfLives(1),
	/// leaves lives at 2 and returns false. With enough lives, it subtracts and raises
	/// LivesChanged(false). PayGems and PayCoins follow the same pattern.
	/// </summary>
	public bool PayLives(int count, int maxLives) {
		if (Lives < count) {
			OutOfLives(count - Lives);
			return false;
		}
		Lives -= count;
		LivesChanged(false);
		return true;
    }
	
    public bool PayGems(int count) {
        if (Gems < count) {
            OutOfGems(count - Gems);
            return false;
        }
        Gems -= count;
        GemsChanged(false);
        return true;
    }

    public bool PayCoins(int count) {
        if (Coins < count) {
            OutOfCoins(count - Coins);
            return false;
        }
        Coins -= count;
        CoinsChanged();
        return true;
    }

    /// <summary>
    /// Each event starts with an empty handler, so the methods above can raise it without a null
    /// check.
    /// </summary>
    public event Action<int> OutOfLives = _ => { };
    public event Action<int> OutOfGems = _ => { };
    public event Action<int> OutOfCoins = _ => { };
    public event Action<bool> LivesChanged = _ => { };
    public event Action SpinsChanged = () => { };
    public event Action<bool> GemsChanged = _ => { };
    public event Action CoinsChanged = () => { };
    public event Action ProfileChanged = () => { };
    public event Action KeysChanged = () => { }; 
    public DateTime LastProfileUpdate = DateTime.MinValue;
    public DateTime LastShowFreeCoinsPopupTime = DateTime.UtcNow;

    /// <summary>
    /// Overwrites this profile from the given one and raises ProfileChanged once at the end. Lives,
    /// Gems and Coins go through the masking properties without raising their own events, while
    /// FreeSpins raises SpinsChanged. AvatarId, Features and HighScoreEver are among the fields
    /// left as they were. VehiclesParams, Challenge and Bots end up shared with the source profile.
    /// </summary>
    public void SetProfile(Profile profile) {
        Level = profile.Level;
        NitroLevel = profile.NitroLevel;
        MagnetLevel = profile.MagnetLevel;
        FirePowerLevel = profile.FirePowerLevel;
        DoubleScoreLevel = profile.DoubleScoreLevel;
        RepairKitLevel = profile.RepairKitLevel;
        CoinsLevel = profile.CoinsLevel;
        FreeSuperNitro = profile.FreeSuperNitro;
        FreeExtraKillScore = profile.FreeExtraKillScore;
        FreeMegaMagnet = profile.FreeMegaMagnet;
        FreeFirePower = profile.FreeFirePower;
        VehiclesParams = profile.VehiclesParams;
        SelectedVehicle = profile.SelectedVehicle;
        Lives = profile.Lives;
        Gems = profile.Gems;
        Experience = profile.Experience;
        Coins = profile.Coins;
        HighScore = profile.HighScore;
        ScoreBonus = profile.ScoreBonus;
        TutorialSeen = profile.TutorialSeen;
        GasStationTutorialSeen = profile.GasStationTutorialSeen;
        FacebookRewardTaken = profile.FacebookRewardTaken;
        ChallengeTutorialSeen = profile.ChallengeTutorialSeen;
        RivalTutorialShown = profile.RivalTutorialShown;
        DailyTutorialShown = profile.DailyTutorialShown;
        ChallengeIndex = profile.ChallengeIndex;
        Challenge = profile.Challenge;
        SpawnChance = profile.SpawnChance;
        VehicleWon = profile.VehicleWon;
        SelectedVehicle = profile.SelectedVehicle;
        DailyPrize = profile.DailyPrize;
        DailyPrize.KeysChanged += OnKeysChanged;
        FreeSpins = profile.FreeSpins;
        BoosterTime = profile.BoosterTime;
        DoubleScore = profile.DoubleScore;
        GetAhead = profile.GetAhead;
        FreeContinue = profile.FreeContinue;
        Bots = profile.Bots;
        ProfileChanged();
    }

    /// <summary>
    /// Same overwrite as SetProfile, but it also takes RacesBeforeUpgradePopup,
    /// RewardedVideoCounter and LastLiveReplenishTime, and it combines bots position by position
    /// instead of replacing the list.
    /// </summary>
    public void Merge(Profile profile) {
        Level = profile.Level;
        NitroLevel = profile.NitroLevel;
        MagnetLevel = profile.MagnetLevel;
        FirePowerLevel = profile.FirePowerLevel;
        DoubleScoreLevel = profile.DoubleScoreLevel;
        RepairKitLevel = profile.RepairKitLevel;
        CoinsLevel = profile.CoinsLevel;
        FreeSuperNitro = profile.FreeSuperNitro;
        FreeExtraKillScore = profile.FreeExtraKillScore;
        FreeMegaMagnet = profile.FreeMegaMagnet;
        FreeFirePower = profile.FreeFirePower;
        VehiclesParams = profile.VehiclesParams;
        SelectedVehicle = profile.SelectedVehicle;
        Lives = profile.Lives;
        Gems = profile.Gems;
        Experience = profile.Experience;
        Coins = profile.Coins;
        HighScore = profile.HighScore;
        ScoreBonus = profile.ScoreBonus;
        TutorialSeen = profile.TutorialSeen;
        GasStationTutorialSeen = profile.GasStationTutorialSeen;
        FacebookRewardTaken = profile.FacebookRewardTaken;
        ChallengeTutorialSeen = profile.ChallengeTutorialSeen;
        RivalTutorialShown = profile.RivalTutorialShown;
        DailyTutorialShown = profile.DailyTutorialShown;
        ChallengeIndex = profile.ChallengeIndex;
        Challenge = profile.Challenge;
        SpawnChance = profile.SpawnChance;
        VehicleWon = profile.VehicleWon;
        SelectedVehicle = profile.SelectedVehicle;
        RacesBeforeUpgradePopup = profile.RacesBeforeUpgradePopup;
        FreeSpins = profile.FreeSpins;
        BoosterTime = profile.BoosterTime;
        DoubleScore = profile.DoubleScore;
        GetAhead = profile.GetAhead;
        FreeContinue = profile.FreeContinue;
        RewardedVideoCounter = profile.RewardedVideoCounter;
        DailyPrize = profile.DailyPrize;
        DailyPrize.KeysChanged += OnKeysChanged;
        LastLiveReplenishTime = profile.LastLiveReplenishTime;
        var profileBots = profile.Bots;
        // A null incoming list leaves the local bots untouched; a null local list adopts the
        // incoming list itself.
        if (profileBots != null) {
            if (Bots != null) {
                // Incoming bots past the end of the local list are appended.
                for (var i = 0; i < profileBots.Count; i++) {
                    var profileBot = profileBots[i];
                    if (i >= Bots.Count) {
                        Bots.Add(profileBot);
                        continue;
                    }
                    // Example: local levels [3, 5] and incoming [4, 2, 7] give [4, 5, 7]. Slot 0
                    // takes the higher incoming bot, slot 1 keeps the local one, and slot 2 is
                    // appended. Local bots past the incoming count stay as they are.
                    var bot = Bots[i];
                    if (profileBot.Level > bot.Level) {
                        Bots[i] = profileBot;
                    }
                }
            } else {
                Bots = profileBots;
            }
        }
        ProfileChanged();
    }

    /// <summary>
    /// Builds a fresh profile. The daily-prize model is rebuilt from the given config and
    /// subscribed again, every vehicle slot gets default params, and the selected vehicle (slot 0
    /// by default) is marked purchased.
    /// </summary>
    public static Profile CreateDefault(DailyPrizeConfig config) {
        var profile = new Profile();
        profile.DailyPrize = new DailyPrizeModel(config);
        profile.DailyPrize.KeysChanged += profile.OnKeysChanged;
        for (var i = 0; i < profile.VehiclesParams.Length; i++) {
            profile.VehiclesParams[i] = new VehicleParams();
        }
        profile.VehiclesParams[profile.SelectedVehicle].Purchased = true;
        return profile;
    }

    /// <summary>
    /// Serializes the public state as unmasked JSON, with Lives, Gems and Coins appearing through
    /// their properties as plain numbers. Disposing the writer flushes it and closes the stream.
    /// </summary>
    public void Save(Stream stream) {
        var str = JsonConvert.SerializeObject(this, Formatting.None);
        using (var writer = new StreamWriter(stream)) {
            writer.Write(str);
        }
    }

    /// <summary>
    /// Defaults: not purchased, side and machine gun levels 0, weapon and shield levels 1.
    /// </summary>
    public class VehicleParams {
        public bool Purchased;
        public int SideGunsLevel;
        public int MachineGunLevel;
        public int WeaponLevel = 1;
        public int ShieldLevel = 1;
    }

    public class MissionParams    {
        public int Id;
        public string Config;
    }

    public class ChallengeParams    {
        public MissionParams[] Missions;
        public int Reward;
        public int SkipCost;
    }

    /// <summary>
    /// Only ever grows the array. With 4 slots and count 6, it keeps the existing slots and appends
    /// 2 default VehicleParams; a count of 4 or less returns early.
    /// </summary>
    public void ExpandCarsCount(int count) {
        if (VehiclesParams.Length >= count) {
            return;
        }
        var list = new List<VehicleParams>(VehiclesParams);
        list.AddRange(Enumerable.Range(0, count - list.Count).Select(i => new VehicleParams()));
        VehiclesParams = list.ToArray();
    }
}

}
