/*
 * Defines a game view with context, display-mode and frame events, run, pause and resume control,
 * and refresh-rate queries.
 */
using System;

namespace Pulse.Platform
{
	[Flags]
	public enum ScreenOrientation
	{
		Unsupported = 0,
		PortraitUp = 1,
		PortraitDown = 2,
		PortraitSensor = 3,
		/// <summary>
		/// Bit 2 (value 4) is unused. PortraitSensor 3 is both portrait bits, LandscapeSensor 24 is
		/// both landscape bits, and All is 27.
		/// </summary>
		LandscapeRight = 1 << 3,
		LandscapeLeft = 1 << 4,
		LandscapeSensor = (1 << 3) | (1 << 4),
		All = LandscapeSensor | PortraitSensor
	}

	public enum ContextStatus
	{
		Lost,
		Normal
	}
	
	public interface IGameView : IDisposable
	{
		event Action ContextReady;
		event Action ContextLost;
		event Action<DisplayMode> DisplayModeChange;

		event Action UpdateFrame;
		event Action RenderFrame;
		event Action SwappingBuffers;

		void Run();
		
		void Pause();
		void Resume();

		bool KeepScreenOn { set; }
		bool Fullscreen { set; }

		ContextStatus Status { get; }

		Single ViewRefreshRate { get; }
		UInt32 RefreshRateDivider { get; }

		DisplayMode CurrentDisplayMode { get; }

		void SwapBuffers ();
	}
}
