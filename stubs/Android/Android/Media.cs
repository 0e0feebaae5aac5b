// Stand-in for Android.Media of Mono.Android. The speaker is the file speaker.wav in the device folder
// (16-bit mono PCM, header kept up to date): an AudioTrack adds what it plays there in real time, tracks that
// play together are summed. MediaPlayer plays a 16-bit WAV file ("[sound] <file>"): it adds the file's samples
// (its first channel) to the speaker and takes the file's duration. The AAC encoder and the MP4 muxer pass the
// samples through to the output file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Java.Nio;

namespace Android.Media
{
    public enum ChannelOut { Mono = 4 }

    public enum Encoding { Pcm16bit = 2, PcmFloat = 4 }

    public enum AudioTrackMode { Static = 0, Stream = 1 }

    public enum AudioTrackState { Uninitialized = 0, Initialized = 1 }

    public enum WriteMode { Blocking = 0 }

    public enum AudioUsageKind { Media = 1 }

    public enum TrackStatus { Success = 0 }

    public enum MuxerOutputType { Mpeg4 = 0 }

    public enum MediaCodecConfigFlags { Encode = 1 }

    [Flags]
    public enum MediaCodecBufferFlags { None = 0, CodecConfig = 2, EndOfStream = 4 }

    public enum MediaCodecInfoState { TryAgainLater = -1, OutputFormatChanged = -2, OutputBuffersChanged = -3 }

    public enum MediaError { Unknown = 1 }

    internal static class Speaker
    {
        private const int HeaderSize = 44;

        private static string FileName => Path.Combine(Phone.Folder, "speaker.wav");

        public static long End
        {
            get
            {
                lock (typeof(Speaker))
                {
                    var info = new FileInfo(FileName);
                    return info.Exists ? Math.Max(0, info.Length - HeaderSize) / 2 : 0;
                }
            }
        }

        public static void Play(ref long position, float[] samples, int count, int sampleRate)
        {
            lock (typeof(Speaker))
            {
                using var file = new FileStream(FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                var reader = new BinaryReader(file);
                var writer = new BinaryWriter(file);
                int fileRate = sampleRate;
                if (file.Length < HeaderSize)
                    WriteHeader(writer, fileRate, 0);
                else
                {
                    file.Position = 24;
                    fileRate = reader.ReadInt32();
                }

                int frames = (int)((long)count * fileRate / sampleRate);
                long end = (file.Length - HeaderSize) / 2;
                position = Math.Min(position, end);
                file.Position = HeaderSize + position * 2;
                var mixed = new short[frames];
                for (int i = 0; i < frames; i++)
                {
                    float sample = samples[(int)((long)i * sampleRate / fileRate)];
                    if (position + i < end)
                        sample += reader.ReadInt16() / 32768f;
                    mixed[i] = (short)(Math.Max(-1f, Math.Min(1f, sample)) * 32767);
                }
                file.Position = HeaderSize + position * 2;
                foreach (var sample in mixed)
                    writer.Write(sample);
                position += frames;
                WriteHeader(writer, fileRate, (int)(file.Length - HeaderSize));
            }
        }

        private static void WriteHeader(BinaryWriter writer, int sampleRate, int dataSize)
        {
            writer.Seek(0, SeekOrigin.Begin);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataSize);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(sampleRate);
            writer.Write(sampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            writer.Flush();
        }
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetUsage(AudioUsageKind usage) => this;

            public AudioAttributes Build() => new AudioAttributes();
        }
    }

    public class AudioFormat : Java.Lang.Object
    {
        internal int SampleRate { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AudioFormat format = new AudioFormat();

            /// <summary>
            /// The encoding and channel mask are ignored, so every track plays as mono and only the
            /// Write overload used decides how data is read.
            /// </summary>
            public Builder SetEncoding(Encoding encoding) => this;

            public Builder SetChannelMask(ChannelOut mask) => this;

            public Builder SetSampleRate(int sampleRate)
            {
                format.SampleRate = sampleRate;
                return this;
            }

            public AudioFormat Build() => format;
        }
    }

    public class AudioTrack : Java.Lang.Object
    {
        private const int ChunkMilliseconds = 10;

        private readonly AudioFormat format;
        private readonly AudioTrackMode mode;
        private readonly List<float> staticData = new List<float>();
        private volatile bool playing;
        private volatile float volume = 1;
        private int loopStart, loopEnd, loopCount;
        private long speakerPosition;
        private Stopwatch clock;
        private long framesPlayed;
        private Thread staticPlayer;

        /// <summary>
        /// The attributes, buffer size and session id are ignored.
        /// </summary>
        public AudioTrack(AudioAttributes attributes, AudioFormat format, int bufferSizeInBytes, AudioTrackMode mode, int sessionId)
        {
            this.format = format;
            this.mode = mode;
            State = AudioTrackState.Initialized;
        }

        public static float MaxVolume => 1f;

        public static float MinVolume => 0f;

        public AudioTrackState State { get; private set; }

