/*
 * Pairs a TaskFactory with a set of TaskCreationOptions.
 */
using System.Threading.Tasks;

namespace Pulse
{
    public struct TaskFactoryAwaiterDescription
    {
        public TaskFactory TaskFactory;
        public TaskCreationOptions Options;
    }
}
