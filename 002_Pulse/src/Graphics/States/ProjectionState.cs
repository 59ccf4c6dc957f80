/*
 * Keeps a fixed ProjectionDescription; unlike the sibling states, it takes no graphics device.
 */
namespace Pulse.Graphics.States
{
	public abstract class ProjectionState
	{
		public readonly ProjectionDescription Description;

		protected ProjectionState(ProjectionDescription description)
		{
			Description = description;
		}
	}
}
