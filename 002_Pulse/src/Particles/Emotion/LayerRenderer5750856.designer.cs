namespace Pulse.Particles.Emotion
{
	public class LayerRenderer5750856 : LayerRenderer
	{
	}
}
