/*
 * Feeds one OpenSL player from a queue of buffers whose head is the buffer currently set on the
 * player. Enqueueing into an empty queue hands the buffer to the player at once. Later buffers
 * wait until the device's polling thread calls CheckBufferStatus. On a finished state, that method
 * drops the head, submits the next buffer and raises the buffer-end notification. _buffers also
 * serves as the lock between the polling thread and callers. A GCHandle keeps the voice reachable
 * until Dispose frees it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pulse.Audio;
using Pulse.Internal.NativeBindings.OpenSL;

namespace Pulse.Internal.Audio.OpenSL
{
    public class OpenSlPullingSourceVoice: SourceVoice
    {
        internal GCHandle HandleOfThis;

        internal readonly IntPtr Player;

        private readonly Queue<OpenSlAudioBuffer> _buffers;
                  
        public OpenSlPullingSourceVoice(OpenSlPullingAudioDevice device, PcmFormat format, IntPtr player): 
            base(device, format)
        {
            HandleOfThis = GCHandle.Alloc (this);
            _buffers = new Queue<OpenSlAudioBuffer> ();
            Player = player;
            device.SetVolume (Player, Volume);
        }

        internal void CheckBufferStatus()
        {
            var shouldDoEnd = false;
            OpenSlAudioBuffer buffer = null;
            // Only the state query and queue update happen under the lock; SetBuffer and
            // DoBufferEnd run after it is released.
            lock (_buffers) {
                var state = OpenSlPullingAudioDevice.CheckBufferStatus (Player);
                if (state == SL.BufferState.SL_PLAYSTATE_BUFFER_FINISH) {
                    // A finish reported with an empty queue, for example after DoStop cleared it,
                    // is ignored and raises no buffer end.
                    if (_buffers.Count > 0) {
                        shouldDoEnd = true;
                        _buffers.Dequeue ();
                        if (_buffers.Count > 0) {
                            buffer = _buffers.Peek();
                        }
                    }
                }
            }

            // Example: with queue [A, B], A finishing dequeues A, peeks B and submits B here; with
            // only [A], nothing is submitted.
            if (buffer != null) {
                ((OpenSlPullingAudioDevice)AudioDevice).SetBuffer (Player, buffer.Data, buffer.DataSize);
            }

            if (shouldDoEnd) {
                DoBufferEnd();
            }
        }

        protected override void DoEnqueBuffer(AudioBuffer buffer)
        {
            lock (_buffers) {
                // Only an empty queue submits immediately, because a non-empty queue means the
                // player already holds its head buffer.
                if (_buffers.Count == 0) {
                    var current = (OpenSlAudioBuffer)buffer;
                    ((OpenSlPullingAudioDevice)AudioDevice).SetBuffer (Player, current.Data, current.DataSize);
                }
                _buffers.Enqueue ((OpenSlAudioBuffer)buffer);
            }
        }

        protected override void DoPlay ()
        {
            ((OpenSlPullingAudioDevice)AudioDevice).Play (Player);
        }

        protected override void DoPause()
        {
            ((OpenSlPullingAudioDevice)AudioDevice).Pause (Player);
        }

        protected override void DoResume()
        {
            ((OpenSlPullingAudioDevice)AudioDevice).Play (Player);
        }

        protected override void DoStop()
        {
            ((OpenSlPullingAudioDevice)AudioDevice).Stop(Player);
            // The queue is cleared after the player queue is cleared, so the next enqueue sees an
            // empty queue and submits right away.
            lock (_buffers) {           
                _buffers.Clear();
            }
        }

        protected override void SetVolume(float volume)
        {
            ((OpenSlPullingAudioDevice)AudioDevice).SetVolume(Player, volume);
        }
        
        protected override void Dispose(bool disposing)
        {       
            if (disposing)
            {
                ((OpenSlPullingAudioDevice)AudioDevice).DoneSlPlayer (Player);
                // The player is released and the handle freed before the base dispose runs.
                HandleOfThis.Free ();
            }
            
            base.Dispose(disposing);
        }
    }
}
