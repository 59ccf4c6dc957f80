namespace Pulse.Particles.Emotion
{
	public class LayerUpdater7848184 : LayerUpdater
	{
	}
}
