namespace Pulse.Particles.Emotion
{
	public class LayerUpdater442616 : LayerUpdater
	{
	}
}
