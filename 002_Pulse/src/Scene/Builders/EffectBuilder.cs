/*
 * Turns a list of effect interface names into an effect. Each known name maps to an interface
 * type, and the masks of those types are OR-ed into one integer. The registrator passed to the
 * constructor then creates the effect from that mask.
 */
using System;
using System.Collections.Generic;
using Pulse.Graphics;
using Pulse.Graphics.States;

namespace Pulse.Scene.Builders
{
    public class EffectBuilder
    {
        private readonly EffectRegistrator _effectRegistrator;

        public EffectBuilder(EffectRegistrator effectRegistrator)
        {
            _effectRegistrator = effectRegistrator;
        }

        /// <summary>
        /// A single name-to-interface table shared by all instances and built once. Lookups use the
        /// default comparer, so names are case-sensitive.
        /// </summary>
        private static readonly Dictionary<String, Type> EffectInterfaceTypes = CreateEffectTypes();

        private static Dictionary<String, Type> CreateEffectTypes()
        {
            var efDict = new Dictionary<String, Type> {
                { "Brightness", typeof (IBrightness) },
                { "ColorModulation", typeof (IColorModulation) },
                { "Contrast", typeof (IContrast) },
                { "Hue", typeof (IHue) },
                { "Mask", typeof (IMask) },
                { "Saturation", typeof (ISaturation) },
                { "YUVConversion", typeof (IYuvConversion) },
                { "ColorOffset", typeof (IColorOffset) }
            };

            return efDict;
        }

        public Effect BuildEffect(String[] interfaces)
        {
            var mask = 0;

            for (var i = 0; i < interfaces.Length; i++)
            {
                var fragment = interfaces[i];

                Type iType;
                // An unknown name leaves iType null and is skipped. Repeating a name changes
                // nothing because OR is idempotent. An empty array gives mask 0.
                EffectInterfaceTypes.TryGetValue(fragment, out iType);
                if (iType != null)
                {
                    mask |= Effect.GetInterfaceMask(iType);
                }
            }

            return _effectRegistrator.CreateEffect(mask);
        }
    }
}
