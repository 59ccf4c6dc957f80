/*
 * Adds nothing to Screen; FreeLivesPopup derives from it.
 */
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;


namespace BelviRen.Play.Hud
{
    public abstract class HudSubPanel : Screen
    {
    }
}