        public static int GetMinBufferSize(int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat)
        {
            // Returns a tenth of a second of mono data, not Android's device-dependent figure:
            // 44100 Hz at 16 bits gives 4410 * 2 = 8820 bytes.
            return sampleRateInHz / 10 * (audioFormat == Encoding.PcmFloat ? 4 : 2);
        }

        public TrackStatus SetVolume(float gain)
        {
            volume = gain;
            return TrackStatus.Success;
        }

        public TrackStatus SetLoopPoints(int startInFrames, int endInFrames, int loopCount)
        {
            loopStart = startInFrames;
            loopEnd = endInFrames;
            this.loopCount = loopCount;
            return TrackStatus.Success;
        }

        public void Play()
        {
            if (playing)
                return;
            speakerPosition = Speaker.End;
            framesPlayed = 0;
            clock = Stopwatch.StartNew();
            playing = true;
            if (mode == AudioTrackMode.Static)
            {
                staticPlayer = new Thread(PlayStatic) { IsBackground = true };
                staticPlayer.Start();
            }
        }

        /// <summary>
        /// Pause ends playback just as Stop does; a later Play starts a static track from its first
        /// frame, where Android resumes at the paused position.
        /// </summary>
        public void Pause() => StopPlaying();

        public void Stop() => StopPlaying();

        /// <summary>
        /// Does nothing; Android discards data written but not yet played.
        /// </summary>
        public void Flush() { }

        public void Release()
        {
            StopPlaying();
            State = AudioTrackState.Uninitialized;
        }

        private void StopPlaying()
        {
            playing = false;
            if (staticPlayer != Thread.CurrentThread)
                staticPlayer?.Join();
            staticPlayer = null;
        }

        public int Write(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            var samples = new float[sizeInBytes / 2];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = BitConverter.ToInt16(audioData, offsetInBytes + 2 * i) / 32768f;
            WriteSamples(samples);
            return sizeInBytes;
        }

        public int Write(float[] audioData, int offsetInFloats, int sizeInFloats, WriteMode writeMode)
        {
            var samples = new float[sizeInFloats];
            Array.Copy(audioData, offsetInFloats, samples, 0, sizeInFloats);
            WriteSamples(samples);
            return sizeInFloats;
        }

        private void WriteSamples(float[] samples)
        {
            if (mode == AudioTrackMode.Static)
            {
                staticData.AddRange(samples);
                return;
            }
            int chunk = format.SampleRate * ChunkMilliseconds / 1000;
            // Writes made while the track is not playing are dropped, unlike Android, which
            // buffers data written before Play; the write mode is ignored, and each write blocks
            // about as long as its audio lasts.
            for (int offset = 0; offset < samples.Length && playing; offset += chunk)
                PlayChunk(new ArraySegment<float>(samples, offset, Math.Min(chunk, samples.Length - offset)));
        }

        private void PlayStatic()
        {
            int chunk = format.SampleRate * ChunkMilliseconds / 1000;
            int position = 0, loopsDone = 0;
            var buffer = new List<float>(chunk);
            while (playing && position < staticData.Count)
            {
                buffer.Clear();
                while (buffer.Count < chunk && position < staticData.Count)
                {
                    buffer.Add(staticData[position++]);
                    if (position == loopEnd && loopEnd > loopStart && (loopCount == -1 || loopsDone++ < loopCount))
                        position = loopStart;
                }
                PlayChunk(buffer);
            }
            playing = false;
        }

