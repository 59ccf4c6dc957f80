namespace Pulse.Particles.Emotion
{
	public class LayerUpdater1048616 : LayerUpdater
	{
	}
}
