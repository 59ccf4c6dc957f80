/*
 * EffectCreator pairs a factory with the interface mask it can serve, and EffectRegistrator files
 * creators in buckets indexed by MathHelper.BitsCount of their masks. CreateEffect starts at the
 * bucket for the requested mask's count and walks upward. It returns the effect made by the first
 * creator whose mask holds every requested bit. ComposeEffect first merges in the bits an existing
 * effect already implements. The factory receives the requested mask, not its own.
 */
using System;
using System.Collections.Generic;

namespace Pulse.Graphics
{
    internal class EffectCreator
    {
        private readonly int _typesMask;
        private readonly Func<RenderSupport, int, Effect> _func;

        public EffectCreator(Func<RenderSupport, int, Effect> func, int typesMask)
        {
            _typesMask = typesMask;
            _func = func;
        }

        public Effect CreateEffect(RenderSupport renderSupport, int typesMask)
        {
            return _func.Invoke(renderSupport, typesMask);
        }

        public bool IsSupersetOf(int typesMask)
        {
            // A creator with mask 1011 serves request 0011, since 1011 & 0011 = 0011, but not
            // 0100, where the result is 0.
            return (_typesMask & typesMask) == typesMask;
        }
    }

    public class EffectRegistrator
    {
        private int _maxInterfacesCount;

        /// <summary>
        /// Sized by Effect.MaxInterfacesCount; a slot stays null until a creator with that bit
        /// count is registered.
        /// </summary>
        private readonly List<EffectCreator>[] _effectCreatorsCollection;
        private readonly RenderSupport _renderSupport;
        
        public EffectRegistrator(RenderSupport renderSupport)
        {
            _renderSupport = renderSupport;
            _effectCreatorsCollection = new List<EffectCreator>[Effect.MaxInterfacesCount];
        }

        public void RegisterEffect(Func<RenderSupport, int, Effect> func, int typesMask)
        {
            int maskBitsCount = MathHelper.BitsCount(typesMask);

            var tempCollection = _effectCreatorsCollection[maskBitsCount];
            if (tempCollection == null)
            {
                tempCollection = new List<EffectCreator>();
                _effectCreatorsCollection[maskBitsCount] = tempCollection;

                // Records the highest occupied bucket so CreateEffect stops searching there.
                if (_maxInterfacesCount < maskBitsCount)
                    _maxInterfacesCount = maskBitsCount;
            }
            tempCollection.Add(new EffectCreator(func, typesMask));
        }

        public Effect CreateEffect(int typeMask)
        {
            if (typeMask != 0)
            {
                int bitsCount = MathHelper.BitsCount(typeMask);
                if (bitsCount > 0)
                {
                    // Buckets are tried in ascending count, and within a bucket in registration
                    // order; null is returned if none matches.
                    for (; bitsCount <= _maxInterfacesCount; bitsCount++)
                    {
                        var effectCreatorsCollection = _effectCreatorsCollection[bitsCount];

                        if (effectCreatorsCollection != null)
                        {
                            for (int i = 0; i < effectCreatorsCollection.Count; i++)
                            {
                                var effectCreator = effectCreatorsCollection[i];
                                if (effectCreator.IsSupersetOf(typeMask))
                                    return effectCreator.CreateEffect(_renderSupport, typeMask);
                            }
                        }
                    }
                }
            }
            return null;
        }

        public Effect ComposeEffect(Effect effect, int typeMask)
        {
            // The merged mask asks for an effect that keeps what the current one does and adds the
            // new interfaces; a null effect with mask 0 yields null.
            if (effect != null)
                typeMask |= effect.ImplementedInterfacesMask;

            if (typeMask != 0)
                return CreateEffect(typeMask);

            return null;
        }
    }
}
