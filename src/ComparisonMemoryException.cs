/*
 * Signals misuse or exhaustion of the buffer pool. The reader rethrows it rather than logging it
 * against a file.
 */
using System;

namespace CompareFolders
{
    class ComparisonMemoryException : ApplicationException
    {
        public ComparisonMemoryException(string sMsg) : base(sMsg) { }
    }
}
