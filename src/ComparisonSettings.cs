/*
 * Options for one comparison: the two folders, where results are written, whether to include
 * subdirectories, and whether to compare sizes, dates and contents.
 */
namespace CompareFolders
{
    class ComparisonSettings
    {
        public string Folder1Path { get; set; }
        public string Folder2Path { get; set; }
        public string ResultsFilePath { get; set; }
        public bool IncludeSubDirectories { get; set; }
        public bool CompareFileSizes { get; set; }
        public bool CompareFileDates { get; set; }
        public bool CompareFileContents { get; set; }
        public bool DontLogFilesThatAreTheSame { get; set; }
        public bool UseMemCmp { get; set; }
    }
}
