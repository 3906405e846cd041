/*
 * Splits a path into its parts from the root down: the drive or root first, then each folder and
 * the final name. The root and relative path classes compare part counts to find where a path
 * leaves its root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CompareFolders
{
    class ComparisonPath
    {
        public static List<string> GetPathParts(string sPath)
        {
            string sTrimmedPath = sPath;
            // Removes at most one trailing separator, so GetFileName does not yield an empty last
            // part.
            if (sTrimmedPath.EndsWith(Path.DirectorySeparatorChar.ToString())) sTrimmedPath = sTrimmedPath.Substring(0, sTrimmedPath.Length - 1);
            if (sTrimmedPath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) sTrimmedPath = sTrimmedPath.Substring(0, sTrimmedPath.Length - 1);
            List<string> oParts = new List<string>();
            string sCurrentPath = sTrimmedPath;
            string sLastPath = null;
            // Walks upward with GetDirectoryName until it returns null. At the top, the root
            // itself (the last non-null parent) is added in place of its empty file name. Example:
            // C:\A\B adds B, then A, then C:\, and reversing gives C:\, A, B.
            while (sCurrentPath != null)
            {
                string sNewFolderName = Path.GetFileName(sCurrentPath);
                sCurrentPath = Path.GetDirectoryName(sCurrentPath);
                if (sCurrentPath == null)
                {
                    oParts.Add(sLastPath);
                }
                else
                {
                    oParts.Add(sNewFolderName);
                }
                sLastPath = sCurrentPath;
            }
            oParts.Reverse();

            return oParts;
        }
    }
}
