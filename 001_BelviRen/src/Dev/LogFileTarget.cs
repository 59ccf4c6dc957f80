/*
 * Appends each formatted log entry as one line to a file reached through ILocalFileSystem, opening
 * the file, seeking to its end and closing it again for every entry. A one-slot semaphore makes
 * concurrent writes take turns so lines from parallel log calls do not interleave. An IOException
 * is swallowed and the entry is still reported as written.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MetroLog;
using MetroLog.Layouts;
using MetroLog.Targets;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Dev
{
    public class LogFileTarget : AsyncTarget
    {
        private readonly ILocalFileSystem _fileSystem;
        private readonly string _filePath;
        private readonly SemaphoreSlim _syncSemaphore;

        public LogFileTarget( Layout layout, ILocalFileSystem fileSystem, string filePath ) : base( layout )
        {
            _fileSystem = fileSystem;
            _filePath = filePath;
            _syncSemaphore = new SemaphoreSlim( 1 );
        }

        protected override async Task<LogWriteOperation> WriteAsyncCore( LogWriteContext context, LogEventInfo entry )
        {
            // Formatting happens before taking the semaphore, so the lock is held only for the
            // file work.
            var formattedString = Layout.GetFormattedString( context, entry );

            await _syncSemaphore.WaitAsync().ConfigureAwait( false );

            try
            {
                try
                {
                    var file = _fileSystem.GetFile( _filePath );

                    // OpenOrCreate lets the first write create the file; later writes reopen it.
                    using ( var stream = file.Open( OpenFileMode.OpenOrCreate, FileAccessMode.Write ) )
                    {
                        //go to end of file
                        stream.Seek( 0, SeekOrigin.End );

                        // Disposing the writer flushes the line and also disposes the stream it
                        // wraps.
                        using ( var writer = new StreamWriter(stream) )
                        {
                            await writer.WriteLineAsync( formattedString ).ConfigureAwait( false );
                        }
                    }
                }
                catch ( IOException )
                {
                    
                }
            }
            finally
            {
                // Released in finally so a non-IO exception still frees the slot for the next
                // write.
                _syncSemaphore.Release();
            }

            return new LogWriteOperation( this, entry, true );
        }
    }
}
