/*
 * Keeps a player's saved game state in one object: upgrade levels, vehicle parameters, currencies,
 * flags, timestamps, bots and challenge data. Lives, Gems and Coins sit in private fields that are
 * passed through XOREncryption.EncryptDecrypt on every write and again on every read. Their Add
 * and Pay methods raise change or shortfall events. Load builds a Profile from JSON text or a
 * stream, trying the text as EncryptDecrypt output first and as plain JSON second, while Save
 * writes plain indented JSON. SetProfile and Merge both copy another profile's state into this
 * one, Merge combining bot lists, and each ends by raising ProfileChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Common
{
    public class Profile
    {
        /// <summary>
        /// These fields hold EncryptDecrypt results, not the counts themselves, so code in this
        /// class must go through the properties or call EncryptDecrypt itself, as the constructor
        /// does.
        /// </summary>
        private int _lives;
        private int _gems;
        private int _coins;

        /// <summary>
        /// Starts as four null slots until CreateDefault fills them; SelectedVehicle is used as an
        /// index into this array, so it has to stay between 0 and 3.
        /// </summary>
        public VehicleParams[] VehiclesParams = new VehicleParams[4];
        public int SelectedVehicle;

        public int Level = 1;
        public int NitroLevel = 1;
        public int MagnetLevel = 1;
        public int FirePowerLevel = 1;
        public int DoubleScoreLevel = 1;
        public int RepairKitLevel = 1;
        public int CoinsLevel = 1;

        /// <summary>
        /// The getter decodes the stored field with the same EncryptDecrypt call the setter uses.
        /// Json.NET serializes this public property, so saved JSON holds the plain count, and
        /// deserializing runs the setter, which stores it encoded again.
        /// </summary>
        public int Lives
        {
            get
            {
                return XOREncryption.EncryptDecrypt(_lives);
            }

            set
            {
                _lives = XOREncryption.EncryptDecrypt(value);
            }
        }

        public int Gems
        {
            get
            {
                return XOREncryption.EncryptDecrypt(_gems);
            }

            set
            {
                _gems = XOREncryption.EncryptDecrypt(value);
            }
        }

        public int Experience;

        public int Coins
        {
            get
            {
                return XOREncryption.EncryptDecrypt(_coins);
            }

            set
            {
                _coins = XOREncryption.EncryptDecrypt(value);
            }
        }
        
        public long HighScore;

        public double HighScoreEver;

        public long SpawnChance { get; set; }

        /// <summary>
        /// Each backing delegate below starts as an empty delegate, so the Add and Pay methods
        /// invoke it without a null check. The event accessors can't remove that empty entry, so
        /// the field stays non-null even after all subscribers leave.
        /// </summary>
        private Action<int> _onOutOfLives = delegate { }; // missing lives count

        public event Action<int> OutOfLives
        {
            add
            {
                _onOutOfLives += value;
            }

            remove
            {
                _onOutOfLives -= value;
            }
        }

        private Action<int> _onOutOfGems = delegate { }; // missing gems count

        public event Action<int> OutOfGems
        {
            add
            {
                _onOutOfGems += value;
            }

            remove
            {
                _onOutOfGems -= value;
            }
        }

        private Action<int> _onOutOfCoins = delegate { }; // missing coins count

        public event Action<int> OutOfCoins
        {
            add
            {
                _onOutOfCoins += value;
            }

            remove
            {
                _onOutOfCoins -= value;
            }
        }

        private Action _onLivesChanged = delegate { };

        public event Action LivesChanged
        {
            add
            {
                _onLivesChanged += value;
            }

            remove
            {
                _onLivesChanged -= value;
            }
        }

        private Action<bool> _onGemsChanged = delegate { }; // animation

        public event Action<bool> GemsChanged
        {
            add
            {
                _onGemsChanged += value;
            }

            remove
            {
                _onGemsChanged -= value;
            }
        }

        private Action _onCoinsChanged = delegate { };

        public event Action CoinsChanged
        {
            add
            {
                _onCoinsChanged += value;
            }

            remove
            {
                _onCoinsChanged -= value;
            }
        }

        private Action _onProfileChanged = delegate { }; // nothing

        public event Action ProfileChanged
        {
            add
            {
                _onProfileChanged += value;
            }

            remove
            {
                _onProfileChanged -= value;
            }
        }

        /// <summary>
        /// Raised only through OnKeysChanged, which is hooked to DailyPrize.KeysChanged wherever a
        /// DailyPrize is assigned.
        /// </summary>
        private Action _onKeysChanged = delegate { };

        public event Action KeysChanged
        {
            add
            {
                _onKeysChanged += value;
            }

            remove
            {
                _onKeysChanged -= value;
            }
        }

        public Vehicle VehicleWon;

        public int ScoreBonus;
        public int FreeSpins;
        public int BoosterTime;
        public int DoubleScore;
        public int GetAhead;
        public int FreeContinue;

        public DateTime LastRewardedVideoShown = DateTime.UtcNow;
        public int RewardedVideoCounter;

        public bool ChallengeTutorialSeen;
        public bool TutorialSeen;
        public bool FacebookRewardTaken;
        public bool RivalTutorialShown;
        public bool DailyTutorialShown;
        public bool UpgradePopupShown;

        public DateTime LastLiveReplenishTime = DateTime.UtcNow;
        public DateTime LastCarUpgradeShown = DateTime.UtcNow;
        public DateTime LastShowFreeCoinsPopupTime = DateTime.UtcNow;

        public string AvatarId;
        public List<Bot> Bots;

        public DateTime LastProfileUpdate = DateTime.MinValue;

        public List<string> Features;

        public DailyPrizeModel DailyPrize;

        public ChallengeParams Challenge;
        public int ChallengeIndex;

        /// <summary>
        /// Starts with 5 lives and no gems or coins, writing the encoded values straight into the
        /// fields. The default-config DailyPrize made here is replaced by CreateDefault, SetProfile
        /// and Merge.
        /// </summary>
        public Profile()
        {
            DailyPrize = new DailyPrizeModel(new DailyPrizeConfig());
            DailyPrize.KeysChanged += OnKeysChanged;
            _lives = XOREncryption.EncryptDecrypt(5);
            _gems = XOREncryption.EncryptDecrypt(0);
            _coins = XOREncryption.EncryptDecrypt(0);
        }

        /// <summary>
        /// There is no sign or bound check: a negative count lowers Lives, and LivesChanged fires
        /// either way. AddCoins and AddGems follow the same pattern.
        /// </summary>
        public void AddLives(int count)
        {
            Lives += count;
            _onLivesChanged();
        }

        public void AddCoins(int count)
        {
            Coins += count;
            _onCoinsChanged();
        }

        public void AddGems(int count, bool animation = true)
        {
            Gems += count;
            _onGemsChanged(animation);
        }

        /// <summary>
        /// The balance is checked before anything is deducted. For example, with Lives 2 and count
        /// 5, OutOfLives receives 3, nothing is taken and false is returned. With count 2, Lives
        /// becomes 0, LivesChanged fires and true is returned.
        /// </summary>
        public bool PayLives(int count, int maxLives)
        {
            if (Lives < count)
            {
                _onOutOfLives(count - Lives);
                return false;
            }

            Lives -= count;
            _onLivesChanged();
            return true;
        }

        /// <summary>
        /// Uses the same check as PayLives; on success GemsChanged always receives false.
        /// </summary>
        public bool PayGems(int count)
        {
            if (Gems < count)
            {
                _onOutOfGems(count - Gems);
                return false;
            }

            Gems -= count;
            _onGemsChanged(false);
            return true;
        }

        public bool PayCoins(int count)
        {
            if (Coins < count)
            {
                _onOutOfCoins(count - Coins);
                return false;
            }

            Coins -= count;
            _onCoinsChanged();
            return true;
        }

        /// <summary>
        /// Returns null when neither attempt yields a profile. The plain attempt runs whenever the
        /// decoded one returns null, which covers both a parse failure and JSON that deserializes
        /// to null.
        /// </summary>
        public static Profile Load(string data)
        {
            Profile profile = TryLoadInternalProfile(data, true);
            if (profile == null)
                profile = TryLoadInternalProfile(data, false);

            return profile;
        }

        /// <summary>
        /// Any exception from decoding or deserializing is swallowed and becomes a null result, so
        /// callers see failure only as null.
        /// </summary>
        private static Profile TryLoadInternalProfile(string data, bool encrypted)
        {
            Profile result = null;
            try
            {
                // The first branch passes the whole text through EncryptDecrypt with a fixed key
                // string before parsing; the second parses the text as it is.
                result = encrypted
                    ? JsonConvert.DeserializeObject<Profile>(XOREncryption.EncryptDecrypt(data, "PROFILE_KEY_PLACEHOLDER"))
                    : JsonConvert.DeserializeObject<Profile>(data);
            }
            catch (Exception)
            {
            }
           
            return result;
        }

        /// <summary>
        /// Reads the whole stream as text and hands it to Load(string). Disposing the StreamReader
        /// also closes the caller's stream.
        /// </summary>
        public static Profile Load(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                string profileData = reader.ReadToEnd();
                Profile profile = Load(profileData);
                return profile;
            }
        }

        /// <summary>
        /// Currency values are read decoded from the source and re-encoded on write.
        /// VehiclesParams, Challenge and Bots are reference types taken by reference, so both
        /// profiles share them afterwards. HighScoreEver, RewardedVideoCounter, AvatarId, Features,
        /// UpgradePopupShown and every DateTime field are left as they were.
        /// </summary>
        public void SetProfile(Profile profile)
        {
            Level = profile.Level;
            NitroLevel = profile.NitroLevel;
            MagnetLevel = profile.MagnetLevel;
            FirePowerLevel = profile.FirePowerLevel;
            DoubleScoreLevel = profile.DoubleScoreLevel;
            RepairKitLevel = profile.RepairKitLevel;
            CoinsLevel = profile.CoinsLevel;
            VehiclesParams = profile.VehiclesParams;
            SelectedVehicle = profile.SelectedVehicle;
            Lives = profile.Lives;
            Gems = profile.Gems;
            Experience = profile.Experience;
            Coins = profile.Coins;
            HighScore = profile.HighScore;
            ScoreBonus = profile.ScoreBonus;
            TutorialSeen = profile.TutorialSeen;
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

            // Fires once, after every field is copied, so handlers see the complete new state.
            _onProfileChanged();
        }

        /// <summary>
        /// Copies the same fields as SetProfile plus RewardedVideoCounter and
        /// LastLiveReplenishTime, but combines Bots instead of replacing them.
        /// </summary>
        public void Merge(Profile profile)
        {
            Level = profile.Level;
            NitroLevel = profile.NitroLevel;
            MagnetLevel = profile.MagnetLevel;
            FirePowerLevel = profile.FirePowerLevel;
            DoubleScoreLevel = profile.DoubleScoreLevel;
            RepairKitLevel = profile.RepairKitLevel;
            CoinsLevel = profile.CoinsLevel;
            VehiclesParams = profile.VehiclesParams;
            SelectedVehicle = profile.SelectedVehicle;
            Lives = profile.Lives;
            Gems = profile.Gems;
            Experience = profile.Experience;
            Coins = profile.Coins;
            HighScore = profile.HighScore;
            ScoreBonus = profile.ScoreBonus;
            TutorialSeen = profile.TutorialSeen;
            FacebookRewardTaken = profile.FacebookRewardTaken;
            ChallengeTutorialSeen = profile.ChallengeTutorialSeen;
            RivalTutorialShown = profile.RivalTutorialShown;
            DailyTutorialShown = profile.DailyTutorialShown;
            ChallengeIndex = profile.ChallengeIndex;
            Challenge = profile.Challenge;
            SpawnChance = profile.SpawnChance;
            VehicleWon = profile.VehicleWon;
            SelectedVehicle = profile.SelectedVehicle;

            FreeSpins = profile.FreeSpins;
            BoosterTime = profile.BoosterTime;
            DoubleScore = profile.DoubleScore;
            GetAhead = profile.GetAhead;
            FreeContinue = profile.FreeContinue;
            RewardedVideoCounter = profile.RewardedVideoCounter;

            DailyPrize = profile.DailyPrize;
            DailyPrize.KeysChanged += OnKeysChanged;

            LastLiveReplenishTime = profile.LastLiveReplenishTime;

            //Merge bots
            var loadedProfileBots = profile.Bots;
            // A null incoming list leaves Bots unchanged; a null current list takes the incoming
            // list object itself.
            if (loadedProfileBots != null)
            {
                if (Bots != null)
                {
                    // Bots are matched by index: each slot keeps the bot with the higher Level,
                    // and extra incoming bots are appended. For example, current levels [3, 5] and
                    // incoming [4, 2, 7] give [4, 5, 7]. Current bots beyond the incoming count
                    // are kept.
                    for (int i = 0; i < loadedProfileBots.Count; i++)
                    {
                        Bot loadedProfileBot = loadedProfileBots[i];
                        if (i >= Bots.Count)
                        {
                            Bots.Add(loadedProfileBot);
                            continue;
                        }
                        Bot bot = Bots[i];
                        if (loadedProfileBot.Level > bot.Level)
                        {
                            Bots[i] = loadedProfileBot;
                        }
                    }
                }
                else
                {
                    Bots = loadedProfileBots;
                }
            }

            _onProfileChanged();
        }

        private void OnKeysChanged()
        {
            _onKeysChanged();
        }

        /// <summary>
        /// Replaces the constructor's default-config DailyPrize with one built from the given
        /// config and hooks its KeysChanged. It then fills all four vehicle slots with default
        /// VehicleParams and marks the selected slot as purchased; that is slot 0, since
        /// SelectedVehicle starts at 0.
        /// </summary>
        public static Profile CreateDefault(DailyPrizeConfig config)
        {
            Profile profile = new Profile();
            profile.DailyPrize = new DailyPrizeModel(config);
            profile.DailyPrize.KeysChanged += profile.OnKeysChanged;
            for (int i = 0; i < profile.VehiclesParams.Length; i++)
            {
                profile.VehiclesParams[i] = new VehicleParams();
            }
            profile.VehiclesParams[profile.SelectedVehicle].Purchased = true;
            return profile;
        }

        /// <summary>
        /// Writes plain indented JSON with no EncryptDecrypt step, so Load reads it through the
        /// plain attempt whenever the decoded attempt yields null. Public fields and properties are
        /// written, but the private fields and the event delegates are not. Disposing the
        /// StreamWriter flushes the text and closes the caller's stream.
        /// </summary>
        public void Save(Stream stream)
        {
            string xmlStr = JsonConvert.SerializeObject(this, Formatting.Indented);

            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(xmlStr);
            }
        }

        /// <summary>
        /// A new vehicle slot starts with weapon and shield at level 1 and side guns and machine
        /// gun at 0.
        /// </summary>
        public class VehicleParams
        {
            public bool Purchased;
            public int WeaponLevel = 1;
            public int ShieldLevel = 1;
            public int SideGunsLevel;
            public int MachineGunLevel;
        }

        public class MissionParams
        {
            public int Id;
            public string Config;
        }

        public class ChallengeParams
        {
            public MissionParams[] Missions;
            public int Reward;
            public int SkipCost;
        }
    }
}
