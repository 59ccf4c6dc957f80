using Pulse.Audio;
using Pulse.Platform;

namespace Pulse.AudioPlayers
{
    /// <summary>
    /// Plays audio through a source voice taken from the platform's audio device when playing
    /// starts and given back when it stops. Volume and Looping may be set at any time.
    /// </summary>
    public abstract class AbstractPlayer : Disposable
    {
        protected readonly AudioDevice Device;
        protected SourceVoice Voice;
        readonly PcmFormat _format;
        float _volume = 1f;

        protected AbstractPlayer(IPlatform platform, PcmFormat format)
        {
            Device = platform.AudioDevice;
            _format = format;
        }

        public PlayerState State { get; private set; }

        public bool Looping { get; set; }

        public float Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                if (Voice != null)
                    Voice.Volume = value;
            }
        }

        /// <summary>
        /// Starts from the beginning; does nothing while playing, paused or when no voice is free.
        /// </summary>
        public void Play()
        {
            if (State != PlayerState.Stopped)
                return;
            Voice = Device.AllocateSourceVoice(_format);
            if (Voice == null)
                return;
            Voice.Volume = _volume;
            Voice.BufferEnd += OnBufferEnd;
            State = PlayerState.Playing;
            Start();
            Voice.Play();
        }

        public void Pause()
        {
            if (State == PlayerState.Playing)
            {
                Voice.Pause();
                State = PlayerState.Paused;
            }
        }

        public void Resume()
        {
            if (State == PlayerState.Paused)
            {
                Voice.Resume();
                State = PlayerState.Playing;
            }
        }

        public void Stop()
        {
            if (State == PlayerState.Playing || State == PlayerState.Paused)
            {
                var voice = Voice;
                Voice = null;
                voice.BufferEnd -= OnBufferEnd;
                voice.Stop();
                Device.FreeAudioVoice(voice);
                State = PlayerState.Stopped;
            }
        }

        /// <summary>
        /// Queues the first data on Voice before it plays.
        /// </summary>
        protected abstract void Start();

        /// <summary>
        /// A queued buffer has been played.
        /// </summary>
        protected abstract void OnBufferEnd();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Stop();
            State = PlayerState.Disposed;
        }
    }

    /// <summary>
    /// Plays a sound held whole in memory, again from the start while Looping.
    /// </summary>
    public class SoundPlayer : AbstractPlayer
    {
        readonly SoundResource _sound;

        public SoundPlayer(IPlatform platform, SoundResource sound) : base(platform, sound.Format)
        {
            _sound = sound;
        }

        protected override void Start()
        {
            Voice.EnqueBuffer(_sound.AudioBuffer);
        }

        protected override void OnBufferEnd()
        {
            if (Looping && Voice != null)
                Voice.EnqueBuffer(_sound.AudioBuffer);
            else
                Stop();
        }
    }

    /// <summary>
    /// Plays decoded audio through a ring of buffers, each about a quarter of a second long: when
    /// one has played it is filled with the next data and queued again. While Looping the decoder
    /// seeks back to the start at the end of the data.
    /// </summary>
    public class StreamingPlayer : AbstractPlayer
    {
        readonly IAudioDecoder _decoder;
        readonly AudioBuffer[] _buffers;
        int _next;
        int _queued;

        public StreamingPlayer(IPlatform platform, IAudioDecoder decoder, int buffersCount) : base(platform, decoder.Format)
        {
            _decoder = decoder;
            var format = decoder.Format;
            var size = format.SampleRate * format.Channels * format.Bits / 8 / 4;
            _buffers = new AudioBuffer[buffersCount];
            for (int i = 0; i < buffersCount; i++)
                _buffers[i] = Device.CreateAudioBuffer(new byte[size]);
        }

        protected override void Start()
        {
            if (_decoder.CanSeek())
                _decoder.Seek(0);
            _next = 0;
            _queued = 0;
            for (int i = 0; i < _buffers.Length; i++)
                QueueNext();
        }

        protected override void OnBufferEnd()
        {
            _queued--;
            if (Voice != null)
                QueueNext();
            if (_queued == 0)
                Stop();
        }

        void QueueNext()
        {
            var buffer = _buffers[_next];
            var data = buffer.PcmDataBuffer;
            var read = _decoder.Read(data, 0, data.Length);
            if (read <= 0 && Looping && _decoder.CanSeek())
            {
                _decoder.Seek(0);
                read = _decoder.Read(data, 0, data.Length);
            }
            if (read <= 0)
                return;
            buffer.SubmitDataBuffer(_decoder.Format, read);
            Voice.EnqueBuffer(buffer);
            _queued++;
            _next = (_next + 1) % _buffers.Length;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (var buffer in _buffers)
                    buffer.Dispose();
                _decoder.Dispose();
            }
        }
    }
}
