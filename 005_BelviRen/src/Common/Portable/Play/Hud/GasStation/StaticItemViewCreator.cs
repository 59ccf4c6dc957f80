/*
 * Returns a view from the factory delegate supplied at construction each time the parent asks for
 * a child view.
 */
using System;
using Pulse.Scene;
using BelviRen.Common.MVC;

namespace BelviRen.Common.Portable.Play.Hud.GasStation
{
    class StaticItemViewCreator<TView> : IChildViewCreator<TView> where TView : Node
    {
        private readonly Func<TView> _creator;

        public StaticItemViewCreator(Func<TView> creator)
        {
            _creator = creator;
        }

        public TView GetChildView()
        {
            return _creator();
        }
    }
}
