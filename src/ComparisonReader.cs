/*
 * Reads files for one side of a comparison and passes their contents, in 1 MiB chunks, to a
 * consumer through a shared sync channel. The consumer posts an array of relative file paths in
 * WorkList. Read takes that array, opens each file under its root and queues chunks backed by pool
 * buffers, one file after another. Missing files and read errors also become chunks, so each
 * listed file ends with a chunk flagged IsLastChunk unless a cancel cuts the file short. The
 * reader touches the channel only under a lock on the channel object.
 */
using System;
using System.IO;
using System.Threading;

namespace CompareFolders
{
    /// <summary>
    /// State shared between one reader and its consumer. The reader reads and writes it only inside
    /// a lock on this object.
    /// </summary>
    class ComparisonReaderSyncChannel
    {
        ComparisonDataQueue moWorkData = new ComparisonDataQueue();
        
        public bool RequestCancel { get; set; }
        /// <summary>
        /// Set when Read exits, on both the normal and the failing path.
        /// </summary>
        public bool Finished { get; set; }
        public Exception Exception { get; set; }
        /// <summary>
        /// The reader takes this list and sets it to null while idle, so a second list posted
        /// before then replaces the first.
        /// </summary>
        public ComparisonFilePath[] WorkList { get; set; }
        public ComparisonDataQueue WorkData { get { return moWorkData; } }
    }

    /// <summary>
    /// Runs one reader loop over a sync channel. It draws buffers from a pool that other readers
    /// may share, which is why each pool call locks the manager.
    /// </summary>
    class ComparisonReader
    {
        ComparisonReaderSyncChannel moSyncChannel;
        ComparisonMemoryManager moBufferManager;
        ComparisonRootDirectoryPath moRootPath;
        
        public ComparisonReader
        (
            ComparisonReaderSyncChannel oSyncChannel,
            ComparisonMemoryManager oBufferManager,
            ComparisonRootDirectoryPath oRootPath
        )
        {
            this.moSyncChannel = oSyncChannel;
            this.moBufferManager = oBufferManager;
            this.moRootPath = oRootPath;
        }

        /// <summary>
        /// Throws ComparisonMemoryException when the pool is empty, which ends Read and is reported
        /// through the channel.
        /// </summary>
        ComparisonMemoryBuffer GetBuffer(string sPath)
        {
            lock (moBufferManager)
            {
                return moBufferManager.RequestBuffer(sPath);
            }
        }

        void ReleaseBuffer(ComparisonMemoryBuffer oBuffer)
        {
            lock (moBufferManager)
            {
                moBufferManager.ReleaseBuffer(oBuffer);
            }
        }

