// Stand-in for Java.IO and Java.Nio of Mono.Android: streams and channels over an open device-folder file,
// and the byte buffers of the media codec.
using System;
using System.IO;
using System.Threading.Tasks;
using Java.Nio.Channels;

namespace Java.IO
{
    /// <summary>
    /// Wraps a .NET FileStream in Java-style descriptors, streams, a channel and a byte buffer; the
    /// streams share and close that one FileStream.
    /// </summary>
    public class FileDescriptor : Lang.Object
    {
        internal FileDescriptor(FileStream stream)
        {
            Stream = stream;
        }

        internal FileStream Stream { get; }
    }

    public abstract class InputStream : Lang.Object
    {
        public abstract int Read(byte[] buffer, int offset, int length);

        public virtual void Close() { }
    }

    public class FileInputStream : InputStream
    {
        private readonly FileDescriptor descriptor;

        public FileInputStream(FileDescriptor descriptor)
        {
            this.descriptor = descriptor;
            Channel = new FileChannel(descriptor.Stream);
        }

        public FileChannel Channel { get; }

        public override int Read(byte[] buffer, int offset, int length)
        {
            int read = descriptor.Stream.Read(buffer, offset, length);
            return read == 0 ? -1 : read;
        }

        public override void Close() => descriptor.Stream.Dispose();
    }

    public abstract class OutputStream : Lang.Object
    {
        public abstract Task WriteAsync(byte[] buffer, int offset, int count);

        public virtual Task FlushAsync() => Task.CompletedTask;

        public virtual void Close() { }
    }

    public class FileOutputStream : OutputStream
    {
        private readonly FileDescriptor descriptor;

        public FileOutputStream(FileDescriptor descriptor)
        {
            this.descriptor = descriptor;
            Channel = new FileChannel(descriptor.Stream);
        }

        public FileChannel Channel { get; }

        public override Task WriteAsync(byte[] buffer, int offset, int count) => descriptor.Stream.WriteAsync(buffer, offset, count);

        public override Task FlushAsync() => descriptor.Stream.FlushAsync();

        public override void Close() => descriptor.Stream.Dispose();
    }

    public class ByteArrayOutputStream : OutputStream
    {
        private readonly MemoryStream memory = new MemoryStream();

        public void Write(byte[] buffer, int offset, int count) => memory.Write(buffer, offset, count);

        public override Task WriteAsync(byte[] buffer, int offset, int count) => memory.WriteAsync(buffer, offset, count);

        public byte[] ToByteArray() => memory.ToArray();
    }
}

namespace Java.Nio.Channels
{
    public class FileChannel : Lang.Object
    {
        private readonly FileStream stream;

        internal FileChannel(FileStream stream)
        {
            this.stream = stream;
        }

        public long Size() => stream.Length;

        public Task<FileChannel> TruncateAsync(long size)
        {
            if (size < stream.Length)
                stream.SetLength(size);
            return Task.FromResult(this);
        }
    }
}

namespace Java.Nio
{
    public abstract class Buffer : Lang.Object
    {
    }

    public class ByteBuffer : Buffer
    {
        private readonly byte[] bytes;
        private int position;
        private int limit;

        internal ByteBuffer(int capacity)
        {
            bytes = new byte[capacity];
            limit = capacity;
        }

        internal byte[] Bytes => bytes;

        public ByteBuffer Clear()
        {
            position = 0;
            limit = bytes.Length;
            return this;
        }

        public int Limit() => limit;

        /// <summary>
        /// No checks here or in Position: Java throws for a limit or position outside the buffer
        /// and moves a position beyond the new limit back to it.
        /// </summary>
        public Buffer Limit(int newLimit)
        {
            limit = newLimit;
            return this;
        }

        public Buffer Position(int newPosition)
        {
            position = newPosition;
            return this;
        }

        /// <summary>
        /// Java throws BufferOverflowException when length exceeds the space up to the limit; here
        /// only Array.Copy's capacity check applies.
        /// </summary>
        public ByteBuffer Put(byte[] src, int offset, int length)
        {
            Array.Copy(src, offset, bytes, position, length);
            position += length;
            return this;
        }
    }
}
