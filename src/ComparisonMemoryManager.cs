/*
 * A fixed pool of reusable 1 MiB buffers, all created up front, with a flag array indexed by
 * buffer id that catches double use and double release. RequestBuffer takes from a first-in
 * first-out queue of free buffers and throws when the queue is empty. ReleaseBuffer clears the
 * buffer and queues it again. The class has no locking of its own, so the reader wraps each call
 * in a lock on the manager.
 */
using System;
using System.Collections.Generic;

namespace CompareFolders
{
    class ComparisonMemoryManager
    {
        const bool cbTrackAllocation = false;

        short miBufferCount;
        bool[] mbBufferUsageRegister;
        Queue<ComparisonMemoryBuffer> moAvailableBuffers;
        List<ComparisonMemoryAllocation> moAllocations;

        /// <summary>
        /// Records when and for which path a buffer was last handed out. CompareTo orders these
        /// records by that time.
        /// </summary>
        private class ComparisonMemoryAllocation : IComparable<ComparisonMemoryAllocation>
        {
            public DateTime LastAllocatedAt { get; set; }
            public string AllocatedPath { get; set; }

            public void Allocated(string sPath)
            {
                this.LastAllocatedAt = DateTime.Now;
                this.AllocatedPath = sPath;
            }

            public int CompareTo(ComparisonMemoryAllocation other)
            {
                return this.LastAllocatedAt.CompareTo(other.LastAllocatedAt);
            }
        }

        /// <summary>
        /// Buffer ids run from 0 to iBufferCount-1 and double as indexes into the usage register.
        /// </summary>
        public ComparisonMemoryManager(short iBufferCount)
        {
            this.miBufferCount = iBufferCount;
            this.mbBufferUsageRegister = new bool[iBufferCount];
            this.moAvailableBuffers = new Queue<ComparisonMemoryBuffer>();

            for (short iBuffer = 0; iBuffer < iBufferCount; iBuffer++)
            {
                this.moAvailableBuffers.Enqueue(new ComparisonMemoryBuffer(iBuffer));
            }
        }

        /// <summary>
        /// Throws rather than waits when no buffer is free, so buffers must be released to keep
        /// reading.
        /// </summary>
        public ComparisonMemoryBuffer RequestBuffer(string sPath)
        {
            if (this.moAvailableBuffers.Count > 0)
            {
                ComparisonMemoryBuffer oBuffer = this.moAvailableBuffers.Dequeue();
                // Guards the rule that the free queue holds only buffers whose flag is false.
                if (this.mbBufferUsageRegister[oBuffer.Id]) throw new ComparisonMemoryException("Illegal attempt to use a buffer twice (a buffer already marked as in use has been encountered in the available buffer queue).");
                this.mbBufferUsageRegister[oBuffer.Id] = true;

                return oBuffer;
            }
            else
            {
                throw new ComparisonMemoryException("No more ComparisonMemoryBuffers");
            }
        }

        public void ReleaseBuffer(ComparisonMemoryBuffer oBuffer)
        {
            // Releasing a buffer twice would queue it twice and let two chunks share it, so the
            // flag check throws instead.
            if (!this.mbBufferUsageRegister[oBuffer.Id]) throw new ComparisonMemoryException("Illegal attempt to release a buffer that has already been released.");
            this.mbBufferUsageRegister[oBuffer.Id] = false;

            // Clear resets DataLength to -1 before the buffer is reused.
            oBuffer.Clear();
            this.moAvailableBuffers.Enqueue(oBuffer);
        }
    }
}
