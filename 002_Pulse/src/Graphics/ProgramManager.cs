namespace Pulse.Graphics
{
    /// <summary>
    /// One program per type and defines, built by the device on first use.
    /// </summary>
    public class ProgramManager : AbstractContentManager<AbstractProgram, ProgramDescription>
    {
        public ProgramManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
        }

        protected override AbstractProgram CreateResource(ProgramDescription description)
        {
            return Device.CreateProgram(description);
        }
    }
}
