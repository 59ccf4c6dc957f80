using System;
using System.Collections.Generic;

namespace Pulse
{
    /// <summary>
    /// Gives each distinct type its own single bit, so sets of types can be combined into one ulong
    /// mask.
    /// </summary>
    public class Type2Bit
    {
		private int _currentBit;

		public static readonly Type2Bit Default = new Type2Bit();

		//GENRIC TYPE [BIT] AND TABLE
		private readonly Dictionary<Type, ulong> _dictionary = new Dictionary<Type, ulong>();

		public ulong GetBit<T>()
        {
			return GetBit(typeof(T));
        }

		public ulong GetBit(Type type)
        {
			ulong bit;
			lock(_dictionary)
            {
				if (!_dictionary.TryGetValue(type, out bit))
				{
					// Only 64 bits exist; from the 65th type on, no bit is left to give, so the
					// request is refused.
					if (_currentBit >= 64)
						throw new InvalidOperationException("Only 64 distinct types can be assigned a bit.");
					bit = (1ul << _currentBit);
					_dictionary.Add(type, bit);
					_currentBit++;
				}
			}

			return bit;
        }
	}
}
