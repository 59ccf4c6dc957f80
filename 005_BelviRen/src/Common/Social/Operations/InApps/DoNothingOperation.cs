/*
 * An operation that finishes at once without doing any work, for places that need an operation but
 * nothing should run.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Utils;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Social.Operations.InApps
{
    public class DoNothingOperation : BaseAsyncOperation
    {
        public DoNothingOperation()
        {

        }
        protected override Task InternalExecute(CancellationToken token)
        {
            // Returns an already completed task and does not use the token.
            return Task.FromResult(VoidType.Value);
        }
    }
}
