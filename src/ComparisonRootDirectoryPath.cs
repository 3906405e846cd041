/*
 * Holds a comparison root as given, together with its parsed parts. The file and directory path
 * classes skip Levels.Count parts of a full path to reach the part below the root.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CompareFolders
{
    class ComparisonRootDirectoryPath
    {
        List<string> moLevels;

        public string Directory { get; set; }
        
        public List<string> Levels { get {return moLevels;} }

        public ComparisonRootDirectoryPath(string sPath)
        {
            this.Directory = sPath;
            moLevels = ComparisonPath.GetPathParts(sPath);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            ComparisonRootDirectoryPath oOtherObj = obj as ComparisonRootDirectoryPath;
            if (oOtherObj == null) return false;
            // Equality uses the path string as given, ordinal and case-sensitive, so two
            // differently written paths to the same folder are not equal.
            return Directory.Equals(oOtherObj.Directory);
        }

        public override int GetHashCode()
        {
            return Directory.GetHashCode();
        }
    }
}
