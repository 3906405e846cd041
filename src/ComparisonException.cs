/*
 * Pairs an exception with the path it was raised for, so errors can be gathered in a list during a
 * comparison.
 */
using System;

namespace CompareFolders
{
    class ComparisonException
    {
        public Exception Exception { get; set; }
        public string Path { get; set; }

        public ComparisonException(Exception oException, string sPath)
        {
            this.Exception = oException;
            this.Path = sPath;
        }
    }
}
