/*
 * Binds the twelve sector nodes of the boosters wheel, sec_0 to sec_11, into _sectors by index.
 * These indices match the reward maps in SpinToWinControllerBoosters. Only the four currency
 * sectors, coins at 2 and 10 and gems at 4 and 9, get a text node in _sectorsText, presumably to
 * display an amount. The other indices have no entry.
 */
using System.Collections.Generic;
using Pulse.Scene;

namespace BelviRen.Common.Lobby.SpinToWin.Boosters
{
    public class SpinToWinViewBoosters : SpinToWinViewBase
    {
        protected override void InitializeSectors()
        {
            // The capacity is 12, but only keys 2, 4, 9 and 10 are filled, so code reading
            // _sectorsText must handle a missing key.
            _sectorsText = new Dictionary<int, MultilineTextRendererNode>(12);
            _sectors = new Node[12];

            // BoosterTime
            _sectors[0] = _wheel.FindById<Node>("sec_0");  
            // ExtraKillScore
            _sectors[1] = _wheel.FindById<Node>("sec_1");
            // Coins
            _sectors[2] = _wheel.FindById<Node>("sec_2");
            // The coins text node for sector 2, while sector 10 uses coins_red.
            _sectorsText[2] = _wheel.FindById<MultilineTextRendererNode>("coins_blue");
            // MegaMagnet
            _sectors[3] = _wheel.FindById<Node>("sec_3");
            // Gems
            _sectors[4] = _wheel.FindById<Node>("sec_4");
            _sectorsText[4] = _wheel.FindById<MultilineTextRendererNode>("gems_green");
            // QuickStart
            _sectors[5] = _wheel.FindById<Node>("sec_5");
            // DoubleScore
            _sectors[6] = _wheel.FindById<Node>("sec_6");
            // FirePower
            _sectors[7] = _wheel.FindById<Node>("sec_7");
            // Continue
            _sectors[8] = _wheel.FindById<Node>("sec_8");
            // Gems
            _sectors[9] = _wheel.FindById<Node>("sec_9");
            // The gems text node for sector 9, while sector 4 uses gems_green.
            _sectorsText[9] = _wheel.FindById<MultilineTextRendererNode>("gems_pink");
            // Coins
            _sectors[10] = _wheel.FindById<Node>("sec_10");
            _sectorsText[10] = _wheel.FindById<MultilineTextRendererNode>("coins_red");
            // SuperNitro
            _sectors[11] = _wheel.FindById<Node>("sec_11"); 
        }
    }
}
