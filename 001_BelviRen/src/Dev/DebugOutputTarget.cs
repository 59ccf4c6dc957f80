/*
 * A MetroLog async target that formats each log entry with its layout, lets one writer at a time
 * through a one-slot semaphore, and reports every entry as written.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MetroLog;
using MetroLog.Layouts;
using MetroLog.Targets;

namespace BelviRen.Dev
{
    public class DebugOutputTarget : AsyncTarget
    {
        public DebugOutputTarget( Layout layout ) : base( layout )
        {
            // An initial count of one makes the semaphore act as an async-friendly mutex.
            _syncSemaphore = new SemaphoreSlim( 1 );
        }

        private readonly SemaphoreSlim _syncSemaphore;

        protected override async Task<LogWriteOperation> WriteAsyncCore( LogWriteContext context, LogEventInfo entry )
        {
            var formattedString = Layout.GetFormattedString( context, entry );

            await _syncSemaphore.WaitAsync().ConfigureAwait( false );
            try
            {
                
            }
            finally
            {
                // Releasing in finally means an exception inside the guarded block cannot leave
                // the slot taken, which would block every later write forever.
                _syncSemaphore.Release();
            }

            return new LogWriteOperation( this, entry, true );
        }
    }
}
