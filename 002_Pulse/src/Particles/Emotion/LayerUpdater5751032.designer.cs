namespace Pulse.Particles.Emotion
{
	public class LayerUpdater5751032 : LayerUpdater
	{
	}
}
