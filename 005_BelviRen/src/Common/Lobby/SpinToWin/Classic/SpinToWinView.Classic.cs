/*
 * Binds the classic wheel's ten sector nodes and six of their reward text labels into the
 * collections the base view works with, finding each by id under _wheel.
 */
using Pulse.Scene;
using System.Collections.Generic;

namespace BelviRen.Common.Lobby.SpinToWin.Classic
{
    public class SpinToWinViewClassic : SpinToWinViewBase
    {
        public SpinToWinViewClassic()
        {
        }

        protected override void InitializeSectors()
        {
            // Only sectors 2, 3, 4, 7, 8 and 9 get a text label. The dictionary is keyed by the
            // same index as _sectors, so the other indices have no entry and reading them through
            // the indexer would throw.
            _sectorsText = new Dictionary<int, MultilineTextRendererNode>(10);
            _sectors = new Node[10];
            // Array position is the sector index shared with _sectorsText, so reordering these
            // lines changes which node answers for which index.
            _sectors[0] = _wheel.FindById<Node>("sec_light_violett");
            _sectors[1] = _wheel.FindById<Node>("sec_violett");
            _sectors[2] = _wheel.FindById<Node>("sec_blue");
            _sectors[3] = _wheel.FindById<Node>("sec_light_blue");
            _sectors[4] = _wheel.FindById<Node>("sec_green");
            _sectors[5] = _wheel.FindById<Node>("sec_dark_green");
            _sectors[6] = _wheel.FindById<Node>("sec_yelow");
            _sectors[7] = _wheel.FindById<Node>("sec_orange");
            _sectors[8] = _wheel.FindById<Node>("sec_red");
            _sectors[9] = _wheel.FindById<Node>("sec_pink");

            _sectorsText[2] = _wheel.FindById<MultilineTextRendererNode>("helmet_blue");
            _sectorsText[3] = _wheel.FindById<MultilineTextRendererNode>("coins_blue");
            _sectorsText[4] = _wheel.FindById<MultilineTextRendererNode>("gems_green");
            _sectorsText[7] = _wheel.FindById<MultilineTextRendererNode>("helmet_orange");
            _sectorsText[8] = _wheel.FindById<MultilineTextRendererNode>("coins_red");
            _sectorsText[9] = _wheel.FindById<MultilineTextRendererNode>("gems_pink");
        }
    }
}
