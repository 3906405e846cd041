/*
 * A fixed 1 MiB buffer, tagged with a short id, that is filled from a stream once per Read. The
 * memory manager hands these buffers out and takes them back.
 */
using System.IO;

namespace CompareFolders
{
    class ComparisonMemoryBuffer
    {
        public const int MaxBufferSize = 1048576;
        
        byte[] mbBuffer = new byte[MaxBufferSize];
        /// <summary>
        /// -1 marks a buffer that holds no read data, both before the first Read and after Clear.
        /// </summary>
        int miBufferUsed = -1;
        short miBufferId = -1;

        public ComparisonMemoryBuffer(short iBufferId)
        {
            this.miBufferId = iBufferId;
        }

        public short Id
        {
            get { return this.miBufferId; }
        }

        public byte[] Data
        {
            get { return this.mbBuffer; }
        }

        public int DataLength
        {
            get { return miBufferUsed; }
        }

        public int Read(Stream oStream)
        {
            // DataLength becomes the count actually read, which is 0 at end of stream.
            int iBytesRead = oStream.Read(this.mbBuffer, 0, MaxBufferSize);
            this.miBufferUsed = iBytesRead;
            return iBytesRead;
        }

        public void Clear()
        {
            this.miBufferUsed = -1;
        }
    }
}
