/*
 * Collects the results and the path-tagged exceptions of a comparison, along with six numeric
 * fields paired for sides 1 and 2.
 */
using System.Collections.Generic;

namespace CompareFolders
{
    class ComparisonProgress
    {
        public List<ComparisonResult> Results = new List<ComparisonResult>();
        public List<ComparisonException> Exceptions = new List<ComparisonException>();

        public int Sync1Count;
        public int Sync1Data;
        public int Sync2Count;
        public int Sync2Data;
        public long Reader1Delta;
        public long Reader2Delta;
    }
}
