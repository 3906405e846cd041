/*
 * Tests ComparisonEngine end to end against real files under a temporary root made for each test,
 * holding two folders and a results file path. The constructor creates the folders and the default
 * settings. Each test writes files with Write or WriteBoth, adjusts moSettings, then calls Run,
 * which attaches the cancel and progress callbacks and runs Compare. Assertions check both the
 * collected ComparisonResult objects and the tab-separated results file, read back through Row.
 * Dispose removes the whole root after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace CompareFolders.Tests
{
    /// <summary>
    /// Drives ComparisonEngine as frmMain.oWorker_DoWork does, over two folders made in a fresh
    /// temp folder for each test.
    /// </summary>
    public class ComparisonEngineTests : IDisposable
    {
        /// <summary>
        /// Zero-based column indexes into a tab-split results row; each row has 16 columns, with
        /// the filename at index 1.
        /// </summary>
        const int ciContentDifferent = 10;
        const int ciContentEqual = 11;
        const int ciFirstDifference = 12;
        const int ciResult = 13;
        const int ciError1 = 14;

        /// <summary>
        /// A new Guid per instance keeps parallel or leftover test runs from sharing folders.
        /// </summary>
        string msRoot = Path.Combine(Path.GetTempPath(), "CompareFolders-" + Guid.NewGuid().ToString("N"));
        string msFolder1, msFolder2, msResultsFile;
        /// <summary>
        /// Written as the last-write time of every file, so dates match on both sides unless a test
        /// moves one.
        /// </summary>
        DateTime mdtStamp = new DateTime(2020, 1, 1, 12, 0, 0);
        ComparisonSettings moSettings;

        public ComparisonEngineTests()
        {
            msFolder1 = Path.Combine(msRoot, "1");
            msFolder2 = Path.Combine(msRoot, "2");
            msResultsFile = Path.Combine(msRoot, "results.txt");
            Directory.CreateDirectory(msFolder1);
            Directory.CreateDirectory(msFolder2);
            moSettings = new ComparisonSettings
            {
                Folder1Path = msFolder1,
                Folder2Path = msFolder2,
                ResultsFilePath = msResultsFile,
                IncludeSubDirectories = true,
                CompareFileSizes = true,
                CompareFileDates = true,
                UseMemCmp = true
            };
        }

        public void Dispose()
        {
            // Recursive delete also removes the results file and any subfolders the test made.
            Directory.Delete(msRoot, true);
        }

        /// <summary>
        /// Fills bytes with a repeating 0 to 250 pattern, so the data is not all zeros and each
        /// byte depends on its position.
        /// </summary>
        static byte[] Bytes(int iLength)
        {
            byte[] bData = new byte[iLength];
            for (int i = 0; i < iLength; i++) bData[i] = (byte)(i % 251);
            return bData;
        }

        void Write(string sFolder, string sRelativePath, byte[] bData)
        {
            string sPath = Path.Combine(sFolder, sRelativePath);
            // Creates any missing subfolders in the relative path before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllBytes(sPath, bData);
            File.SetLastWriteTime(sPath, mdtStamp);
        }

        void WriteBoth(string sRelativePath, byte[] bData)
        {
            Write(msFolder1, sRelativePath, bData);
            Write(msFolder2, sRelativePath, bData);
        }

        List<ComparisonResult> Run(bool bCancel = false)
        {
            List<ComparisonResult> oResults = new List<ComparisonResult>();
            ComparisonEngine oEngine = new ComparisonEngine(moSettings);
            // The cancel query returns the same fixed answer for the whole run.
            oEngine.OnPendingCancelQuery += new ShouldCancelDelegate(() => bCancel);
            // Gathers results from every progress batch into one list.
            oEngine.OnProgress += new ProgressDelegate(oProgress => oResults.AddRange(oProgress.Results));
            oEngine.Compare();
            return oResults;
        }

        string[] Row(string sFileName)
        {
            // Skips the header line and requires exactly one row whose filename column matches.
            return File.ReadAllLines(msResultsFile).Skip(1).Select(s => s.Split('\t')).Single(r => r[1] == sFileName);
        }

        [Fact]
        public void QuickCompareFindsSizeDateAndExistenceDifferences()
        {
            WriteBoth("same.txt", Bytes(10));
            Write(msFolder1, "size.txt", Bytes(10));
            Write(msFolder2, "size.txt", Bytes(12));
            WriteBoth("date.txt", Bytes(10));
            // Moving folder 2's copy three hours later produces the expected "Date (3 hrs)"
            // result.
            File.SetLastWriteTime(Path.Combine(msFolder2, "date.txt"), mdtStamp.AddHours(3));
            Write(msFolder1, "one.txt", Bytes(1));

            Run();

            string[] sLines = File.ReadAllLines(msResultsFile);
            Assert.StartsWith("RELATIVE DIR\tFILENAME\t", sLines[0]);
            // The header plus one row for each of the four file names; one.txt exists only in
            // folder 1.
            Assert.Equal(5, sLines.Length);
            Assert.All(sLines, s => Assert.Equal(16, s.Split('\t').Length));
            Assert.Equal("SAME", Row("same.txt")[ciResult]);
            Assert.Equal("DIFF: Size (2 bytes)", Row("size.txt")[ciResult]);
            Assert.Equal("DIFF: Date (3 hrs)", Row("date.txt")[ciResult]);
            Assert.Equal("DIFF: Existence", Row("one.txt")[ciResult]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ContentsCompareFindsByteBeyondFirstBuffer(bool bUseMemCmp)
        {
            // The offset lies just past the first MaxBufferSize chunk, so the difference can only
            // be found in a later read.
            int iOffset = ComparisonMemoryBuffer.MaxBufferSize + 100;
            byte[] bData = Bytes(ComparisonMemoryBuffer.MaxBufferSize + 4096);
            WriteBoth("same.bin", bData);
            Write(msFolder1, "diff.bin", bData);
            // Flipping all eight bits guarantees this single byte differs.
            bData[iOffset] ^= 0xFF;
            Write(msFolder2, "diff.bin", bData);
            moSettings.CompareFileContents = true;
            moSettings.UseMemCmp = bUseMemCmp;

            Run();

            string[] sDiff = Row("diff.bin");
            Assert.Equal("DIFF: Contents (1 bytes)", sDiff[ciResult]);
            Assert.Equal("1", sDiff[ciContentDifferent]);
            Assert.Equal(iOffset.ToString(), sDiff[ciFirstDifference]);
            Assert.Equal("SAME", Row("same.bin")[ciResult]);
            // For an identical file, the content-equal column is expected to read 100.
            Assert.Equal("100", Row("same.bin")[ciContentEqual]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IncludeSubDirectoriesDecidesWhetherSubfoldersAreCompared(bool bInclude)
        {
            WriteBoth("top.txt", Bytes(1));
            WriteBoth(Path.Combine("sub", "both.txt"), Bytes(1));
            Write(msFolder1, Path.Combine("only1", "one.txt"), Bytes(1));
            moSettings.IncludeSubDirectories = bInclude;

            // ToString on File gives the path relative to the compared folder, as the expected
            // values show.
            string[] sFiles = Run().Select(o => o.File.ToString()).OrderBy(s => s).ToArray();

            if (bInclude)
                Assert.Equal(new[] { Path.Combine("only1", "one.txt"), Path.Combine("sub", "both.txt"), "top.txt" }, sFiles);
            else
                Assert.Equal(new[] { "top.txt" }, sFiles);
        }

        [Fact]
        public void DontLogFilesThatAreTheSameLeavesEqualFilesOutOfTheResultsFile()
        {
            WriteBoth("same.txt", Bytes(5));
            Write(msFolder1, "one.txt", Bytes(5));
            moSettings.DontLogFilesThatAreTheSame = true;

            List<ComparisonResult> oResults = Run();

            // The header plus one row, because same.txt is left out of the results file.
            Assert.Equal(2, File.ReadAllLines(msResultsFile).Length);
            Assert.Equal("DIFF: Existence", Row("one.txt")[ciResult]);
            // The equal file is still reported through OnProgress, even though it is not logged.
            Assert.True(oResults.Single(o => o.File.FileName == "same.txt").Equal);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CancelStopsTheRunEarly(bool bContents)
        {
            // A thousand subfolders give the engine many chances to check the cancel query before
            // finishing.
            for (int i = 0; i < 1000; i++)
                WriteBoth(Path.Combine("d" + i, "f.txt"), Bytes(1));
            moSettings.CompareFileContents = bContents;

            // Returning true from the start must stop the run before every one of the 1000 files
            // gets a result.
            Assert.InRange(Run(bCancel: true).Count, 0, 999);
        }

        [Fact]
        public void ReadErrorIsReportedAsErrorOnItsSide()
        {
            WriteBoth("locked.bin", Bytes(100));
            moSettings.CompareFileContents = true;
            List<ComparisonResult> oResults;

            // Opening the file with FileShare.None makes the engine's read of folder 1's copy fail
            // while this stream is open.
            using (new FileStream(Path.Combine(msFolder1, "locked.bin"), FileMode.Open, FileAccess.Read, FileShare.None))
                oResults = Run();

            Assert.Equal("ERROR", Row("locked.bin")[ciResult]);
            Assert.StartsWith("FD: System.IO.IOException", Row("locked.bin")[ciError1]);
            // Only side 1 failed, so the second error column stays empty.
            Assert.Equal("", Row("locked.bin")[ciError1 + 1]);
            Assert.IsAssignableFrom<IOException>(oResults.Single().Exception1);
            Assert.Equal("FD", oResults.Single().ExceptionType1);
        }

        [Fact]
        public void ContentsCompareOfEmptyAndOneSidedFiles()
        {
            WriteBoth("empty.txt", new byte[0]);
            Write(msFolder1, "grown.txt", new byte[0]);
            Write(msFolder2, "grown.txt", Bytes(5));
            Write(msFolder2, "two.txt", Bytes(5));
            // With size checks off, only the contents comparison can mark grown.txt as different.
            moSettings.CompareFileSizes = false;
            moSettings.CompareFileContents = true;

            Run();

            Assert.Equal(new[] { "SAME", "0", "" }, new[] { Row("empty.txt")[ciResult], Row("empty.txt")[ciContentDifferent], Row("empty.txt")[ciContentEqual] });
            Assert.Equal(new[] { "DIFF: Contents (5 bytes)", "0", "0" }, new[] { Row("grown.txt")[ciResult], Row("grown.txt")[ciContentEqual], Row("grown.txt")[ciFirstDifference] });
            // Columns 4 and 5 are expected to hold the existence flags for folder 1 and folder 2.
            Assert.Equal(new[] { "DIFF: Existence", "N", "Y", "5" }, new[] { Row("two.txt")[ciResult], Row("two.txt")[4], Row("two.txt")[5], Row("two.txt")[ciContentDifferent] });
        }
    }
}
