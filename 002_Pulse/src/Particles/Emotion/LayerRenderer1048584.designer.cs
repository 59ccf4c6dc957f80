namespace Pulse.Particles.Emotion
{
	public class LayerRenderer1048584 : LayerRenderer
	{
	}
}
