/*
 * Gathers a platform's services (graphics, view, audio, touch, input, game thread, files and
 * motion) behind one disposable object. IsDisposed reports whether disposal has happened.
 * GetMediaProvider returns a plain object looked up by Type, so callers cast the result.
 */
using System;
using Pulse.Audio;
using Pulse.Graphics;
using Pulse.Input;
using Pulse.Platform;
using Pulse.Storage;
using Pulse.Sensors;

namespace Pulse.Platform
{
	public interface IPlatform : IDisposable
	{
		Boolean IsDisposed { get; }
		
		IGraphicsDevice GraphicsDevice { get; }
		IGameView GameView { get; }
		
		AudioDevice AudioDevice { get; }
		
		TouchPanel TouchPanel { get; }
		
		IInputManager InputManager { get; }
		
		IThreadEnvironment GameThreadEnvironment { get; }
		
		IFileSystem FileSystem { get; }

		DeviceMotion DeviceMotion { get; }

		object GetMediaProvider (Type type);
	}
}
