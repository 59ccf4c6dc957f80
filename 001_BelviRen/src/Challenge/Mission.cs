/*
 * Base type for challenge missions. Progress is the pair Current and Target, and a mission counts
 * as done once Current reaches Target. Game code reports events through the virtual hook methods,
 * whose default bodies do nothing, so each subclass overrides only the hooks it tracks. Save and
 * Load turn progress into a string and back, and SetParam supplies the goal value.
 */
using Pulse;
using System;
using BelviRen.Play;
using BelviRen.Play.Boosters;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Powerups;

namespace BelviRen.Challenge
{
    public abstract class Mission
    {
        public int Id { get; set; }

        /// <summary>
        /// With a Target of 0 the mission is done before any event arrives, since 0 &gt;= 0.
        /// </summary>
        public bool IsDone { get { return this.Current >= this.Target; } }

        /// <summary>
        /// Format must be set before this is read, because String.Format throws on a null format
        /// string. Target fills the {0} placeholder.
        /// </summary>
        public virtual string Description { get { return String.Format(this.Format, this.Target); } }

        public string Format { get; set; }

        public abstract int Target { get; }

        public abstract int Current { get; }

        /// <summary>
        /// Argument to KilledBy; the crash missions compare it against Obstacle or Rocket.
        /// </summary>
        public enum Who
        {
            None,
            Rocket,
            Obstacle,
            Enemy
        }

        public virtual void BoosterStarted(Booster.Type type) { }

        public virtual void BoosterEnded(Booster.Type type) { }

        public virtual void CoinsCollected(int count) { }

        public virtual void EnemyKilled(EnemyVehicle.Type type) { }

        public virtual void EnemyKilledWithGasTruck(EnemyVehicle.Type type) { }

        public virtual void PowerupCollected(Powerup.Type type) { }

        public virtual void BoosterCollected(Booster.Type type) { }

        public virtual void StartRace() { }

        public virtual void EndRace() { }

        public virtual void ObstacleAvoided() { }

        public virtual void RocketAvoided() { }

        public virtual void KilledBy(Who who) { }

        public virtual void BumpsEnemy() { }

        public virtual void SideSwipeEnemy() { }

        public virtual void SideSwipeObstacle() { }

        public virtual void GiftSendedToFriend() { }

        public virtual void RaceStats(RaceStats raceStats) { }

        public virtual void SummarizeStats(RaceStats raceStats) { }

        public virtual void Update(GameTime time) { }

        public virtual void FriendsInvited(int count) { }

        public virtual void PlayerScoreboardPosition(int playerPosition) { }

        public virtual void BeatHighscore(long totalScore) { }

        public virtual void DailyPrizeCollected() { }

        public virtual void LivesChanged(int lives) { }

        public virtual void BoosterSkipped(Booster.Type boosterType) { }

        public virtual void PowerupSkipped(Powerup.Type powerupType) { }

        public virtual void EnemyAvoided(EnemyVehicle.Type enemyType) { }

        public virtual void DamageTaken(int hits) { }

        public virtual void LineChanged(int line, int linesCount) { }

        /// <summary>
        /// Save and Load must round-trip, so Load receives a string produced by Save of the same
        /// mission type.
        /// </summary>
        public abstract string Save();

        public abstract void Load(string config);

        public abstract void SetParam(int param);
    }
}
