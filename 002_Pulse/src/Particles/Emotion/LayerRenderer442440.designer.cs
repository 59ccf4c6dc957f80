namespace Pulse.Particles.Emotion
{
	public class LayerRenderer442440 : LayerRenderer
	{
	}
}
