/*
 * The outcome for one relative file path across both folders: existence, file info and exception
 * details for each side, plus a result text, an equality flag, a count of differing bytes and an
 * optional percentage of equal contents.
 */
using System;
using System.IO;

namespace CompareFolders
{
    class ComparisonResult
    {
        public ComparisonFilePath File { get; set; }
        public bool Exists1 { get; set; }
        public bool Exists2 { get; set; }
        public FileInfo FileInfo1 { get; set; }
        public FileInfo FileInfo2 { get; set; }
        public string ExceptionType1 { get; set; }
        public string ExceptionType2 { get; set; }
        public Exception Exception1 { get; set; }
        public Exception Exception2 { get; set; }
        public string Result { get; set; }
        public bool Equal { get; set; }
        public long CountOfDifferentBytes { get; set; }
        public decimal? PercentageOfContentsEqual { get; set; }
    }
}
