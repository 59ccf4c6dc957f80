/*
 * Position tied to one bone by index, with a float weight.
 */
namespace Pulse.Graphics
{
    public struct BoneVertex
    {
        public Vector2D Position;

        public int BoneIndex;

        public float Weight;
    }
}
