namespace Pulse.Particles.Emotion
{
	public class LayerRenderer7848008 : LayerRenderer
	{
	}
}
