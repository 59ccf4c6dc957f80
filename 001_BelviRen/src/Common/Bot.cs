/*
 * Plain data record for a bot: id, display name, level, score and best score ever, held in public
 * fields with no behavior.
 */
using Pulse;
using Pulse.Assets;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Scene;
using Pulse.Components.StateMachine;
using BelviRen.Utils;
using Pulse.Events.Argument;
using BelviRen.Play.Trucks;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Boosters;
using BelviRen.Play;
using BelviRen.Game;

namespace BelviRen.Common
{
    public class Bot
    {
        public int Id;
        public string Name;
        public int Level;
        public int Score;
        public int HighScoreEver;
    }
}
