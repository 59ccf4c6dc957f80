/*
 * Creates an OpenSL engine and drives its source voices by polling rather than by callbacks. A
 * background thread wakes every 5 ms, takes the shared LockObject and has each voice check its
 * player's buffer state. The player operations are thin wrappers over SL calls keyed by a player
 * handle. Mastering-volume changes re-apply every voice's volume under the same lock. Dispose
 * stops the thread and waits for it before releasing the engine.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Pulse.Audio;
using Pulse.Internal.Audio.OpenSL;
using Pulse.Internal.NativeBindings.OpenSL;


namespace Pulse.Internal.Audio.OpenSL
{
    public class OpenSlPullingAudioDevice : AudioDevice
    {
        private readonly Thread _thread;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IntPtr _engine;
        
        public OpenSlPullingAudioDevice (int maxVoicesCount): 
            base (maxVoicesCount)
        {
            SL.CreateEngine(out _engine);
            MasteringVoice = new MasteringVoice (this);
            MasteringVoice.VolumeChange += MasteringVoice_VolumeChange;
            _cancellationTokenSource = new CancellationTokenSource();
            // Polling starts inside the constructor, before any voice exists; the loop walks an
            // empty list until voices are added.
            _thread = new Thread (()  => Pooling (AllAudioVoices, LockObject, _cancellationTokenSource.Token));
            _thread.Start();
        }

        /// <summary>
        /// The effective player volume is voice volume times master volume (see SetVolume), so each
        /// player must be recomputed when the master changes.
        /// </summary>
        private void MasteringVoice_VolumeChange (float obj)
        {
            lock (LockObject) {
                for (var i =0; i< AllAudioVoices.Count; i++) {
                    var voice = (OpenSlPullingSourceVoice)AllAudioVoices[i];
                    SetVolume (voice.Player, voice.Volume);
                }
            }
        }

        public void DoneSlPlayer (IntPtr player)
        {
            SL.PlayerDone (player);
        }

        public void SetBuffer (IntPtr player, IntPtr data, int size)
        {
            SL.SetBuffer (player, data, size);
        }

        public virtual void Play (IntPtr player)
        {
            SL.Play (player);
        }

        public virtual void Pause (IntPtr player)
        {
            SL.Pause (player);
        }

        public virtual void Stop (IntPtr player)
        {
            SL.Stop (player);
            // Clearing the queue drops any buffer still held by the player, so the next enqueue
            // starts from an empty player queue.
            SL.ClearQueue (player);
        }

        public void SetVolume (IntPtr player, float volume)
        {
            volume *= MasteringVoice.Volume;
            // Converts linear gain to millibels (20·log10 gives decibels, ×100 gives millibels).
            // For example, 0.5 × master 1.0 gives log10(0.5) ≈ -0.301, so about -602.
            var sl = (float)(Math.Log10 (volume) * 20 * 100);
            // Keeps the value within 0 and the short minimum. Gains above 1 give positive values,
            // which become 0 here.
            sl = MathHelper.Clamp (sl, -32768, 0);
            SL.SetVolume (player, (short)sl);
        }
        
        protected override SourceVoice CreateSourceVoice(PcmFormat format)
        {
            OpenSlPullingSourceVoice result = null;

            IntPtr player;
            // OpenSL gives sampling rates in milliHertz, so 44100 becomes 44100000; Bits is cast
            // directly to the sample-format enum.
            SL.CreatePlayer(_engine, out player, format.Channels, (SL.SampleFormat)format.Bits, (SL.SamplingRate)(format.SampleRate*1000));
            // If player creation fails, no voice is built and null is returned to the caller.
            if (player != IntPtr.Zero)
            {
                SL.RegisterFinishBufferCallback(player);

                result = new OpenSlPullingSourceVoice(this, format, player);
            }

            return result;
        }

        public override AudioBuffer CreateAudioBuffer(byte[] buffer)
        {
            return new OpenSlAudioBuffer(buffer);
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // The polling thread is cancelled and joined before EngineDone, so no poll can
                // touch players after the engine is released.
                _cancellationTokenSource.Cancel();
                _thread.Join();
                _cancellationTokenSource.Dispose();
                SL.EngineDone(_engine);
            }
        }

        internal static SL.BufferState CheckBufferStatus (IntPtr player)
        {
            SL.BufferState state;
            SL.GetBufferState (player, out state);
            return state;
        }

        /// <summary>
        /// Holds the lock across the whole pass, so enqueue, stop and volume changes made under
        /// LockObject cannot interleave with a check. Every voice is cast to
        /// OpenSlPullingSourceVoice.
        /// </summary>
        private static void Pooling (IReadOnlyList<AudioVoice> allAudioVoices, object lockObject, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                lock (lockObject) {
                    for (var i=0; i<allAudioVoices.Count; i++) 
                        ((OpenSlPullingSourceVoice)allAudioVoices[i]).CheckBufferStatus();
                }

                Thread.Sleep(5);
            }
        }
    }
}