        private void PlayChunk(IList<float> chunk)
        {
            if (framesPlayed * 1000 / format.SampleRate < clock.ElapsedMilliseconds - 50)
            {
                speakerPosition = Speaker.End;
                framesPlayed = 0;
                clock.Restart();
            }
            var samples = new float[chunk.Count];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = chunk[i] * volume;
            Speaker.Play(ref speakerPosition, samples, samples.Length, format.SampleRate);
            framesPlayed += samples.Length;
            int wait = (int)(framesPlayed * 1000 / format.SampleRate - clock.ElapsedMilliseconds);
            if (wait > 0)
                Thread.Sleep(wait);
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        private string path;
        private CancellationTokenSource playing;

        public event EventHandler Prepared;
        public event EventHandler Completion;
        public event EventHandler<ErrorEventArgs> Error;

        public bool IsPlaying => playing != null;

        public void SetDataSource(string path) => this.path = path;

        /// <summary>
        /// Only checks that the file exists, and raises Prepared or Error on a thread-pool thread,
        /// whereas Android delivers these callbacks on a looper thread.
        /// </summary>
        public void PrepareAsync()
        {
            Task.Run(() =>
            {
                if (File.Exists(path))
                    Prepared?.Invoke(this, EventArgs.Empty);
                else
                    Error?.Invoke(this, new ErrorEventArgs { What = MediaError.Unknown });
            });
        }

        public void Start()
        {
            byte[] wav = File.ReadAllBytes(path);
            int channels = BitConverter.ToInt16(wav, 22);
            var samples = new float[(wav.Length - 44) / 2 / channels];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = BitConverter.ToInt16(wav, 44 + 2 * channels * i) / 32768f;
            long speakerPosition = Speaker.End;
            Speaker.Play(ref speakerPosition, samples, samples.Length, BitConverter.ToInt32(wav, 24));
            var duration = TimeSpan.FromSeconds((double)(wav.Length - 44) / BitConverter.ToInt32(wav, 28));
            Phone.Print($"[sound] {Path.GetFileName(path)}");
            var cancellation = playing = new CancellationTokenSource();
            Task.Delay(duration, cancellation.Token).ContinueWith(t =>
            {
                playing = null;
                Completion?.Invoke(this, EventArgs.Empty);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// The whole sound is already in the speaker file, so Stop only clears IsPlaying and
        /// suppresses Completion; it does not silence the sound as Android would.
        /// </summary>
        public void Stop()
        {
            playing?.Cancel();
            playing = null;
        }

        public void Reset()
        {
            Stop();
            path = null;
        }

        public void Release() => Stop();

        public class ErrorEventArgs : EventArgs
        {
            public MediaError What { get; set; }

            public int Extra { get; set; }
        }
    }

    public class MediaCrypto : Java.Lang.Object
    {
    }

    public class MediaFormat : Java.Lang.Object
    {
        public const string KeyBitRate = "bitrate";

        internal Dictionary<string, int> Integers { get; } = new Dictionary<string, int>();

        public static MediaFormat CreateAudioFormat(string mime, int sampleRate, int channelCount)
        {
            var format = new MediaFormat();
            format.SetInteger("sample-rate", sampleRate);
            format.SetInteger("channel-count", channelCount);
            return format;
        }

        public void SetInteger(string name, int value) => Integers[name] = value;
    }

    public class MediaCodec : Java.Lang.Object
    {
        private ByteBuffer[] buffers;
        private readonly bool[] busy = new bool[2];
        private readonly Queue<(int index, BufferInfo info)> output = new Queue<(int, BufferInfo)>();
        private bool formatReported;

        public MediaFormat OutputFormat { get; private set; }

        /// <summary>
        /// Any MIME type gives the same pass-through encoder.
        /// </summary>
        public static MediaCodec CreateEncoderByType(string type) => new MediaCodec();

        public void Configure(MediaFormat format, Views.Surface surface, MediaCrypto crypto, MediaCodecConfigFlags flags)
        {
            OutputFormat = format;
            int size = format.Integers.TryGetValue("max-input-size", out var max) ? max : 16384;
            buffers = new[] { new ByteBuffer(size), new ByteBuffer(size) };
        }

        public void Start() { }

        public ByteBuffer[] GetInputBuffers() => buffers;

        public ByteBuffer[] GetOutputBuffers() => buffers;

        /// <summary>
        /// The timeout is ignored: with both buffers queued this gives -1 at once, the value
        /// Android returns after a timeout.
        /// </summary>
        public int DequeueInputBuffer(long timeoutUs) => Array.IndexOf(busy, false);

        public void QueueInputBuffer(int index, int offset, int size, long presentationTimeUs, MediaCodecBufferFlags flags)
        {
            busy[index] = true;
            output.Enqueue((index, new BufferInfo { Offset = offset, Size = size, Flags = flags}));
        }

        public int DequeueOutputBuffer(BufferInfo info, long timeoutUs)
        {
            if (!formatReported)
            {
                formatReported = true;
                return (int)MediaCodecInfoState.OutputFormatChanged;
            }
            if (output.Count == 0)
                return (int)MediaCodecInfoState.TryAgainLater;
            var (index, queued) = output.Dequeue();
            info.Offset = queued.Offset;
            info.Size = queued.Size;
            info.Flags = queued.Flags;
            return index;
        }

        public void ReleaseOutputBuffer(int index, bool render) => busy[index] = false;

        public void Release() { }

        public class BufferInfo : Java.Lang.Object
        {
            public int Offset { get; set; }
            public int Size { get; set; }
            public MediaCodecBufferFlags Flags { get; set; }
        }
    }

    public class MediaMuxer : Java.Lang.Object
    {
        private readonly Stream stream;
        private readonly bool ownsStream;

        public MediaMuxer(Java.IO.FileDescriptor fd, MuxerOutputType format)
        {
            stream = fd.Stream;
        }

        public MediaMuxer(string path, MuxerOutputType format)
        {
            stream = File.Create(path);
            ownsStream = true;
        }

        /// <summary>
        /// Every format gets track 0.
        /// </summary>
        public int AddTrack(MediaFormat format) => 0;

        public void Start() { }

        public void WriteSampleData(int trackIndex, ByteBuffer byteBuf, MediaCodec.BufferInfo bufferInfo)
        {
            // The bytes are appended as they are, with no MP4 container, and the presentation time
            // is ignored, so the output is not an MP4 file like the one Android's muxer writes.
            stream.Write(byteBuf.Bytes, bufferInfo.Offset, bufferInfo.Size);
        }

        public void Stop() => stream.Flush();

        public void Release()
        {
            if (ownsStream)
                stream.Dispose();
        }
    }
}
