// Stand-in for the UniExtensions zlib port: its GZipStream over System.IO.Compression's.
using System.IO;
using Compression = System.IO.Compression;

namespace UniExtensions.Zlib
{
    public enum CompressionMode
    {
        Compress,
        Decompress,
    }

    public enum CompressionLevel
    {
        Default,
        BestSpeed,
        Level9,
    }

    public class GZipStream : Stream
    {
        private readonly Compression.GZipStream mStream;

        public GZipStream(Stream stream, CompressionMode mode)
            : this(stream, mode, CompressionLevel.Default)
        {
        }

        public GZipStream(Stream stream, CompressionMode mode, CompressionLevel level)
        {
            if (mode == CompressionMode.Decompress)
                mStream = new Compression.GZipStream(stream, Compression.CompressionMode.Decompress);
            else
                mStream = new Compression.GZipStream(stream, level == CompressionLevel.Level9 ? Compression.CompressionLevel.SmallestSize
                    : level == CompressionLevel.BestSpeed ? Compression.CompressionLevel.Fastest : Compression.CompressionLevel.Optimal);
        }

        public override bool CanRead { get { return mStream.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return mStream.CanWrite; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return mStream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            mStream.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            mStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mStream.Dispose();
            base.Dispose(disposing);
        }
    }
}
