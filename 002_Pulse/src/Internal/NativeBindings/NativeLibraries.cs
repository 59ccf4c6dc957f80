using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings
{
	/// <summary>
	/// Maps the Android library names that the bindings import to this machine's libraries, once,
	/// when the engine's module loads: Tremor's name to Debian's libvorbisfile, whose ov_* entry
	/// points have the signatures that OggVorbisFile declares, libwebp to Debian's, and each other
	/// name to the library of that name beside this assembly (built from stubs/native), else to the
	/// system's.
	/// </summary>
	internal static class NativeLibraries
	{
		private static readonly string[][] Names =
		{
			new[] { "libtremor.so", "libvorbisfile.so.3" },
			new[] { "libfreetype.so", "libfreetype.so.6" },
			new[] { "BinkAndroid", "libBinkAndroid.so" },
			new[] { "libwebp", "libwebp.so.7" }
		};

#pragma warning disable CA2255
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Register()
		{
			NativeLibrary.SetDllImportResolver(typeof(NativeLibraries).Assembly, Resolve);
		}

		private static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? searchPath)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				if (Names[i][0] == name)
				{
					name = Names[i][1];
				}
			}

			IntPtr handle;
			var besideAssembly = Path.Combine(Path.GetDirectoryName(assembly.Location) ?? ".", name);
			if (File.Exists(besideAssembly) && NativeLibrary.TryLoad(besideAssembly, out handle))
			{
				return handle;
			}
			return NativeLibrary.TryLoad(name, out handle) ? handle : IntPtr.Zero;
		}
	}
}
