/*
 * A bounded first-in first-out queue of data chunks between a reader and its consumer. It holds at
 * most 250 chunks and keeps a running total of the bytes their buffers hold. The queue has no
 * locking of its own, so the reader locks its sync channel around each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CompareFolders
{
    class ComparisonDataQueue
    {
        const int ciMaxQueueLength = 250;
        Queue<ComparisonDataChunk> moChunks = new Queue<ComparisonDataChunk>();
        int miQueueSize = 0;

        public int QueueSize
        {
            get { return this.miQueueSize; }
        }

        public int QueueCount
        {
            get { return this.moChunks.Count; }
        }

        /// <summary>
        /// Returns false without queuing when 250 chunks are already held, and the reader then
        /// sleeps and retries. Chunks without a buffer add nothing to QueueSize.
        /// </summary>
        public bool Enqueue
        (
            ComparisonDataChunk oChunk
        )
        {
            if (this.moChunks.Count < ciMaxQueueLength)
            {
                this.moChunks.Enqueue(oChunk);
                if (oChunk.Buffer != null) this.miQueueSize += oChunk.Buffer.DataLength;
                return true;
            }
            return false;
        }

        public ComparisonDataChunk Dequeue
        (
        )
        {
            if (this.moChunks.Count == 0) return null;
            ComparisonDataChunk oChunk = this.moChunks.Dequeue();
            // Subtracts the same DataLength that was added on enqueue, which holds only if the
            // buffer is not read into or cleared while it is queued.
            if (oChunk.Buffer != null) this.miQueueSize -= oChunk.Buffer.DataLength;
            return oChunk;
        }

        public ComparisonDataChunk Peek()
        {
            if (this.moChunks.Count == 0) return null;
            return this.moChunks.Peek();
        }
    }
}
