/*
 * One unit a reader passes on: a file path with either a filled buffer or a read error, flagged
 * when it ends that file.
 */
using System;
using System.IO;

namespace CompareFolders
{
    class ComparisonDataChunk
    {
        public ComparisonFilePath File { get; set; }
        public ComparisonMemoryBuffer Buffer { get; set; }
        public Exception Exception { get; set; }
        public bool IsLastChunk { get; set; }
    }
}
