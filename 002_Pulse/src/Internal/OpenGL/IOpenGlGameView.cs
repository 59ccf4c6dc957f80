/*
 * Extends IGameView with the OpenGL abstract target view used as its frame buffer.
 */
using Pulse.Platform;

namespace Pulse.Internal.OpenGL
{
	internal interface IOpenGlGameView: IGameView
	{
		OpenGlAbstractTargetView FrameBufferView { get; }
	}
}
