/*
 * Base for render effects. Each subclass takes an interface bit mask from a shared Type2Bit
 * registry. It implements Begin to bind a shader program on the device, End to release it, and
 * Equals to compare settings. GetProgram remembers the last defines key and program, so repeated
 * Begin calls with an unchanged key skip the program manager.
 */
using System;
using System.Collections.Concurrent;

namespace Pulse.Graphics
{
    public abstract class Effect: IEquatable<Effect>
	{
		private IProgram _program;
		private UInt64 _defines;
        public static readonly int MaxInterfacesCount = MathHelper.BitsCount(Int32.MaxValue);

        #region Static methods & fields

        private static readonly Type2Bit Type2Bit = new Type2Bit();

        public static int GetInterfaceMask(Type type)
        {
            return (int)Type2Bit.GetBit(type);
        }

        public static int GetInterfaceMask<T>()
        {
            return GetInterfaceMask(typeof(T));
        }

        #endregion

        public readonly int ImplementedInterfacesMask;
        public readonly IGraphicsDevice Device;
        public readonly RenderSupport RenderSupport;

        public abstract void Begin();
        public abstract void End();
        public abstract bool Equals(Effect other);

	    protected Effect(RenderSupport renderSupport, int implementedInterfacesMask)
		{
			RenderSupport = renderSupport;
			Device = renderSupport.GraphicsDevice;
            ImplementedInterfacesMask = implementedInterfacesMask;
		}

		protected T GetProgram<T>(ulong defines) where T: class
		{
			// A new key or an empty cache asks ProgramManager for a program of type T with those
			// defines; otherwise the cached program is returned.
			if(_defines!=defines || _program==null)
			{
				_defines = defines;
                _program = RenderSupport.ProgramManager.GetResource( new ProgramDescription { Defines = defines, Type = typeof(T) } );
			}
			return _program as T;
		}
	}
}
