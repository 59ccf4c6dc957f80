/*
 * Access modes for mapping a buffer. The values start at 1, so default(BufferMapMode) is not a
 * named member.
 */
namespace Pulse.Graphics
{
    public enum BufferMapMode
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        WriteDiscard = 4,
        WriteNoOverwrite = 5,
    }
}
