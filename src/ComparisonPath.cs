using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CompareFolders
{
    class ComparisonPath
    {
        /// <summary>
        /// Splits a path into its folder names, root first, after dropping one trailing separator.
        /// The root entry is the full root string as GetDirectoryName last returned it, not a name.
        /// </summary>
        public static List<string> GetPathParts(string sPath)
        {
            string sArchivePath = sPath;
            if (sArchivePath.EndsWith(Path.DirectorySeparatorChar.ToString())) sArchivePath = sArchivePath.Substring(0, sArchivePath.Length - 1);
            if (sArchivePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) sArchivePath = sArchivePath.Substring(0, sArchivePath.Length - 1);
            List<string> oParts = new List<string>();
            string sPath2 = sArchivePath;
            string sFolderName = null;
            // Walks upward until GetDirectoryName returns null, which happens once the root has
            // been passed.
            while (sPath2 != null)
            {
                string sNewFolderName = Path.GetFileName(sPath2);
                sPath2 = Path.GetDirectoryName(sPath2);
                if (sPath2 == null)
                {
                    // At the root GetFileName gives an empty name, so the previous parent string
                    // is stored instead.
                    oParts.Add(sFolderName);
                }
                else
                {
                    oParts.Add(sNewFolderName);
                }
                sFolderName = sPath2;
            }
            oParts.Reverse();

            return oParts;
        }
    }
}
