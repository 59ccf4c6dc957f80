using System.Threading;
using Pulse.Events;

namespace Pulse.Input
{
    /// <summary>
    /// A TouchTranslator that also recognises gestures over the translated touches: each gesture of
    /// GesturesGroup that is retained raises its event through Translated, as the touches do.
    /// </summary>
    public class GesturesTranslator : TouchTranslator
    {
        public readonly GesturesGroup GesturesGroup;

        public GesturesTranslator(TouchPanel touchPanel, SynchronizationContext context) : base(touchPanel)
        {
            GesturesGroup = new GesturesGroup(this, context);
            TouchListeners.Add(GesturesGroup);
        }
    }

    /// <summary>
    /// The gestures a GesturesTranslator can recognise; none listens until it is retained.
    /// </summary>
    public sealed class GesturesGroup : AbstractTouchListenerGroup
    {
        public readonly Gesture LongTap;

        internal GesturesGroup(TouchTranslator translator, SynchronizationContext context)
        {
            var longTap = new LongTapGesture(LongTapGesture.DefaultThreshold, LongTapGesture.DefaultLongTapDuration, context);
            longTap.LongTap += touch => translator.DoTranslate(new LongTouchEvent(touch));
            LongTap = new Gesture(this, longTap);
        }

        public sealed class Gesture
        {
            private readonly GesturesGroup _group;
            private readonly ITouchListener _listener;
            private int _retainCount;

            internal Gesture(GesturesGroup group, ITouchListener listener)
            {
                _group = group;
                _listener = listener;
            }

            /// <summary>
            /// The gesture listens from its first Retain on.
            /// </summary>
            public void Retain()
            {
                if (_retainCount++ == 0)
                {
                    _group.TouchListeners.Add(_listener);
                }
            }
        }
    }
}
