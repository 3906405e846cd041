/*
 * Compares two folder trees file by file, writes one tab-separated row per file to a results file
 * and hands batches of results to a progress callback. Compare seeds a queue of relative
 * directories with the roots. It then runs either CompareSimple, which checks only existence, size
 * and date, or CompareFull. CompareFull starts one reader thread per root and passes both the same
 * file list through their sync channels. It pulls chunks from both channels in file order,
 * compares the bytes and returns each buffer to the memory manager of its side. Results and errors
 * gather in moProgress until the next report. Cancellation is polled through ShouldAbort, and
 * TerminateReaders stops both readers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace CompareFolders
{
	class ComparisonEngine
	{
		/// <summary>
		/// Used only when UseMemCmp is set, as a quick equality test over the common prefix of two
		/// chunks; a nonzero result falls back to the byte loop, which is what finds the counts and
		/// first position of differences.
		/// </summary>
		[DllImport("msvcrt.dll", EntryPoint = "memcmp", CallingConvention = CallingConvention.Cdecl)]
		static extern int memcmp(byte[] b1, byte[] b2, UIntPtr count);

		/// <summary>
		/// Receives the ComparisonProgress gathered since the last report; a fresh instance
		/// replaces it after the call, so a handler may keep the object it was given.
		/// </summary>
		public ProgressDelegate OnProgress;
		/// <summary>
		/// Queried by ShouldAbort no more than once per 100 ms; one true answer latches
		/// CancelRequested for the rest of the run.
		/// </summary>
		public ShouldCancelDelegate OnPendingCancelQuery;

		ComparisonSettings moSettings;
		/// <summary>
		/// Time of the next cancel poll; ShouldAbort moves it 100 ms past each poll.
		/// </summary>
		DateTime mdtNextSync = DateTime.Now.AddMilliseconds(100);
		/// <summary>
		/// Time before which unforced progress reports are skipped; first due one second after
		/// construction, then 250 ms after each report.
		/// </summary>
		DateTime mdtNextProgress = DateTime.Now.AddMilliseconds(1000);
		/// <summary>
		/// Channels shared with the reader threads in content mode; the engine locks the channel
		/// object itself around every access, and they stay null in simple mode.
		/// </summary>
		ComparisonReaderSyncChannel moSync1, moSync2;
		/// <summary>
		/// Per-side buffer pools; every chunk buffer taken from a channel is handed back to the
		/// manager of the same side once its bytes are counted.
		/// </summary>
		ComparisonMemoryManager moBufferManager1, moBufferManager2;
		Thread moThread1, moThread2;
		/// <summary>
		/// Once set, ShouldAbort returns true at once without querying the handler again.
		/// </summary>
		bool CancelRequested = false;
		ComparisonRootDirectoryPath moRootDir1, moRootDir2;
		/// <summary>
		/// Breadth-first queue of directories relative to both roots; an empty entry stands for the
		/// roots themselves.
		/// </summary>
		Queue<String> msDirectories;
		/// <summary>
		/// Collects results and directory or reader errors until ReportProgress hands it to
		/// OnProgress and starts a new one.
		/// </summary>
		ComparisonProgress moProgress = new ComparisonProgress();

		public ComparisonEngine(ComparisonSettings oSettings)
		{
			moSettings = oSettings;
		}

		/// <summary>
		/// Returns a side-1 buffer to its pool while holding the manager's lock, so the release
		/// does not interleave with other code that locks the same manager.
		/// </summary>
		void ReleaseBuffer1(ComparisonMemoryBuffer oBuffer)
		{
			lock (moBufferManager1)
			{
				moBufferManager1.ReleaseBuffer(oBuffer);
			}
		}

		/// <summary>
		/// Side-2 counterpart of ReleaseBuffer1; a buffer must go back to the manager it came from.
		/// </summary>
		void ReleaseBuffer2(ComparisonMemoryBuffer oBuffer)
		{
			lock (moBufferManager2)
			{
				moBufferManager2.ReleaseBuffer(oBuffer);
			}
		}

		/// <summary>
		/// Between polls this returns the latched flag cheaply, so tight loops can call it often.
		/// When a poll finds a new cancel and bWaitForReadersToCancel is set, it blocks in
		/// TerminateReaders until both readers finish. CompareSimple passes false because no reader
		/// channels exist in that mode.
		/// </summary>
		bool ShouldAbort(bool bWaitForReadersToCancel = false)
		{
			if (CancelRequested)
				return true;

			if (DateTime.Now > mdtNextSync)
			{
				if (OnPendingCancelQuery != null && OnPendingCancelQuery())
				{
					CancelRequested = true;
					if (bWaitForReadersToCancel)
						TerminateReaders();
				}
				// Rescheduled after the handler returns, so a slow handler still gets a full 100
				// ms gap before the next query.
				mdtNextSync = DateTime.Now.AddMilliseconds(100);
			}

			return CancelRequested;
		}

		/// <summary>
		/// Sets RequestCancel on both channels, then checks every 100 ms until both report
		/// Finished; there is no timeout, so it returns only once both readers have set Finished.
		/// It needs the channels that CompareFull creates.
		/// </summary>
		void TerminateReaders()
		{
			lock (moSync1)
			{
				moSync1.RequestCancel = true;
			}
			lock (moSync2)
			{
				moSync2.RequestCancel = true;
			}

			// Both flags are read under their locks on each pass; the wait ends only on a pass
			// where both are set.
			bool bContinueWaiting = true;

			while (bContinueWaiting)
			{
				Thread.Sleep(100);

				bool bTerminated = true;
				lock (moSync1)
				{
					if (!moSync1.Finished)
						bTerminated = false;
				}
				lock (moSync2)
				{
					if (!moSync2.Finished)
						bTerminated = false;
				}

				if (bTerminated)
					bContinueWaiting = false;
			}
		}

		/// <summary>
		/// Reports are throttled to one per 250 ms unless forced; on a skipped call the reader byte
		/// counts passed in are dropped. CompareFull passes running totals for the current file
		/// rather than increments since the last report.
		/// </summary>
		void ReportProgress(bool bForce = false, long iReader1Delta = 0, long iReader2Delta = 0)
		{
			if (bForce || (DateTime.Now > mdtNextProgress))
			{
				// Queue counts and sizes are read only in content mode, since the channels exist
				// only then.
				if (moSettings.CompareFileContents)
				{
					lock (moSync1)
					{
						moProgress.Sync1Count = moSync1.WorkData.QueueCount;
						moProgress.Sync1Data = moSync1.WorkData.QueueSize;
					}
					lock (moSync2)
					{
						moProgress.Sync2Count = moSync2.WorkData.QueueCount;
						moProgress.Sync2Data = moSync2.WorkData.QueueSize;
					}
				}
				moProgress.Reader1Delta = iReader1Delta;
				moProgress.Reader2Delta = iReader2Delta;

				if (OnProgress != null)
					OnProgress(moProgress);

				// Replaced rather than cleared, so results and exceptions added from now on go
				// into the new instance and the reported one stays intact.
				moProgress = new ComparisonProgress();
				mdtNextProgress = DateTime.Now.AddMilliseconds(250);
			}
		}

		/// <summary>
		/// Uses binary units with one decimal and strictly-greater thresholds: 1536 gives "1.5 kB",
		/// 1024 gives "1024 bytes", and 1048576 gives "1024 kB". Numbers follow the current
		/// culture's decimal separator.
		/// </summary>
		string FormatSize(long iSize)
		{
			if (iSize > 1099511627776L)
				return Math.Round(iSize / 1099511627776.0, 1).ToString() + " TB";
			else if (iSize > 1073741824L)
				return Math.Round(iSize / 1073741824.0, 1).ToString() + " GB";
			else if (iSize > 1048576L)
				return Math.Round(iSize / 1048576.0, 1).ToString() + " MB";
			else if (iSize > 1024L)
				return Math.Round(iSize / 1024.0, 1).ToString() + " kB";
			else
				return iSize.ToString() + " bytes";
		}

		/// <summary>
		/// Sign-independent difference. Days, hours and minutes are rounded to whole numbers with
		/// Math.Round's default round-half-to-even, so 60 hours (2.5 days) gives "2 days". Exactly
		/// 24 hours is not over one day and gives "24 hrs".
		/// </summary>
		string FormatDateDiff(DateTime dt1, DateTime dt2)
		{
			TimeSpan tsDifference;
			if (dt1 > dt2)
				tsDifference = dt1.Subtract(dt2);
			else
				tsDifference = dt2.Subtract(dt1);

			if (tsDifference.TotalDays > 1)
				return Math.Round(tsDifference.TotalDays, 0).ToString() + " days";
			else if (tsDifference.TotalHours > 1)
				return Math.Round(tsDifference.TotalHours, 0).ToString() + " hrs";
			else if (tsDifference.TotalMinutes > 1)
				return Math.Round(tsDifference.TotalMinutes, 0).ToString() + " mins";
			else
				return Math.Round(tsDifference.TotalSeconds, 1).ToString() + " secs";
		}

		/// <summary>
		/// Writes 16 column names; the row writers in CompareSimple and CompareFull must emit
		/// fields in exactly this order to stay aligned.
		/// </summary>
		static void WriteResultsHeaders(StreamWriter oWriter)
		{
			oWriter.Write("RELATIVE DIR");
			oWriter.Write('\t');
			oWriter.Write("FILENAME");
			oWriter.Write('\t');
			oWriter.Write("FULL PATH 1");
			oWriter.Write('\t');
			oWriter.Write("FULL PATH 2");
			oWriter.Write('\t');
			oWriter.Write("FILE EXISTS 1");
			oWriter.Write('\t');
			oWriter.Write("FILE EXISTS 2");
			oWriter.Write('\t');
			oWriter.Write("FILE SIZE 1");
			oWriter.Write('\t');
			oWriter.Write("FILE SIZE 2");
			oWriter.Write('\t');
			oWriter.Write("LAST MODIFIED 1");
			oWriter.Write('\t');
			oWriter.Write("LAST MODIFIED 2");
			oWriter.Write('\t');
			oWriter.Write("CONTENT DIFFERENT");
			oWriter.Write('\t');
			oWriter.Write("CONTENT EQUAL %");
			oWriter.Write('\t');
			oWriter.Write("POSITION OF FIRST DIFFERENCE");
			oWriter.Write('\t');
			oWriter.Write("COMPARISON RESULT");
			oWriter.Write('\t');
			oWriter.Write("FILE 1 ERROR");
			oWriter.Write('\t');
			oWriter.Write("FILE 2 ERROR");
			oWriter.WriteLine("");
		}

		/// <summary>
		/// Both DirectoryInfo objects are built even when one side lacks the folder, so the files
		/// of the other side still get listed and reported. With IncludeSubDirectories set,
		/// subfolders from both sides are queued, so a folder present on only one side is still
		/// visited. Listing errors go to moProgress.Exceptions and count as an empty listing.
		/// </summary>
		void ProcessDirectoryPaths(
			out DirectoryInfo oDirInfo1,
			out DirectoryInfo oDirInfo2)
		{
			// Callers check msDirectories.Count first; Dequeue would throw on an empty queue.
			var sDirectory = msDirectories.Dequeue();

			var sPath1 = sDirectory.Length == 0 ? moRootDir1.Directory : Path.Combine(moRootDir1.Directory, sDirectory);
			oDirInfo1 = new DirectoryInfo(sPath1);

			var sPath2 = sDirectory.Length == 0 ? moRootDir2.Directory : Path.Combine(moRootDir2.Directory, sDirectory);
			oDirInfo2 = new DirectoryInfo(sPath2);

			if (moSettings.IncludeSubDirectories)
			{
				DirectoryInfo[] oSubDirs1 = null;
				if (oDirInfo1.Exists)
				{
					try
					{
						oSubDirs1 = oDirInfo1.GetDirectories();
					}
					catch (Exception ex)
					{
						moProgress.Exceptions.Add(new ComparisonException(ex, oDirInfo1.FullName));
					}
				}
				if (oSubDirs1 == null)
					oSubDirs1 = new DirectoryInfo[] { };

				DirectoryInfo[] oSubDirs2 = null;
				if (oDirInfo2.Exists)
				{
					try
					{
						oSubDirs2 = oDirInfo2.GetDirectories();
					}
					catch (Exception ex)
					{
						moProgress.Exceptions.Add(new ComparisonException(ex, oDirInfo2.FullName));
					}
				}
				if (oSubDirs2 == null)
					oSubDirs2 = new DirectoryInfo[] { };

				ComparisonDirectoryPath[] oSDirs1 = new ComparisonDirectoryPath[oSubDirs1.Length];
				ComparisonDirectoryPath[] oSDirs2 = new ComparisonDirectoryPath[oSubDirs2.Length];

				for (int i = 0; i < oSubDirs1.Length; i++)
					oSDirs1[i] = new ComparisonDirectoryPath(moRootDir1, oSubDirs1[i].FullName);
				for (int i = 0; i < oSubDirs2.Length; i++)
					oSDirs2[i] = new ComparisonDirectoryPath(moRootDir2, oSubDirs2[i].FullName);

				// Union drops duplicates as judged by ComparisonDirectoryPath's own equality, so a
				// folder found on both sides is queued once.
				var oSDirsUnion = oSDirs1.Union(oSDirs2).ToArray();

				foreach (var oSDir in oSDirsUnion)
				{
					// Stored as a relative path, so on dequeue it resolves under both roots.
					String sNewDir = Path.Combine(oSDir.RelativeDirectory, oSDir.DirectoryName);

					msDirectories.Enqueue(sNewDir);
				}
			}
		}

		/// <summary>
		/// Lists the files on each side and merges them. The result holds side-1 files in listing
		/// order, then side-2 files not already present, as LINQ Union yields them. In content mode
		/// this array also fixes the order in which the engine expects chunks from the readers.
		/// </summary>
		ComparisonFilePath[] ProcessFilePaths(
			DirectoryInfo oDirInfo1,
			DirectoryInfo oDirInfo2)
		{
			FileInfo[] oFiles1 = null;
			if (oDirInfo1.Exists)
			{
				try
				{
					oFiles1 = oDirInfo1.GetFiles();
				}
				catch (Exception ex)
				{
					moProgress.Exceptions.Add(new ComparisonException(ex, oDirInfo1.FullName));
				}
			}
			if (oFiles1 == null)
				oFiles1 = new FileInfo[] { };

			FileInfo[] oFiles2 = null;
			if (oDirInfo2.Exists)
			{
				try
				{
					oFiles2 = oDirInfo2.GetFiles();
				}
				catch (Exception ex)
				{
					moProgress.Exceptions.Add(new ComparisonException(ex, oDirInfo2.FullName));
				}
			}
			if (oFiles2 == null)
				oFiles2 = new FileInfo[] { };

			ComparisonFilePath[] oFPaths1 = new ComparisonFilePath[oFiles1.Length];
			ComparisonFilePath[] oFPaths2 = new ComparisonFilePath[oFiles2.Length];

			for (int i = 0; i < oFiles1.Length; i++)
				oFPaths1[i] = new ComparisonFilePath(moRootDir1, oFiles1[i].FullName);
			for (int i = 0; i < oFiles2.Length; i++)
				oFPaths2[i] = new ComparisonFilePath(moRootDir2, oFiles2[i].FullName);

			return oFPaths1.Union(oFPaths2).ToArray();
		}

		/// <summary>
		/// The results file is overwritten, not appended to. The using block closes it whether the
		/// comparison ends, is cancelled or throws.
		/// </summary>
		public void Compare()
		{
			moRootDir1 = new ComparisonRootDirectoryPath(moSettings.Folder1Path);
			moRootDir2 = new ComparisonRootDirectoryPath(moSettings.Folder2Path);

			msDirectories = new Queue<String>();
			// The empty entry makes the first dequeue resolve to the two root folders.
			msDirectories.Enqueue("");
			using (var oResultsWriter = new StreamWriter(moSettings.ResultsFilePath, false))
			{
				WriteResultsHeaders(oResultsWriter);

				if (moSettings.CompareFileContents)
				{
					try
					{
						CompareFull(oResultsWriter);
					}
					catch
					{
						// An error inside the comparison loop skips CompareFull's own call, so the
						// reader threads are stopped here before the error is passed on.
						if (moThread2 != null)
							TerminateReaders();
						throw;
					}
				}
				else
					CompareSimple(oResultsWriter);
			}
		}

		/// <summary>
		/// Checks only metadata, with no reader threads, so the three content columns are left
		/// empty.
		/// </summary>
		void CompareSimple(StreamWriter oResultsWriter)
		{
			while (msDirectories.Count > 0)
			{
				if (ShouldAbort(false))
					break;

				DirectoryInfo oDirInfo1, oDirInfo2;
				ProcessDirectoryPaths(out oDirInfo1, out oDirInfo2);

				var oFPaths = ProcessFilePaths(oDirInfo1, oDirInfo2);

				foreach (var oFPath in oFPaths)
				{
					var sPath1 = oFPath.GetFullPath(moRootDir1);
					var bStat1 = File.Exists(sPath1);
					FileInfo oFileInfo1 = null;
					Exception ex1 = null;

					try { oFileInfo1 = bStat1 ? new FileInfo(sPath1) : null; }
					catch (Exception ex) { ex1 = ex; }
						
					var sPath2 = oFPath.GetFullPath(moRootDir2);
					var bStat2 = File.Exists(sPath2);
					FileInfo oFileInfo2 = null;
					Exception ex2 = null;

					try { oFileInfo2 = bStat2 ? new FileInfo(sPath2) : null; }
					catch (Exception ex) { ex2 = ex; }

					// A path from the union should exist on at least one side; if neither check
					// finds it, for example a file removed after listing, the whole comparison
					// stops with this exception.
					if (!bStat1 && !bStat2)
						throw new ApplicationException("Error - both files don't exist: sPath1=" + sPath1 + ", sPath2=" + sPath2);

					String sResult;
					bool bEqual = false;

					// The first matching test decides the result, in this order: existence, access
					// error, size, date. Files that differ in both size and date report only
					// "DIFF: Size (...)".
					if (bStat1 != bStat2)
						sResult = "DIFF: Existence";
					else if (ex1 != null || ex2 != null)
						sResult = "ERROR";
					else
					{
						if (moSettings.CompareFileSizes && oFileInfo1 != null && oFileInfo2 != null && oFileInfo1.Length != oFileInfo2.Length)
							sResult = "DIFF: Size (" + FormatSize(Math.Abs(oFileInfo1.Length - oFileInfo2.Length)) + ")";
						else if (moSettings.CompareFileDates && oFileInfo1 != null && oFileInfo2 != null && oFileInfo1.LastWriteTime != oFileInfo2.LastWriteTime)
							sResult = "DIFF: Date (" + FormatDateDiff(oFileInfo1.LastWriteTime, oFileInfo2.LastWriteTime) + ")";
						else
						{
							sResult = "SAME";
							bEqual = true;
						}
					}


					// When DontLogFilesThatAreTheSame is set, only SAME rows are left out of the
					// file; the result object is still added to moProgress below.
					if (
						(!moSettings.DontLogFilesThatAreTheSame) ||
						(!bEqual)
						)
					{
						oResultsWriter.Write(oFPath.RelativeDirectory);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(oFPath.FileName);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(sPath1);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(sPath2);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat1 ? "Y" : "N");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat2 ? "Y" : "N");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat1 ? oFileInfo1.Length.ToString() : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat2 ? oFileInfo2.Length.ToString() : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat1 ? oFileInfo1.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss.fff") : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat2 ? oFileInfo2.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss.fff") : "");
						// Three empty fields fill the content columns of the header so the result
						// and error columns stay aligned.
						oResultsWriter.Write('\t');
						oResultsWriter.Write('\t');
						oResultsWriter.Write('\t');
						oResultsWriter.Write('\t');
						oResultsWriter.Write(sResult);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(ex1 == null ? "" : "FI: " + ex1.GetType().FullName + ": " + ex1.Message.Replace('\r', ' ').Replace('\n', ' '));
						oResultsWriter.Write('\t');
						oResultsWriter.Write(ex2 == null ? "" : "FI: " + ex2.GetType().FullName + ": " + ex2.Message.Replace('\r', ' ').Replace('\n', ' '));
						oResultsWriter.WriteLine("");
					}

					var oComparisonResult = new ComparisonResult();
					oComparisonResult.File = oFPath;
					oComparisonResult.Exists1 = bStat1;
					oComparisonResult.Exists2 = bStat2;
					oComparisonResult.FileInfo1 = oFileInfo1;
					oComparisonResult.FileInfo2 = oFileInfo2;
					oComparisonResult.Result = sResult;
					oComparisonResult.Exception1 = ex1;
					oComparisonResult.ExceptionType1 = ex1 == null ? "" : "FI";
					oComparisonResult.Exception2 = ex2;
					oComparisonResult.ExceptionType2 = ex2 == null ? "" : "FI";
					oComparisonResult.Equal = bEqual;
					moProgress.Results.Add(oComparisonResult);

					ReportProgress();
				}
			}
			// A forced report delivers whatever results gathered since the last throttled one.
			ReportProgress(bForce: true);

			Thread.Sleep(500);
		}

		/// <summary>
		/// Per directory, the file array goes to both readers as their work list. For each file,
		/// chunks are then pulled from both channels in lockstep and compared, and counters are
		/// kept for equal bytes, different bytes and the first difference. A reader whose channel
		/// finishes mid-file sets bAborted. The reader exceptions are then copied into progress,
		/// the readers are terminated, and the method throws.
		/// </summary>
		void CompareFull(StreamWriter oResultsWriter)
		{
			moSync1 = new ComparisonReaderSyncChannel();
			moSync2 = new ComparisonReaderSyncChannel();
			moBufferManager1 = new ComparisonMemoryManager(255);
			moBufferManager2 = new ComparisonMemoryManager(255);
			var oReader1 = new ComparisonReader(moSync1, moBufferManager1, moRootDir1);
			var oReader2 = new ComparisonReader(moSync2, moBufferManager2, moRootDir2);
			moThread1 = new Thread(oReader1.Read);
			moThread2 = new Thread(oReader2.Read);
			moThread1.Start();
			moThread2.Start();

			bool bAborted = false;

			while (msDirectories.Count > 0)
			{
				if (ShouldAbort(true))
					break;

				DirectoryInfo oDirInfo1, oDirInfo2;
				ProcessDirectoryPaths(out oDirInfo1, out oDirInfo2);

				var oFPaths = ProcessFilePaths(oDirInfo1, oDirInfo2);

				// Send list of the files to compare to the synchronisation channels
				lock (moSync1)
				{
					moSync1.WorkList = oFPaths;
				}
				lock (moSync2)
				{
					moSync2.WorkList = oFPaths;
				}

				foreach (ComparisonFilePath oFPath in oFPaths)
				{
					FileInfo oFileInfo1 = null;
					Exception ex1 = null;


					var sPath1 = oFPath.GetFullPath(moRootDir1);
					var bStat1 = false;
					var sExType1 = "";

					// Exists is inside the try here, so an error leaves bStat1 false and marks the
					// exception type "FI". The type becomes "FD" if reading the data fails later.
					try
					{
						bStat1 = File.Exists(sPath1);
						oFileInfo1 = bStat1 ? new FileInfo(sPath1) : null;
					}
					catch (Exception ex)
					{
						ex1 = ex;
						sExType1 = "FI";
					}

					var sPath2 = oFPath.GetFullPath(moRootDir2);
					var bStat2 = false;
					var sExType2 = "";
					FileInfo oFileInfo2 = null;
					Exception ex2 = null;

					try
					{
						bStat2 = File.Exists(sPath2);
						oFileInfo2 = bStat2 ? new FileInfo(sPath2) : null;
					}
					catch (Exception ex)
					{
						ex2 = ex;
						sExType2 = "FI";
					}

					// lCountOfReadBytesThisFile advances only by common-prefix lengths and serves
					// as the file offset for first-difference positions; -1 in
					// lPositionOfFirstDifference means none found yet.
					long lCountOfEqualBytes = 0;

					bool bMoreData = true;
					bool bFinishedContents1 = false;
					bool bFinishedContents2 = false;
					bool bExceptionFoundOnDataRead = false;
					long lCountOfReadBytes1 = 0;
					long lCountOfReadBytes2 = 0;
					long lCountOfReadBytesThisFile = 0;
					long lCountOfDifferentBytes = 0;
					long lPositionOfFirstDifference = -1;


					// Each pass takes at most one chunk from each side not yet finished; a
					// finished side leaves its oData null for the rest of the file.
					while (bMoreData)
					{
						ComparisonDataChunk oData1 = null;
						if (!bFinishedContents1)
						{
							oData1 = ReadChunkFromQueue(oFPath, moSync1, ref bFinishedContents1, ref bAborted);
							if (bAborted)
								break;
							if (oData1.Exception != null)
							{
								bExceptionFoundOnDataRead = true;
								sExType1 = "FD";
								ex1 = oData1.Exception;
							}

							// A chunk without a buffer adds nothing to the byte totals.
							lCountOfReadBytes1 += oData1.Buffer == null ? 0 : oData1.Buffer.DataLength;
						}

						ComparisonDataChunk oData2 = null;
						if (!bFinishedContents2)
						{
							oData2 = ReadChunkFromQueue(oFPath, moSync2, ref bFinishedContents2, ref bAborted);
							if (bAborted)
								break;
							if (oData2.Exception != null)
							{
								bExceptionFoundOnDataRead = true;
								sExType2 = "FD";
								ex2 = oData2.Exception;
							}

							lCountOfReadBytes2 += oData2.Buffer == null ? 0 : oData2.Buffer.DataLength;
						}

						// After a read error, the buffers in hand are released. The rest of this
						// file's chunks are then drained from both channels and their buffers
						// released, so the next file's chunks sit at the queue heads. Otherwise
						// the next ReadChunkFromQueue would meet this file's chunks and throw.
						if (bExceptionFoundOnDataRead)
						{
							// something is wrong in this file - just compensate and leave the loop normally
							if (oData1 != null && oData1.Buffer != null)
								ReleaseBuffer1(oData1.Buffer);
							if (oData2 != null && oData2.Buffer != null)
								ReleaseBuffer2(oData2.Buffer);

							// first make sure reader 1 finishes reading so after we return it will be ready for another file
							while (!bFinishedContents1 && !bAborted && !ShouldAbort(true))
							{
								oData1 = ReadChunkFromQueue(oFPath, moSync1, ref bFinishedContents1, ref bAborted);
								if (bAborted)
									break;
								lCountOfReadBytes1 += oData1.Buffer == null ? 0 : oData1.Buffer.DataLength;
								if (oData1.Buffer != null)
									ReleaseBuffer1(oData1.Buffer);

								ReportProgress(iReader1Delta: lCountOfReadBytes1, iReader2Delta: lCountOfReadBytes2);
							}

							// secondly make sure Reader 2 finishes reading so after we return it will be ready for another file
							while (!bFinishedContents2 && !bAborted && !ShouldAbort(true))
							{
								oData2 = ReadChunkFromQueue(oFPath, moSync2, ref bFinishedContents2, ref bAborted);
								if (bAborted)
									break;
								lCountOfReadBytes2 += oData2.Buffer == null ? 0 : oData2.Buffer.DataLength;
								if (oData2.Buffer != null)
									ReleaseBuffer2(oData2.Buffer);

								ReportProgress(iReader1Delta: lCountOfReadBytes1, iReader2Delta: lCountOfReadBytes2);
							}

							bMoreData = false;
						}
						else if (oData1 != null && oData2 != null && oData1.Buffer != null && oData2.Buffer != null)
						{
							// Only the common prefix is compared byte for byte. Example: 4096
							// bytes on side 1 and 1000 equal bytes on side 2 give 1000 equal and
							// 3096 different, with the first difference at offset 1000 if none
							// came earlier.
							var nCountOfBytesToCheck = Math.Min(oData1.Buffer.DataLength, oData2.Buffer.DataLength);

							// The count is cast through uint, matching memcmp's size_t argument; a
							// zero result adds the whole prefix as equal without a byte loop.
							if (moSettings.UseMemCmp && memcmp(oData1.Buffer.Data, oData2.Buffer.Data, (UIntPtr)((uint)nCountOfBytesToCheck)) == 0)
							{
								lCountOfEqualBytes += nCountOfBytesToCheck;
								lCountOfReadBytesThisFile += nCountOfBytesToCheck;
							}
							else
							{
								for (int i = 0; i < nCountOfBytesToCheck; i++)
								{
									if (oData1.Buffer.Data[i] == oData2.Buffer.Data[i])
										lCountOfEqualBytes++;
									else
									{
										lCountOfDifferentBytes++;
										// The position is the file offset of this chunk plus the
										// index. A mismatch at i = 10 in a chunk starting at
										// offset 4096 records 4106.
										if (lPositionOfFirstDifference == -1)
											lPositionOfFirstDifference = lCountOfReadBytesThisFile + i;
									}
								}
								lCountOfReadBytesThisFile += nCountOfBytesToCheck;
							}

							// we don't support different sized reads here
							// oData2 may not have the correct size - it doesn't matter, as this is read-only buffer
							if (nCountOfBytesToCheck < oData1.Buffer.DataLength)
							{
								if (lPositionOfFirstDifference == -1)
									lPositionOfFirstDifference = lCountOfReadBytesThisFile;
								lCountOfDifferentBytes += oData1.Buffer.DataLength - nCountOfBytesToCheck;
							}
							if (nCountOfBytesToCheck < oData2.Buffer.DataLength)
							{
								if (lPositionOfFirstDifference == -1)
									lPositionOfFirstDifference = lCountOfReadBytesThisFile;
								lCountOfDifferentBytes += oData2.Buffer.DataLength - nCountOfBytesToCheck;
							}

							// Both buffers go back to their pools only after all the counting that
							// reads them.
							ReleaseBuffer1(oData1.Buffer);
							ReleaseBuffer2(oData2.Buffer);
						}
						else
						{
							// if one of the buffers was not read because of file in one or another directory
							if (oData1 != null && oData1.Buffer != null && (oData2 == null || oData2.Buffer == null))
							{
								if (lPositionOfFirstDifference == -1)
									lPositionOfFirstDifference = lCountOfReadBytesThisFile;
								lCountOfDifferentBytes += oData1.Buffer.DataLength;
								ReleaseBuffer1(oData1.Buffer);
							}

							else if ((oData1 == null || oData1.Buffer == null) && oData2 != null && (oData2.Buffer != null))
							{
								if (lPositionOfFirstDifference == -1)
									lPositionOfFirstDifference = lCountOfReadBytesThisFile;
								lCountOfDifferentBytes += oData2.Buffer.DataLength;
								ReleaseBuffer2(oData2.Buffer);
							}
							// I think there can't ever be a case when none of the buffers was read?!
							else if (oData1 == null && oData2 == null)
								throw new ApplicationException("oData1 == null AND oData2 == null!");
							else if ((oData1 == null || oData2 == null || oData1.Buffer != null || oData2.Buffer != null) &&
								(oData1 == null || oData1.Buffer != null || oData2 != null) &&
								(oData1 != null || oData2 == null || oData2.Buffer != null))
								throw new ApplicationException("Unexpected data chunk comparison case!");
						}

						// The loop goes on while either side still has chunks; &= keeps a false
						// set by the error branch.
						bMoreData &= !bFinishedContents1 || !bFinishedContents2;

						// update progress display with amount of bytes read from each reader to do the comparison
						ReportProgress(iReader1Delta: lCountOfReadBytes1, iReader2Delta: lCountOfReadBytes2);

						// check for user interrupt after every buffer successfully compared
						if (ShouldAbort(true))
							break;
					}

					// After a cancel, the row for the partly compared file is not written and the
					// directory loop stops.
					if (ShouldAbort(true))
						break;

					// A reader channel finished before this file's last chunk, so the readers' own
					// exceptions are copied into progress for the errors display.
					if (bAborted)
					{
						lock (moSync1)
						{
							if (moSync1.Exception != null)
								moProgress.Exceptions.Add(new ComparisonException(moSync1.Exception, "{Reader 1}"));
						}
						lock (moSync2)
						{
							if (moSync2.Exception != null)
								moProgress.Exceptions.Add(new ComparisonException(moSync2.Exception, "{Reader 2}"));
						}
						break;
					}

					// No percentage is given after a read error or when no bytes were counted. Two
					// empty files give a null percentage and so fall through to SAME. 1000 equal
					// and 3096 different give about 24.41.
					Decimal? nEqualPercentage = null;
					if (!bExceptionFoundOnDataRead)
					{
						var nTotalBytes = lCountOfEqualBytes + lCountOfDifferentBytes;
						if (nTotalBytes > 0)
							nEqualPercentage = (Decimal)((double)lCountOfEqualBytes / nTotalBytes * 100.0);
					}

					String sResult;
					bool bEqual = false;

					if (bStat1 != bStat2)
						sResult = "DIFF: Existence";
					else if (ex1 != null || ex2 != null)
						sResult = "ERROR";
					else
					{
						if (moSettings.CompareFileSizes && oFileInfo1 != null && oFileInfo2 != null && oFileInfo1.Length != oFileInfo2.Length)
							sResult = "DIFF: Size (" + FormatSize(Math.Abs(oFileInfo1.Length - oFileInfo2.Length)) + ")";
						else if (moSettings.CompareFileDates && oFileInfo1 != null && oFileInfo2 != null && oFileInfo1.LastWriteTime != oFileInfo2.LastWriteTime)
							sResult = "DIFF: Date (" + FormatDateDiff(oFileInfo1.LastWriteTime, oFileInfo2.LastWriteTime) + ")";
						else if (moSettings.CompareFileContents && nEqualPercentage.HasValue && lCountOfDifferentBytes != 0)
							sResult = "DIFF: Contents (" + FormatSize(lCountOfDifferentBytes) + ")";
						else
						{
							sResult = "SAME";
							bEqual = true;
						}
					}

					if (
						(!moSettings.DontLogFilesThatAreTheSame) ||
						(!bEqual)
						)
					{
						oResultsWriter.Write(oFPath.RelativeDirectory);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(oFPath.FileName);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(sPath1);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(sPath2);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat1 ? "Y" : "N");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat2 ? "Y" : "N");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat1 ? oFileInfo1.Length.ToString() : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat2 ? oFileInfo2.Length.ToString() : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat1 ? oFileInfo1.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss.fff") : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(bStat2 ? oFileInfo2.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss.fff") : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(lCountOfDifferentBytes.ToString());
						oResultsWriter.Write('\t');
						oResultsWriter.Write(nEqualPercentage.HasValue ? nEqualPercentage.Value.ToString() : "");
						oResultsWriter.Write('\t');
						oResultsWriter.Write(lPositionOfFirstDifference == -1 ? "" : lPositionOfFirstDifference.ToString());
						oResultsWriter.Write('\t');
						oResultsWriter.Write(sResult);
						oResultsWriter.Write('\t');
						oResultsWriter.Write(ex1 == null ? "" : sExType1 + ": " + ex1.GetType().FullName + ": " + ex1.Message.Replace('\r', ' ').Replace('\n', ' '));
						oResultsWriter.Write('\t');
						oResultsWriter.Write(ex2 == null ? "" : sExType2 + ": " + ex2.GetType().FullName + ": " + ex2.Message.Replace('\r', ' ').Replace('\n', ' '));
						oResultsWriter.WriteLine("");

					}

					var oComparisonResult = new ComparisonResult();
					oComparisonResult.File = oFPath;
					oComparisonResult.Exists1 = bStat1;
					oComparisonResult.Exists2 = bStat2;
					oComparisonResult.FileInfo1 = oFileInfo1;
					oComparisonResult.FileInfo2 = oFileInfo2;
					oComparisonResult.CountOfDifferentBytes = lCountOfDifferentBytes;
					oComparisonResult.PercentageOfContentsEqual = nEqualPercentage;
					oComparisonResult.Result = sResult;
					oComparisonResult.Exception1 = ex1;
					oComparisonResult.ExceptionType1 = sExType1;
					oComparisonResult.Exception2 = ex2;
					oComparisonResult.ExceptionType2 = sExType2;
					oComparisonResult.Equal = bEqual;
					moProgress.Results.Add(oComparisonResult);

					ReportProgress();
				}

				// Checked again after each directory, so a cancel during the last file of a folder
				// stops before the next folder is dequeued.
				if (bAborted || ShouldAbort(true))
					break;
			}

			ReportProgress(bForce: true);

			// Runs on normal completion and after cancel. If ShouldAbort already stopped the
			// readers, both channels are Finished and this returns after one 100 ms wait.
			TerminateReaders();

			Thread.Sleep(500);

			// Prior to leaving, ensure the reader threads had a chance to report an exception
			if (bAborted)
				throw new ApplicationException("Processing error.  Please see the 'Errors' tab for details.");
		}

		// Returns null if reading aborted
		ComparisonDataChunk ReadChunkFromQueue(ComparisonFilePath oCompFile, ComparisonReaderSyncChannel oSync, ref bool bFinishedContents, ref bool bAborted)
		{
			// Blocks by polling the channel every 100 ms until the chunk at the queue head belongs
			// to oCompFile, then dequeues and returns it. If the queue is empty and the reader has
			// finished, it sets bAborted and returns null, so callers test bAborted before using
			// the result. A head chunk for any other file throws.
			bool bContinue = true;
			ComparisonDataChunk oData = null;
			while (bContinue)
			{
				// The lock is held only while inspecting the queue; the sleep below runs outside
				// it so the reader thread can enqueue meanwhile.
				lock (oSync)
				{
					ComparisonDataChunk oItm = oSync.WorkData.Peek();
					// A null Peek is treated as no chunk ready yet, and the loop waits unless the
					// reader has finished.
					if (oItm == null)
					{
						// no data read if the reader is in between file processing, waiting for the next
						// component to become ready
						if (oSync.Finished)
						{
							bContinue = false;
							bAborted = true;
						}
					}
					else if (oItm.File == oCompFile)
					{
						oData = oSync.WorkData.Dequeue();
						bContinue = false;

						// The last chunk of a file on this side sets the caller's flag, so no
						// further chunks are requested from this channel for the same file.
						if (oData.IsLastChunk)
							bFinishedContents = true;

						return oData;
					}
					else
						throw new ApplicationException("Out of order data chunk encountered.");
				}

				if (oData == null)
				{
					if (bContinue)
						Thread.Sleep(100);
				}
			}

			return null;
		}
	}
}
