/*
 * Identifies a directory by its path relative to a comparison root, so the same directory under
 * two different roots compares equal. The constructor strips the root's levels off the full path.
 * Equals and GetHashCode use the relative directory and the name, and GetFullPath rebuilds an
 * absolute path under any root.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CompareFolders
{
    class ComparisonDirectoryPath
    {
        public string RelativeDirectory { get; set; }

        public string DirectoryName { get; set; }

        /// <summary>
        /// sFullPath must lie under the root. The loop skips as many leading parts as the root has
        /// and stops before the last part, which is the directory's own name. Example: root C:\A
        /// (parts C:\, A) and C:\A\B\C (parts C:\, A, B, C) take only index 2, giving
        /// RelativeDirectory B and DirectoryName C.
        /// </summary>
        public ComparisonDirectoryPath(ComparisonRootDirectoryPath oComparisonRootFolder, string sFullPath)
        {
            this.DirectoryName = Path.GetFileName(sFullPath);

            List<string> oAllLevels = ComparisonPath.GetPathParts(sFullPath);

            for (int iLevel = oComparisonRootFolder.Levels.Count; iLevel < oAllLevels.Count - 1; iLevel++)
            {
                if (this.RelativeDirectory == null)
                {
                    this.RelativeDirectory = oAllLevels[iLevel];
                }
                else
                {
                    this.RelativeDirectory = Path.Combine(this.RelativeDirectory, oAllLevels[iLevel]);
                }
            }

            // A directory directly under the root gets an empty string, never null, so Equals,
            // GetHashCode and ToString can call members on it.
            if (this.RelativeDirectory == null) this.RelativeDirectory = "";
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            ComparisonDirectoryPath oOtherObj = obj as ComparisonDirectoryPath;
            if (oOtherObj == null) return false;

            // string.Equals compares ordinally and is case-sensitive, so paths that differ only in
            // case are different directories.
            if (!this.RelativeDirectory.Equals(oOtherObj.RelativeDirectory)) return false;
            if (!this.DirectoryName.Equals(oOtherObj.DirectoryName)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return this.RelativeDirectory.GetHashCode() ^ this.DirectoryName.GetHashCode();
        }

        public override string ToString()
        {
            if (this.RelativeDirectory.Length == 0)
                return this.DirectoryName;
            return Path.Combine(this.RelativeDirectory, this.DirectoryName);
        }

        public string GetFullPath(ComparisonRootDirectoryPath oRootDir)
        {
            if (this.RelativeDirectory.Length == 0)
                return Path.Combine(oRootDir.Directory, this.DirectoryName);
            return Path.Combine(Path.Combine(oRootDir.Directory, this.RelativeDirectory), this.DirectoryName);
        }
    }
}