        /// <summary>
        /// Loops until RequestCancel is seen, so it blocks its caller and needs a thread of its
        /// own. The outer catch turns any escaping error into Finished plus Exception.
        /// </summary>
        public void Read()
        {
            try
            {
                bool bContinue = true;
                ComparisonFilePath[] oWorkList = null;

                while (bContinue)
                {
                    if (oWorkList == null)
                    {
                        // Polls for new work every 100 ms while idle. Taking the list and nulling
                        // it under the lock keeps the same list from being processed twice.
                        Thread.Sleep(100);

                        lock (this.moSyncChannel)
                        {
                            oWorkList = this.moSyncChannel.WorkList;
                            this.moSyncChannel.WorkList = null;
                            if (this.moSyncChannel.RequestCancel) bContinue = false;
                        }
                    }

                    // Now let's do some actual work
                    if (!bContinue) break;
                    if (oWorkList != null)
                    {
                        for (int iWorkList = 0; iWorkList < oWorkList.Length; iWorkList++)
                        {
                            bool bFileExists = false;
                            string sFullPath = oWorkList[iWorkList].GetFullPath(moRootPath);
                            try
                            {
                                // Any error while checking existence is treated as a missing file.
                                bFileExists = File.Exists(sFullPath);
                            }
                            catch { }

                            if (bFileExists)
                            {
                                ComparisonMemoryBuffer oBuffer = null;

                                try
                                {
                                    using (FileStream oFileStream =
                                        new FileStream(
                                            sFullPath,
                                            FileMode.Open,
                                            FileAccess.Read,
                                            FileShare.Read))
                                    {
                                        bool bMore = true;
                                        while (bMore)
                                        {
                                            ComparisonDataChunk oDataChunk = new ComparisonDataChunk();
                                            oDataChunk.File = oWorkList[iWorkList];
                                            // Takes a fresh buffer for every chunk, including the
                                            // final empty read. Once its chunk is queued, the
                                            // reader never releases that buffer itself.
                                            oBuffer = GetBuffer(sFullPath);
                                            int iBytes = oBuffer.Read(oFileStream);
                                            // A zero-byte read returns the buffer at once, so the
                                            // empty last chunk of an empty file, or of a file
                                            // whose size is a multiple of 1 MiB, carries no
                                            // buffer.
                                            if (iBytes > 0)
                                            {
                                                oDataChunk.Buffer = oBuffer;
                                            }
                                            else
                                            {
                                                this.ReleaseBuffer(oBuffer);
                                                oBuffer = null;
                                            }

                                            // Only a full buffer means more data may follow.
                                            // Example: a 2.5 MiB file reads 1048576, 1048576 and
                                            // 524288 bytes, and the third chunk is flagged last. A
                                            // 2 MiB file gives two full chunks and then an empty
                                            // last chunk.
                                            bMore = iBytes == ComparisonMemoryBuffer.MaxBufferSize;
                                            oDataChunk.IsLastChunk = !bMore;

                                            // Retries every 100 ms while the queue is full and
                                            // checks for cancel on each try. This back-pressure
                                            // caps how many buffers a reader holds through queued
                                            // chunks.
                                            while (oDataChunk != null && bContinue)
                                            {
                                                lock (this.moSyncChannel)
                                                {
                                                    if (this.moSyncChannel.WorkData.Enqueue(oDataChunk)) oDataChunk = null;
                                                    if (this.moSyncChannel.RequestCancel) bContinue = false;
                                                }
                                                if (bContinue && oDataChunk != null)
                                                {
                                                    Thread.Sleep(100);
                                                }
                                            }
                                            // On cancel, no further chunks are read for this file.
                                            bMore = bMore && bContinue;
                                            // A chunk left unqueued by a cancel still holds its
                                            // buffer, which goes back to the pool.
                                            if (oDataChunk != null && oBuffer != null)
                                                this.ReleaseBuffer(oBuffer);
                                            // Cleared so the catch below cannot release a buffer
                                            // that the queue or the pool now owns.
                                            oBuffer = null;
                                        }
                                    }
                                }
                                catch (ComparisonMemoryException exMem)
                                {
                                    // Pool errors are not tied to one file, so they go to the
                                    // outer catch and end the reader.
                                    throw exMem;
                                }
                                catch (Exception exRead)
                                {
                                    // A buffer taken for the failing chunk but not yet queued goes
                                    // back to the pool.
                                    if (oBuffer != null)
                                    {
                                        this.ReleaseBuffer(oBuffer);
                                        oBuffer = null;
                                    }

                                    // The error travels as a last chunk for the file, so the
                                    // consumer still sees the file end. Chunks already queued for
                                    // this file stay queued.
                                    ComparisonDataChunk oDataChunk = new ComparisonDataChunk();
                                    oDataChunk.File = oWorkList[iWorkList];
                                    oDataChunk.Exception = exRead;
                                    oDataChunk.IsLastChunk = true;

                                    while (oDataChunk != null && bContinue)
                                    {
                                        lock (this.moSyncChannel)
                                        {
                                            if (this.moSyncChannel.WorkData.Enqueue(oDataChunk)) oDataChunk = null;
                                            if (this.moSyncChannel.RequestCancel) bContinue = false;
                                        }
                                        if (bContinue && oDataChunk != null)
                                        {
                                            Thread.Sleep(100);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A missing file becomes a single last chunk with neither a buffer
                                // nor an exception.
                                ComparisonDataChunk oDataChunk = new ComparisonDataChunk();
                                oDataChunk.File = oWorkList[iWorkList];
                                oDataChunk.IsLastChunk = true;

                                while (oDataChunk != null && bContinue)
                                {
                                    lock (this.moSyncChannel)
                                    {
                                        if (this.moSyncChannel.WorkData.Enqueue(oDataChunk)) oDataChunk = null;
                                        if (this.moSyncChannel.RequestCancel) bContinue = false;
                                    }
                                    if (bContinue && oDataChunk != null)
                                    {
                                        Thread.Sleep(100);
                                    }
                                }
                            }
                            // Once cancel is seen, the remaining files in the list are skipped.
                            if (!bContinue) break;
                        }
                        // Returns the loop to idle polling for the next list.
                        oWorkList = null;
                    }
                }

                lock (this.moSyncChannel)
                {
                    this.moSyncChannel.Finished = true;
                }
            }
            catch (Exception ex)
            {
                // A failure such as pool exhaustion still marks the reader finished and leaves the
                // exception for the consumer.
                lock (this.moSyncChannel)
                {
                    this.moSyncChannel.Finished = true;
                    this.moSyncChannel.Exception = ex;
                }
            }
        }
    }
}
