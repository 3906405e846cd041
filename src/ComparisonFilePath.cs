/*
 * Identifies a file by its directory relative to a comparison root plus its file name, so the same
 * file under both folders gives equal keys. Reader chunks and results carry this key. GetFullPath
 * maps it back onto either root, given either as a parsed root or as a plain string. Equality and
 * hashing are ordinal over both strings.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CompareFolders
{
    class ComparisonFilePath
    {
        public string RelativeDirectory { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Only the parts between the root and the file name go into RelativeDirectory. Example:
        /// root C:\A and C:\A\B\f.txt give the parts C:\, A, B, f.txt. The loop takes only index 2,
        /// which yields RelativeDirectory B and FileName f.txt.
        /// </summary>
        public ComparisonFilePath(ComparisonRootDirectoryPath oComparisonRootFolder, string sFullPath)
        {
            this.FileName = Path.GetFileName(sFullPath);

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

            // A file directly under the root gets an empty string rather than null, which the
            // other members rely on.
            if (this.RelativeDirectory == null) this.RelativeDirectory = "";
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            ComparisonFilePath oOtherObj = obj as ComparisonFilePath;
            if (oOtherObj == null) return false;

            if (!this.RelativeDirectory.Equals(oOtherObj.RelativeDirectory)) return false;
            if (!this.FileName.Equals(oOtherObj.FileName)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes: equal paths always give equal hashes, as Equals requires, but
            // swapping the two strings would also give the same hash.
            return this.RelativeDirectory.GetHashCode() ^ this.FileName.GetHashCode();
        }

        public override string ToString()
        {
            if (this.RelativeDirectory.Length == 0)
                return this.FileName;
            return Path.Combine(this.RelativeDirectory, this.FileName);
        }

        public string GetFullPath(ComparisonRootDirectoryPath oRootDir)
        {
            if (this.RelativeDirectory.Length == 0)
                return Path.Combine(oRootDir.Directory, this.FileName);
            return Path.Combine(Path.Combine(oRootDir.Directory, this.RelativeDirectory), this.FileName);
        }

        /// <summary>
        /// Works like the overload above but takes the root as a plain string, so no parsed levels
        /// are needed.
        /// </summary>
        public string GetFullPath(string sRootDir)
        {
            if (this.RelativeDirectory.Length == 0)
                return Path.Combine(sRootDir, this.FileName);
            return Path.Combine(Path.Combine(sRootDir, this.RelativeDirectory), this.FileName);
        }
    }
}
