/*
 * Stores the native pointer and byte count handed to SubmitData and exposes them as Data and
 * DataSize, so an OpenSL voice can pass them straight to its player.
 */
using System;
using Pulse.Audio;

namespace Pulse.Internal.Audio.OpenSL
{
    public class OpenSlAudioBuffer: AudioBuffer
    {
        private IntPtr _data;
        private int _dataSize;
        
        public OpenSlAudioBuffer(byte[] data):
            base(data)
        {
        }
    
        public IntPtr Data
        {
            get
            {
                return _data;
            }
        }

        public int DataSize
        {
            get
            {
                return _dataSize;
            }
        }

        /// <summary>
        /// The PCM format is not kept; until this runs, Data is IntPtr.Zero and DataSize is 0.
        /// </summary>
        protected override void SubmitData(PcmFormat format, IntPtr data, int dataSize)
        {
            _data = data;
            _dataSize = dataSize;
        }
    }
}
