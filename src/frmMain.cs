/*
 * Compares two folders from a Windows Forms window and shows the differences it finds. The Compare
 * handler checks the inputs, clears the lists and running totals, and locks the settings controls.
 * It then copies the chosen options into a ComparisonSettings object and starts a
 * BackgroundWorker. On the worker thread, DoWork creates a ComparisonEngine, wires its cancel
 * query to ShouldCancel and its progress callback to ReportProgress, and calls Compare. Each
 * progress batch reaches ProgressChanged on the UI thread, which adds to the shared totals and
 * fills the results and errors lists. RunWorkerCompleted unlocks the controls and builds a summary
 * from those same totals unless the form is closing.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CompareFolders
{
    /// <summary>
    /// The main window holds both the settings page and the result pages, and it keeps the run
    /// totals in fields that only UI-thread handlers touch.
    /// </summary>
    public class frmMain : Form
    {
        private TabControl tab;
        private TabPage tabSettings;
        private TabPage tabResults;
        private Label lblFolder1;
        private Button cmdCompare;
        private CheckBox chkCompareFileContents;
        private CheckBox chkSubdirectories;
        private Button cmdBrowse2;
        private TextBox txtFolder2;
        private Label lblFolder2;
        private Button cmdBrowse1;
        private TextBox txtFolder1;
        private Button cmdResultsFile;
        private TextBox txtResultsFile;
        private Label lblResults;
        private Button cmdCancel;
        /// <summary>
        /// Gets one row per result whose Equal flag is false; equal files only add to the totals.
        /// </summary>
        private ListView lvw;
        private System.Windows.Forms.ColumnHeader colFile;
        private System.Windows.Forms.ColumnHeader colSize1;
        private System.Windows.Forms.ColumnHeader colSize2;
        private System.Windows.Forms.ColumnHeader colResult;
        private TextBox txtStatus;
        private FolderBrowserDialog folderBrowse;
        private SaveFileDialog dlgSaveAs;
        private ColumnHeader colLastModified1;
        private ColumnHeader colLastModified2;
        private ColumnHeader colError1;
        private ColumnHeader colPercentageSame;
        /// <summary>
        /// Reports progress and supports cancellation (both set in InitializeComponent), and runs
        /// oWorker_DoWork off the UI thread.
        /// </summary>
        private BackgroundWorker oWorker;
        private ColumnHeader colError2;
        /// <summary>
        /// Set when the form closes during a run, so the completion handler skips updating controls
        /// and showing a summary.
        /// </summary>
        private bool mbQuitting;
        private CheckBox chkDoNotLogSameFiles;
        private CheckBox chkCompareDates;
        private CheckBox chkCompareSizes;
        private TabPage tabErrors;
        private ListView lvwErrors;
        private ColumnHeader colPath;
        private ColumnHeader colType;
        private ColumnHeader colDescription;
        private ColumnHeader colBytesDifferent;
        /// <summary>
        /// Shows the load readout built in oWorker_ProgressChanged as "MiB count MiB count", in a
        /// monospaced font so the digit groups line up.
        /// </summary>
        private TextBox txtLoad;
        private ContextMenuStrip mnuLvwPopup;
        private ToolStripMenuItem mnuAutoScroll;
        /// <summary>
        /// Toggled from the results list's context menu; when true, each progress batch scrolls the
        /// list to its newest row.
        /// </summary>
        private bool mbLvwAutoScroll = true;
        private bool mbLvwErrorsAutoScroll = true;
        private ContextMenuStrip mnuLvwErrorsPopup;
        private ToolStripMenuItem mnuErrorsAutoScroll;
        /// <summary>
        /// Holds the relative directory of the first result in the latest non-empty batch; an empty
        /// value is shown as "\" in the status line.
        /// </summary>
        private string msCurrent = "";
        /// <summary>
        /// These running totals grow with every progress batch and are reset only when Compare
        /// starts. Both the live status line and the final summary read them.
        /// </summary>
        private int miFileCount;
        private int miSameCount;
        private long miCountOfBytesDifferent;
        /// <summary>
        /// Counts results with an exception on either side, once per result even if both sides
        /// failed.
        /// </summary>
        private int miCountOfFileComparisonsWithErrors;
        /// <summary>
        /// Sums the lengths of the files seen under folder 1 (and, below, under folder 2), wherever
        /// a FileInfo was present.
        /// </summary>
        private long miData1;
        private long miData2;
        /// <summary>
        /// Adds one for each per-side exception plus one for each standalone exception. A result
        /// that failed on both sides therefore adds 2 here but only 1 to
        /// miCountOfFileComparisonsWithErrors.
        /// </summary>
        private int miErrorCount;
        private CheckBox chkUseMemcmp;
        private Label lblOptimize;

        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every event handler here routes its exceptions through this method, so a failure shows a
        /// warning box with the exception's type name as caption instead of propagating.
        /// </summary>
        private void HandleException(Exception oException)
        {
            MessageBox.Show(this, "An error has occurred: " + oException.Message, oException.GetType().FullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Both Browse buttons share this handler and the one folder dialog; the sender decides
        /// which text box receives the chosen path.
        /// </summary>
        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.folderBrowse.ShowDialog(this) == DialogResult.OK)
                {
                    if (sender == this.cmdBrowse1)
                    {
                        this.txtFolder1.Text = this.folderBrowse.SelectedPath;
                    }
                    if (sender == this.cmdBrowse2)
                    {
                        this.txtFolder2.Text = this.folderBrowse.SelectedPath;
                    }
                }
            }
            catch (Exception oEx)
            {
                this.HandleException(oEx);
            }
        }

        /// <summary>
        /// Only records the chosen path in the text box; no file is opened or created here.
        /// </summary>
        private void cmdLogFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dlgSaveAs.ShowDialog(this) == DialogResult.OK)
                {
                    this.txtResultsFile.Text = this.dlgSaveAs.FileName;
                }
            }
            catch (Exception oEx)
            {
                this.HandleException(oEx);
            }
        }

        /// <summary>
        /// The checks run in order, and the first one that fails shows its message and returns
        /// before any list, counter or control is touched.
        /// </summary>
        private void cmdCompare_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.txtFolder1.Text == "")
                {
                    MessageBox.Show(this, "Please specify folder 1 - the first folder containing files to compare.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (!Directory.Exists(this.txtFolder1.Text))
                {
                    MessageBox.Show(this, "Please specify a path to a valid directory for folder 1 - the first folder containing files to compare.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (this.txtFolder2.Text == "")
                {
                    MessageBox.Show(this, "Please specify folder 2 - the second folder containing files to compare.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (!Directory.Exists(this.txtFolder2.Text))
                {
                    MessageBox.Show(this, "Please specify a path to a valid directory for folder 2 - the second folder containing files to compare.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // At least one of size, date or contents must be selected, otherwise the run would
                // have no criterion.
                if (!this.chkCompareSizes.Checked && !this.chkCompareDates.Checked && !this.chkCompareFileContents.Checked)
                {
                    MessageBox.Show(this, "Please select how you wish the files to be compared (one or more of size, date and/or contents).", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The results file path is only checked for being non-empty here.
                if (this.txtResultsFile.Text == "")
                {
                    MessageBox.Show(this, "Please specify where the results file should be created.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // A new run starts from empty lists and totals, so its summary counts only its own files.
                this.lvw.Items.Clear();
                this.lvwErrors.Items.Clear();
                this.msCurrent = "";
                this.miFileCount = 0;
                this.miSameCount = 0;
                this.miCountOfBytesDifferent = 0;
                this.miCountOfFileComparisonsWithErrors = 0;
                this.miData1 = 0;
                this.miData2 = 0;
                this.miErrorCount = 0;

                // Disable controls
                this.txtFolder1.ReadOnly = true;
                this.cmdBrowse1.Enabled = false;
                this.txtFolder2.ReadOnly = true;
                this.cmdBrowse2.Enabled = false;
                this.chkCompareSizes.Enabled = false;
                this.chkCompareDates.Enabled = false;
                this.chkCompareFileContents.Enabled = false;
                this.chkSubdirectories.Enabled = false;
                this.txtResultsFile.ReadOnly = true;
                this.chkDoNotLogSameFiles.Enabled = false;
                this.chkUseMemcmp.Enabled = false;
                this.cmdResultsFile.Enabled = false;
                // Compare stays disabled until RunWorkerCompleted, so RunWorkerAsync is never
                // called on a busy worker; on a busy worker it would throw
                // InvalidOperationException.
                this.cmdCompare.Enabled = false;
                this.cmdCancel.Enabled = true;

                // Switches to the Results page and maximizes the window so the wide result columns
                // have room.
                this.tab.SelectedTab = this.tabResults;
                this.WindowState = FormWindowState.Maximized;

                // DoWork reads only this object, so the worker thread never has to touch a
                // control.
                ComparisonSettings oSettings = new ComparisonSettings();
                oSettings.Folder1Path = this.txtFolder1.Text;
                oSettings.Folder2Path = this.txtFolder2.Text;
                oSettings.IncludeSubDirectories = this.chkSubdirectories.Checked;
                oSettings.CompareFileSizes = this.chkCompareSizes.Checked;
                oSettings.CompareFileDates = this.chkCompareDates.Checked;
                oSettings.CompareFileContents = this.chkCompareFileContents.Checked;
                oSettings.ResultsFilePath = this.txtResultsFile.Text;
                oSettings.DontLogFilesThatAreTheSame = this.chkDoNotLogSameFiles.Checked;
                oSettings.UseMemCmp = this.chkUseMemcmp.Checked;

                // Start work
                this.oWorker.RunWorkerAsync(oSettings);
            }
            catch (Exception oEx)
            {
                this.HandleException(oEx);
            }
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending. The run stops when the engine's ShouldCancel
        /// query sees it, and DoWork then sets e.Cancel so the summary says "aborted early".
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.oWorker.CancelAsync();
            }
            catch (Exception oEx)
            {
                this.HandleException(oEx);
            }
        }

        /// <summary>
        /// Both context menus share this handler. It flips the matching flag and mirrors it in the
        /// menu's check mark, and the change takes effect with the next progress batch.
        /// </summary>
        private void mnuAutoScroll_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender == mnuAutoScroll)
                {
                    mbLvwAutoScroll = !mbLvwAutoScroll;
                    mnuAutoScroll.Checked = mbLvwAutoScroll;
                }
                if (sender == mnuErrorsAutoScroll)
                {
                    mbLvwErrorsAutoScroll = !mbLvwErrorsAutoScroll;
                    mnuErrorsAutoScroll.Checked = mbLvwErrorsAutoScroll;
                }
            }
            catch (Exception oEx)
            {
                this.HandleException(oEx);
            }
        }

        /// <summary>
        /// When no run is active the form just closes. Otherwise it marks mbQuitting and requests
        /// cancellation; the close itself is not held back.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (!oWorker.IsBusy)
                {
                    return;
                }
                mbQuitting = true;
                oWorker.CancelAsync();
            }
            catch (Exception oEx)
            {
                this.HandleException(oEx);
            }
        }

        /// <summary>
        /// Uses strict "&gt;" thresholds in powers of 1024 and rounds to one decimal. For example,
        /// 1024 gives "1024 bytes", 1,572,864 is over 1,048,576 and gives "1.5 MB", and 3,000 gives
        /// "2.9 kB".
        /// </summary>
        private string FormatSize(Int64 iSize)
        {
            if (iSize > ((Int64)1) << 40)
            {
                return Math.Round(iSize / 1099511627776d, 1).ToString() + " TB";
            }
            if (iSize > ((Int64)1) << 30)
            {
                return Math.Round(iSize / 1073741824d, 1).ToString() + " GB";
            }
            if (iSize > ((Int64)1) << 20)
            {
                return Math.Round(iSize / 1048576d, 1).ToString() + " MB";
            }
            if (iSize > ((Int64)1) << 10)
            {
                return Math.Round(iSize / 1024d, 1).ToString() + " kB";
            }
            return iSize.ToString() + " bytes";
        }

        /// <summary>
        /// Takes the absolute difference and picks the largest unit whose total exceeds 1. For
        /// example, 90 minutes gives TotalHours 1.5, which Math.Round (half to even) turns into "2
        /// hrs", and exactly 24 hours gives "24 hrs" because TotalDays is not above 1.
        /// </summary>
        private string FormatDateDiff(DateTime dt1, DateTime dt2)
        {
            TimeSpan oSpan = (dt1 > dt2) ? dt1.Subtract(dt2) : dt2.Subtract(dt1);
            if (oSpan.TotalDays > 1)
            {
                return Math.Round(oSpan.TotalDays, 0).ToString() + " days";
            }
            if (oSpan.TotalHours > 1)
            {
                return Math.Round(oSpan.TotalHours, 0).ToString() + " hrs";
            }
            if (oSpan.TotalMinutes > 1)
            {
                return Math.Round(oSpan.TotalMinutes, 0).ToString() + " mins";
            }
            return Math.Round(oSpan.TotalSeconds, 1).ToString() + " secs";
        }

        /// <summary>
        /// Runs on the UI thread once per batch that OnProgress reported. It updates the totals,
        /// appends error rows and then result rows, and rewrites the status line last.
        /// </summary>
        private void oWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            bool bBeginUpdate = false;
            bool bBeginUpdate2 = false;
            ComparisonProgress oProgress = (ComparisonProgress)e.UserState;
            // Divides the byte counts by 1,048,576 as decimals and rounds them to whole MiB. For
            // example, Sync1Data 5,242,880 with Sync1Count 12 gives "005 00012"; values above 999
            // or 99999 simply print more digits.
            this.txtLoad.Text =
                "" + Math.Round(oProgress.Sync1Data / 1048576M, 0).ToString("000") +
                " " + oProgress.Sync1Count.ToString("00000") +
                " " + Math.Round(oProgress.Sync2Data / 1048576M, 0).ToString("000") +
                " " + oProgress.Sync2Count.ToString("00000");

            // Every result in the batch counts as examined, including equal ones.
            this.miFileCount += oProgress.Results.Count;
            foreach (ComparisonResult oResult in oProgress.Results)
            {
                if (oResult.Equal)
                {
                    this.miSameCount++;
                }
                if (oResult.Exception1 != null || oResult.Exception2 != null)
                {
                    this.miCountOfFileComparisonsWithErrors++;
                }
                if (oResult.FileInfo1 != null)
                {
                    this.miData1 += oResult.FileInfo1.Length;
                }
                if (oResult.FileInfo2 != null)
                {
                    this.miData2 += oResult.FileInfo2.Length;
                }
                this.miCountOfBytesDifferent += oResult.CountOfDifferentBytes;

                // Builds the full path from the root in txtFolder1 (or txtFolder2 below), which is
                // one reason those boxes stay read-only during a run.
                if (oResult.Exception1 != null)
                {
                    this.miErrorCount++;

                    System.Windows.Forms.ListViewItem oErrLvi = new System.Windows.Forms.ListViewItem(oResult.File.GetFullPath(this.txtFolder1.Text));
                    oErrLvi.SubItems.Add(oResult.Exception1.GetType().FullName);
                    oErrLvi.SubItems.Add(oResult.Exception1.Message);
                    this.lvwErrors.Items.Add(oErrLvi);
                }
                if (oResult.Exception2 != null)
                {
                    this.miErrorCount++;

                    System.Windows.Forms.ListViewItem oErrLvi = new System.Windows.Forms.ListViewItem(oResult.File.GetFullPath(this.txtFolder2.Text));
                    oErrLvi.SubItems.Add(oResult.Exception2.GetType().FullName);
                    oErrLvi.SubItems.Add(oResult.Exception2.Message);
                    this.lvwErrors.Items.Add(oErrLvi);
                }
            }

            // Standalone exceptions each add one error and get their own row, using the path the
            // exception carries.
            this.miErrorCount += oProgress.Exceptions.Count;
            foreach (ComparisonException oException in oProgress.Exceptions)
            {
                System.Windows.Forms.ListViewItem oErrLvi = new System.Windows.Forms.ListViewItem(oException.Path);
                oErrLvi.SubItems.Add(oException.Exception.GetType().FullName);
                oErrLvi.SubItems.Add(oException.Exception.Message);
                // BeginUpdate is called only when a row is actually added, so the EndUpdate below
                // pairs with it only in that case.
                if (!bBeginUpdate2)
                {
                    this.lvwErrors.BeginUpdate();
                    bBeginUpdate2 = true;
                }
                // Drops the oldest row once the list exceeds 10,000. It grows to 10,001 rows, and
                // from then on each add first removes one, so it stays at 10,001.
                if (this.lvwErrors.Items.Count > 10000)
                {
                    // trim
                    this.lvwErrors.Items.RemoveAt(0);
                }
                this.lvwErrors.Items.Add(oErrLvi);
            }
            if (bBeginUpdate2)
            {
                if (mbLvwErrorsAutoScroll)
                {
                    if (this.lvwErrors.Items.Count > 0)
                    {
                        this.lvwErrors.EnsureVisible(this.lvwErrors.Items.Count - 1);
                    }
                }
                this.lvwErrors.EndUpdate();
            }

            // A second pass over the same batch builds result rows, only for results whose Equal
            // flag is false. Every branch below adds exactly one subitem per column (File, two
            // sizes, two dates, bytes different, % match, result, two errors) so the cells stay
            // under their headers.
            foreach (ComparisonResult oResult in oProgress.Results)
            {
                if (!oResult.Equal)
                {
                    System.Windows.Forms.ListViewItem oLvi = new System.Windows.Forms.ListViewItem(oResult.File.ToString());

                    // Without this the item's own colors apply to every cell, and the per-cell
                    // colors set below would not show.
                    oLvi.UseItemStyleForSubItems = false;

                    bool bErr;
                    System.Windows.Forms.ListViewItem.ListViewSubItem oSubItem1;
                    System.Windows.Forms.ListViewItem.ListViewSubItem oSubItem2;

                    // Size cols
                    bErr = false;
                    oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                    oLvi.SubItems.Add(oSubItem1);
                    // Side 1 that is missing or failed shows "-" in red, while side 2 shows "-" in
                    // orange, so the two cases look different.
                    if (oResult.FileInfo1 == null || oResult.Exception1 != null)
                    {
                        bErr = true;
                        oSubItem1.Text = "-";
                        oSubItem1.ForeColor = Color.Red;
                    }
                    else
                    {
                        oSubItem1.Text = FormatSize(oResult.FileInfo1.Length);
                    }
                    oSubItem2 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                    oLvi.SubItems.Add(oSubItem2);
                    if (oResult.FileInfo2 == null || oResult.Exception2 != null)
                    {
                        bErr = true;
                        oSubItem2.Text = "-";
                        oSubItem2.ForeColor = Color.Orange;
                    }
                    else
                    {
                        oSubItem2.Text = FormatSize(oResult.FileInfo2.Length);
                    }
                    // Lengths are compared only when both sides are readable; that guard also
                    // keeps null FileInfo objects from being dereferenced.
                    if (!bErr)
                    {
                        if (oResult.FileInfo1.Length == oResult.FileInfo2.Length)
                        {
                            oSubItem1.ForeColor = Color.DarkGreen;
                            oSubItem2.ForeColor = Color.DarkGreen;
                        }
                        else
                        {
                            oSubItem1.ForeColor = Color.Red;
                            oSubItem2.ForeColor = Color.Red;
                        }
                    }


                    // Date cols
                    bErr = false;
                    oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                    oLvi.SubItems.Add(oSubItem1);
                    if (oResult.FileInfo1 == null || oResult.Exception1 != null)
                    {
                        bErr = true;
                        oSubItem1.Text = "-";
                        oSubItem1.ForeColor = Color.Red;
                    }
                    else
                    {
                        // Day-first format with milliseconds. In a custom format string, "/" and
                        // ":" are replaced by the current culture's separators.
                        oSubItem1.Text = oResult.FileInfo1.LastWriteTime.ToString("dd/MM/yy HH:mm:ss.fff");
                    }
                    oSubItem2 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                    oLvi.SubItems.Add(oSubItem2);
                    if (oResult.FileInfo2 == null || oResult.Exception2 != null)
                    {
                        bErr = true;
                        oSubItem2.Text = "-";
                        oSubItem2.ForeColor = Color.Orange;
                    }
                    else
                    {
                        oSubItem2.Text = oResult.FileInfo2.LastWriteTime.ToString("dd/MM/yy HH:mm:ss.fff");
                    }
                    if (!bErr)
                    {
                        // Compares full DateTime values down to the tick. Two times that differ by
                        // less than a millisecond can print the same text yet both be colored red.
                        if (oResult.FileInfo1.LastWriteTime == oResult.FileInfo2.LastWriteTime)
                        {
                            oSubItem1.ForeColor = Color.DarkGreen;
                            oSubItem2.ForeColor = Color.DarkGreen;
                        }
                        else
                        {
                            oSubItem1.ForeColor = Color.Red;
                            oSubItem2.ForeColor = Color.Red;
                        }
                    }


                    // Bytes Different
                    if (this.chkCompareFileContents.Checked)
                    {
                        // A null percentage shows "-" in orange; otherwise zero different bytes is
                        // dark green and any other count is red. The count goes through
                        // FormatSize, so 2048 shows as "2 kB".
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = oResult.PercentageOfContentsEqual == null ? "-" : FormatSize(oResult.CountOfDifferentBytes);
                        if (oResult.PercentageOfContentsEqual == null)
                        {
                            oSubItem1.ForeColor = Color.Orange;
                        }
                        else if (oResult.CountOfDifferentBytes == 0)
                        {
                            oSubItem1.ForeColor = Color.DarkGreen;
                        }
                        else
                        {
                            oSubItem1.ForeColor = Color.Red;
                        }
                    }
                    else
                    {
                        // A "-" placeholder keeps the later cells in their columns when contents
                        // were not compared.
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = "-";
                    }

                    // % Same
                    if (this.chkCompareFileContents.Checked)
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        // "#0.0" always keeps a leading digit and one decimal, so 0.5 shows as
                        // "0.5%" and 50 as "50.0%".
                        oSubItem1.Text = oResult.PercentageOfContentsEqual == null ? "-" : oResult.PercentageOfContentsEqual.Value.ToString("#0.0") + "%";
                        if (oResult.PercentageOfContentsEqual == null)
                        {
                            oSubItem1.ForeColor = Color.Orange;
                        }
                        else if (oResult.CountOfDifferentBytes == 0)
                        {
                            oSubItem1.ForeColor = Color.DarkGreen;
                        }
                        else
                        {
                            oSubItem1.ForeColor = Color.Red;
                        }
                    }
                    else
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = "-";
                    }


                    // Result

                    if (oResult.Result == "SAME")
                    {
                        // The cell color comes from the Result text: exactly "SAME" is light
                        // green, anything starting with "DIFF" is red, and any other text is
                        // yellow.
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = "SAME";
                        oSubItem1.ForeColor = Color.Black;
                        oSubItem1.BackColor = Color.LightGreen;
                    }
                    else if (oResult.Result.StartsWith("DIFF"))
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = oResult.Result;
                        oSubItem1.ForeColor = Color.White;
                        oSubItem1.BackColor = Color.Red;
                    }
                    else
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = oResult.Result;
                        oSubItem1.ForeColor = Color.Black;
                        oSubItem1.BackColor = Color.Yellow;
                    }


                    // Exceptions


                    if (oResult.Exception1 != null)
                    {
                        // The error text joins ExceptionType1, the exception's type name and its
                        // message. An empty subitem is added when there is no error so that Error
                        // 2 stays in its own column.
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = oResult.ExceptionType1 + ": " + oResult.Exception1.GetType().FullName + ": " + oResult.Exception1.Message;
                        oSubItem1.ForeColor = Color.White;
                        oSubItem1.BackColor = Color.Red;
                    }
                    else
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                    }
                    if (oResult.Exception2 != null)
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                        oSubItem1.Text = oResult.ExceptionType2 + ": " + oResult.Exception2.GetType().FullName + ": " + oResult.Exception2.Message;
                        oSubItem1.ForeColor = Color.White;
                        oSubItem1.BackColor = Color.Red;
                    }
                    else
                    {
                        oSubItem1 = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                        oLvi.SubItems.Add(oSubItem1);
                    }


                    // Same lazy BeginUpdate and 10,001-row cap as the errors list above.
                    if (!bBeginUpdate)
                    {
                        this.lvw.BeginUpdate();
                        bBeginUpdate = true;
                    }
                    if (this.lvw.Items.Count > 10000)
                    {
                        // trim
                        this.lvw.Items.RemoveAt(0);
                    }
                    this.lvw.Items.Add(oLvi);
                }
            }

            if (bBeginUpdate)
            {
                if (mbLvwAutoScroll)
                {
                    if (this.lvw.Items.Count > 0)
                    {
                        this.lvw.EnsureVisible(this.lvw.Items.Count - 1);
                    }
                }
                this.lvw.EndUpdate();
            }

            // An empty batch leaves the previous current folder in place.
            if (oProgress.Results.Count > 0)
            {
                this.msCurrent = oProgress.Results[0].File.RelativeDirectory;
            }
            // Reader1Delta and Reader2Delta are added only to the displayed sizes and never
            // stored, so the final summary shows miData1 and miData2 without them. A count of
            // 1234567 prints as "1,234,567" with the culture's group separator.
            this.txtStatus.Text = "Examined " + this.miFileCount.ToString("#,###,###,##0") + " files (total sizes: " + this.FormatSize(this.miData1 + oProgress.Reader1Delta) + " vs. " + this.FormatSize(this.miData2 + oProgress.Reader2Delta) + ", " + this.miErrorCount.ToString("#,###,##0") + " errors), current folder: " + (this.msCurrent == "" ? "\\" : this.msCurrent);
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns or throws; when the form is closing it does
        /// nothing at all.
        /// </summary>
        private void oWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.mbQuitting)
            {
                return;
            }

            this.txtStatus.Text = "Finished.";

            this.cmdCancel.Enabled = false;

            // Enable controls again, so another comparison can be started
            this.txtFolder1.ReadOnly = false;
            this.cmdBrowse1.Enabled = true;
            this.txtFolder2.ReadOnly = false;
            this.cmdBrowse2.Enabled = true;
            this.chkCompareSizes.Enabled = true;
            this.chkCompareDates.Enabled = true;
            this.chkCompareFileContents.Enabled = true;
            this.chkSubdirectories.Enabled = true;
            this.txtResultsFile.ReadOnly = false;
            this.chkDoNotLogSameFiles.Enabled = true;
            this.chkUseMemcmp.Enabled = true;
            this.cmdResultsFile.Enabled = true;
            this.cmdCompare.Enabled = true;

            // e.Error is set when DoWork threw; in that case only the error is shown and no
            // summary is built.
            if (e.Error != null)
            {
                MessageBox.Show(this, "An error has occurred: " + e.Error.Message, e.Error.GetType().FullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                String s = "";
                s += String.Format("{0} file(s) examined,\r\n" , this.miFileCount);
                // "Different" is derived as examined minus same, so results with errors count as
                // different here as well. For example, 100 examined with 90 same gives 10.
                s += String.Format("{0} file(s) are different,\r\n", this.miFileCount - this.miSameCount);
                // The checkbox was re-enabled just above, but no user input can run inside this
                // handler, so it still holds the run's value.
                if (this.chkCompareFileContents.Checked)
                {
                    s += String.Format("{0} of data is different,\r\n", FormatSize(this.miCountOfBytesDifferent));
                }
                s += String.Format("{0} file(s) are the same,\r\n", this.miSameCount);
                s += String.Format("{0} file(s) could not be compared due to errors,\r\n", this.miCountOfFileComparisonsWithErrors);
                s += String.Format("{0} errors in total,\r\n", this.miErrorCount);
                s += String.Format("{0} in path {1},\r\n", this.FormatSize(this.miData1), this.txtFolder1.Text);
                s += String.Format("{0} in path {1}.\r\n", this.FormatSize(this.miData2), this.txtFolder2.Text);

                // e.Cancelled is true only when DoWork set e.Cancel after seeing a pending
                // cancellation.
                if (e.Cancelled)
                {
                    MessageBox.Show(this, "Comparison aborted early:\r\n\r\n" + s, "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this, "Comparison completed:\r\n\r\n" + s, "Finished", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread with a new engine for each run. Compare blocks until the
        /// engine finishes or stops, and the later CancellationPending check turns a requested stop
        /// into a cancelled completion.
        /// </summary>
        private void oWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ComparisonSettings oSettings = (ComparisonSettings)e.Argument;

            ComparisonEngine oEngine = new ComparisonEngine(oSettings);
            oEngine.OnPendingCancelQuery += new ShouldCancelDelegate(this.ShouldCancel);
            oEngine.OnProgress += new ProgressDelegate(this.OnProgress);
            oEngine.Compare();
            if (this.oWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called by the engine from the worker thread; reading CancellationPending there is
        /// allowed.
        /// </summary>
        private bool ShouldCancel()
        {
            return this.oWorker.CancellationPending;
        }

        /// <summary>
        /// ReportProgress passes the batch to oWorker_ProgressChanged on the UI thread; the
        /// percentage argument is always 0 and is never read.
        /// </summary>
        private void OnProgress(ComparisonProgress oProgress)
        {
            this.oWorker.ReportProgress(0, oProgress);
        }

        /// <summary>
        /// Owns the two context menus created in InitializeComponent, so disposing the form
        /// disposes them.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Disposes the component container only on an explicit dispose, then lets the base Form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control, sets the defaults (sizes, dates, subdirectories, skip-same and
        /// memcmp checked; contents unchecked; Cancel disabled), and wires all event handlers,
        /// including the three worker events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tab = new TabControl();
            this.tabSettings = new TabPage();
            this.chkCompareDates = new CheckBox();
            this.chkCompareSizes = new CheckBox();
            this.chkDoNotLogSameFiles = new CheckBox();
            this.cmdResultsFile = new Button();
            this.txtResultsFile = new TextBox();
            this.lblResults = new Label();
            this.cmdCompare = new Button();
            this.chkCompareFileContents = new CheckBox();
            this.chkSubdirectories = new CheckBox();
            this.cmdBrowse2 = new Button();
            this.txtFolder2 = new TextBox();
            this.lblFolder2 = new Label();
            this.cmdBrowse1 = new Button();
            this.txtFolder1 = new TextBox();
            this.lblFolder1 = new Label();
            this.tabResults = new TabPage();
            this.txtLoad = new TextBox();
            this.cmdCancel = new Button();
            this.lvw = new ListView();
            this.colFile = new ColumnHeader();
            this.colSize1 = new ColumnHeader();
            this.colSize2 = new ColumnHeader();
            this.colLastModified1 = new ColumnHeader();
            this.colLastModified2 = new ColumnHeader();
            this.colBytesDifferent = new ColumnHeader();
            this.colPercentageSame = new ColumnHeader();
            this.colResult = new ColumnHeader();
            this.colError1 = new ColumnHeader();
            this.colError2 = new ColumnHeader();
            this.mnuLvwPopup = new ContextMenuStrip(components);
            this.mnuAutoScroll = new ToolStripMenuItem();
            this.txtStatus = new TextBox();
            this.tabErrors = new TabPage();
            this.lvwErrors = new ListView();
            this.colPath = new ColumnHeader();
            this.colType = new ColumnHeader();
            this.colDescription = new ColumnHeader();
            this.mnuLvwErrorsPopup = new ContextMenuStrip(components);
            this.mnuErrorsAutoScroll = new ToolStripMenuItem();
            this.folderBrowse = new FolderBrowserDialog();
            this.dlgSaveAs = new SaveFileDialog();
            this.oWorker = new BackgroundWorker();
            this.chkUseMemcmp = new CheckBox();
            this.lblOptimize = new Label();
            this.tab.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.tabResults.SuspendLayout();
            this.mnuLvwPopup.SuspendLayout();
            this.tabErrors.SuspendLayout();
            this.mnuLvwErrorsPopup.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabSettings);
            this.tab.Controls.Add(this.tabResults);
            this.tab.Controls.Add(this.tabErrors);
            this.tab.Dock = DockStyle.Fill;
            this.tab.Location = new System.Drawing.Point(0, 0);
            this.tab.Margin = new Padding(3, 4, 3, 4);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new System.Drawing.Size(568, 328);
            this.tab.TabIndex = 0;
            // 
            // tabSettings
            // 
            this.tabSettings.BackColor = SystemColors.Control;
            this.tabSettings.Controls.Add(this.chkUseMemcmp);
            this.tabSettings.Controls.Add(this.chkCompareDates);
            this.tabSettings.Controls.Add(this.chkCompareSizes);
            this.tabSettings.Controls.Add(this.chkDoNotLogSameFiles);
            this.tabSettings.Controls.Add(this.cmdResultsFile);
            this.tabSettings.Controls.Add(this.txtResultsFile);
            this.tabSettings.Controls.Add(this.lblResults);
            this.tabSettings.Controls.Add(this.cmdCompare);
            this.tabSettings.Controls.Add(this.chkCompareFileContents);
            this.tabSettings.Controls.Add(this.chkSubdirectories);
            this.tabSettings.Controls.Add(this.cmdBrowse2);
            this.tabSettings.Controls.Add(this.txtFolder2);
            this.tabSettings.Controls.Add(this.lblFolder2);
            this.tabSettings.Controls.Add(this.cmdBrowse1);
            this.tabSettings.Controls.Add(this.txtFolder1);
            this.tabSettings.Controls.Add(this.lblFolder1);
            this.tabSettings.Controls.Add(this.lblOptimize);
            this.tabSettings.Location = new System.Drawing.Point(4, 25);
            this.tabSettings.Margin = new Padding(3, 4, 3, 4);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new Padding(3, 4, 3, 4);
            this.tabSettings.Size = new System.Drawing.Size(560, 299);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.Text = "Settings";
            // 
            // chkCompareDates
            // 
            this.chkCompareDates.AutoSize = true;
            this.chkCompareDates.Checked = true;
            this.chkCompareDates.CheckState = CheckState.Checked;
            this.chkCompareDates.Location = new System.Drawing.Point(82, 120);
            this.chkCompareDates.Name = "chkCompareDates";
            this.chkCompareDates.Size = new System.Drawing.Size(198, 20);
            this.chkCompareDates.TabIndex = 15;
            this.chkCompareDates.Text = "Compare Last Modified Dates";
            this.chkCompareDates.UseVisualStyleBackColor = true;
            // 
            // chkCompareSizes
            // 
            this.chkCompareSizes.AutoSize = true;
            this.chkCompareSizes.Checked = true;
            this.chkCompareSizes.CheckState = CheckState.Checked;
            this.chkCompareSizes.Location = new System.Drawing.Point(82, 94);
            this.chkCompareSizes.Name = "chkCompareSizes";
            this.chkCompareSizes.Size = new System.Drawing.Size(116, 20);
            this.chkCompareSizes.TabIndex = 14;
            this.chkCompareSizes.Text = "Compare Sizes";
            this.chkCompareSizes.UseVisualStyleBackColor = true;
            // 
            // chkDoNotLogSameFiles
            // 
            this.chkDoNotLogSameFiles.AutoSize = true;
            this.chkDoNotLogSameFiles.Checked = true;
            this.chkDoNotLogSameFiles.CheckState = CheckState.Checked;
            this.chkDoNotLogSameFiles.Location = new System.Drawing.Point(82, 200);
            this.chkDoNotLogSameFiles.Name = "chkDoNotLogSameFiles";
            this.chkDoNotLogSameFiles.Size = new System.Drawing.Size(279, 20);
            this.chkDoNotLogSameFiles.TabIndex = 13;
            this.chkDoNotLogSameFiles.Text = "Do not log details of files that are the same.";
            this.chkDoNotLogSameFiles.UseVisualStyleBackColor = true;
            // 
            // cmdResultsFile
            // 
            this.cmdResultsFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdResultsFile.Location = new System.Drawing.Point(415, 171);
            this.cmdResultsFile.Name = "cmdResultsFile";
            this.cmdResultsFile.Size = new System.Drawing.Size(122, 23);
            this.cmdResultsFile.TabIndex = 11;
            this.cmdResultsFile.Text = "Browse...";
            this.cmdResultsFile.UseVisualStyleBackColor = true;
            this.cmdResultsFile.Click += new EventHandler(this.cmdLogFile_Click);
            // 
            // txtResultsFile
            // 
            this.txtResultsFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtResultsFile.Location = new System.Drawing.Point(82, 172);
            this.txtResultsFile.Name = "txtResultsFile";
            this.txtResultsFile.Size = new System.Drawing.Size(327, 22);
            this.txtResultsFile.TabIndex = 10;
            // 
            // lblResults
            // 
            this.lblResults.AutoSize = true;
            this.lblResults.Location = new System.Drawing.Point(17, 175);
            this.lblResults.Name = "lblResults";
            this.lblResults.Size = new System.Drawing.Size(56, 16);
            this.lblResults.TabIndex = 9;
            this.lblResults.Text = "Results:";
            // 
            // cmdCompare
            // 
            this.cmdCompare.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cmdCompare.Location = new System.Drawing.Point(82, 252);
            this.cmdCompare.Name = "cmdCompare";
            this.cmdCompare.Size = new System.Drawing.Size(455, 34);
            this.cmdCompare.TabIndex = 8;
            this.cmdCompare.Text = ">> Compare >>";
            this.cmdCompare.UseVisualStyleBackColor = true;
            this.cmdCompare.Click += new EventHandler(this.cmdCompare_Click);
            // 
            // chkCompareFileContents
            // 
            this.chkCompareFileContents.AutoSize = true;
            this.chkCompareFileContents.Location = new System.Drawing.Point(82, 146);
            this.chkCompareFileContents.Name = "chkCompareFileContents";
            this.chkCompareFileContents.Size = new System.Drawing.Size(160, 20);
            this.chkCompareFileContents.TabIndex = 7;
            this.chkCompareFileContents.Text = "Compare File Contents";
            this.chkCompareFileContents.UseVisualStyleBackColor = true;
            // 
            // chkSubdirectories
            // 
            this.chkSubdirectories.AutoSize = true;
            this.chkSubdirectories.Checked = true;
            this.chkSubdirectories.CheckState = CheckState.Checked;
            this.chkSubdirectories.Location = new System.Drawing.Point(82, 68);
            this.chkSubdirectories.Name = "chkSubdirectories";
            this.chkSubdirectories.Size = new System.Drawing.Size(155, 20);
            this.chkSubdirectories.TabIndex = 6;
            this.chkSubdirectories.Text = "Include Subdirectories";
            this.chkSubdirectories.UseVisualStyleBackColor = true;
            // 
            // cmdBrowse2
            // 
            this.cmdBrowse2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdBrowse2.Location = new System.Drawing.Point(415, 39);
            this.cmdBrowse2.Name = "cmdBrowse2";
            this.cmdBrowse2.Size = new System.Drawing.Size(122, 23);
            this.cmdBrowse2.TabIndex = 5;
            this.cmdBrowse2.Text = "Browse...";
            this.cmdBrowse2.UseVisualStyleBackColor = true;
            this.cmdBrowse2.Click += new EventHandler(this.cmdBrowse_Click);
            // 
            // txtFolder2
            // 
            this.txtFolder2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFolder2.Location = new System.Drawing.Point(82, 40);
            this.txtFolder2.Name = "txtFolder2";
            this.txtFolder2.Size = new System.Drawing.Size(327, 22);
            this.txtFolder2.TabIndex = 4;
            // 
            // lblFolder2
            // 
            this.lblFolder2.AutoSize = true;
            this.lblFolder2.Location = new System.Drawing.Point(17, 43);
            this.lblFolder2.Name = "lblFolder2";
            this.lblFolder2.Size = new System.Drawing.Size(59, 16);
            this.lblFolder2.TabIndex = 3;
            this.lblFolder2.Text = "Folder 2:";
            // 
            // cmdBrowse1
            // 
            this.cmdBrowse1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdBrowse1.Location = new System.Drawing.Point(415, 11);
            this.cmdBrowse1.Name = "cmdBrowse1";
            this.cmdBrowse1.Size = new System.Drawing.Size(122, 23);
            this.cmdBrowse1.TabIndex = 2;
            this.cmdBrowse1.Text = "Browse...";
            this.cmdBrowse1.UseVisualStyleBackColor = true;
            this.cmdBrowse1.Click += new EventHandler(this.cmdBrowse_Click);
            // 
            // txtFolder1
            // 
            this.txtFolder1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFolder1.Location = new System.Drawing.Point(82, 12);
            this.txtFolder1.Name = "txtFolder1";
            this.txtFolder1.Size = new System.Drawing.Size(327, 22);
            this.txtFolder1.TabIndex = 1;
            // 
            // lblFolder1
            // 
            this.lblFolder1.AutoSize = true;
            this.lblFolder1.Location = new System.Drawing.Point(17, 15);
            this.lblFolder1.Name = "lblFolder1";
            this.lblFolder1.Size = new System.Drawing.Size(59, 16);
            this.lblFolder1.TabIndex = 0;
            this.lblFolder1.Text = "Folder 1:";
            // 
            // tabResults
            // 
            this.tabResults.BackColor = SystemColors.Control;
            this.tabResults.Controls.Add(this.txtLoad);
            this.tabResults.Controls.Add(this.cmdCancel);
            this.tabResults.Controls.Add(this.lvw);
            this.tabResults.Controls.Add(this.txtStatus);
            this.tabResults.Location = new System.Drawing.Point(4, 25);
            this.tabResults.Margin = new Padding(3, 4, 3, 4);
            this.tabResults.Name = "tabResults";
            this.tabResults.Padding = new Padding(3, 4, 3, 4);
            this.tabResults.Size = new System.Drawing.Size(560, 273);
            this.tabResults.TabIndex = 1;
            this.tabResults.Text = "Results";
            // 
            // txtLoad
            // 
            this.txtLoad.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.txtLoad.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtLoad.Location = new System.Drawing.Point(390, 11);
            this.txtLoad.Name = "txtLoad";
            this.txtLoad.Size = new System.Drawing.Size(162, 22);
            this.txtLoad.TabIndex = 10;
            this.txtLoad.Text = "000 00000 000 00000";
            this.txtLoad.TextAlign = HorizontalAlignment.Center;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cmdCancel.Enabled = false;
            this.cmdCancel.Location = new System.Drawing.Point(13, 231);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(539, 34);
            this.cmdCancel.TabIndex = 9;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            // 
            // lvw
            // 
            this.lvw.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvw.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFile,
            this.colSize1,
            this.colSize2,
            this.colLastModified1,
            this.colLastModified2,
            this.colBytesDifferent,
            this.colPercentageSame,
            this.colResult,
            this.colError1,
            this.colError2});
            this.lvw.ContextMenuStrip = this.mnuLvwPopup;
            this.lvw.Location = new System.Drawing.Point(13, 39);
            this.lvw.Name = "lvw";
            this.lvw.Size = new System.Drawing.Size(539, 185);
            this.lvw.TabIndex = 2;
            this.lvw.UseCompatibleStateImageBehavior = false;
            this.lvw.View = System.Windows.Forms.View.Details;
            // 
            // colFile
            // 
            this.colFile.Text = "File";
            this.colFile.Width = 201;
            // 
            // colSize1
            // 
            this.colSize1.Text = "Size 1";
            this.colSize1.Width = 75;
            // 
            // colSize2
            // 
            this.colSize2.Text = "Size 2";
            this.colSize2.Width = 75;
            // 
            // colLastModified1
            // 
            this.colLastModified1.Text = "Last Modified 1";
            this.colLastModified1.Width = 160;
            // 
            // colLastModified2
            // 
            this.colLastModified2.Text = "Last Modified 2";
            this.colLastModified2.Width = 160;
            // 
            // colBytesDifferent
            // 
            this.colBytesDifferent.Text = "Content Different";
            this.colBytesDifferent.Width = 75;
            // 
            // colPercentageSame
            // 
            this.colPercentageSame.Text = "Content Match";
            this.colPercentageSame.Width = 75;
            // 
            // colResult
            // 
            this.colResult.Text = "Result";
            this.colResult.Width = 200;
            // 
            // colError1
            // 
            this.colError1.Text = "Error 1";
            this.colError1.Width = 100;
            // 
            // colError2
            // 
            this.colError2.Text = "Error 2";
            this.colError2.Width = 100;
            // 
            // mnuLvwPopup
            // 
            this.mnuLvwPopup.Items.AddRange(new ToolStripItem[] {
            this.mnuAutoScroll});
            this.mnuLvwPopup.Name = "mnuLvwPopup";
            this.mnuLvwPopup.Size = new System.Drawing.Size(133, 26);
            // 
            // mnuAutoScroll
            // 
            this.mnuAutoScroll.Checked = true;
            this.mnuAutoScroll.CheckState = CheckState.Checked;
            this.mnuAutoScroll.Name = "mnuAutoScroll";
            this.mnuAutoScroll.Size = new System.Drawing.Size(132, 22);
            this.mnuAutoScroll.Text = "Auto Scroll";
            this.mnuAutoScroll.Click += new EventHandler(this.mnuAutoScroll_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtStatus.Location = new System.Drawing.Point(13, 11);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Size = new System.Drawing.Size(371, 22);
            this.txtStatus.TabIndex = 1;
            // 
            // tabErrors
            // 
            this.tabErrors.Controls.Add(this.lvwErrors);
            this.tabErrors.Location = new System.Drawing.Point(4, 25);
            this.tabErrors.Name = "tabErrors";
            this.tabErrors.Padding = new Padding(3);
            this.tabErrors.Size = new System.Drawing.Size(560, 273);
            this.tabErrors.TabIndex = 2;
            this.tabErrors.Text = "Errors";
            this.tabErrors.UseVisualStyleBackColor = true;
            // 
            // lvwErrors
            // 
            this.lvwErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPath,
            this.colType,
            this.colDescription});
            this.lvwErrors.ContextMenuStrip = this.mnuLvwErrorsPopup;
            this.lvwErrors.Dock = DockStyle.Fill;
            this.lvwErrors.Location = new System.Drawing.Point(3, 3);
            this.lvwErrors.Name = "lvwErrors";
            this.lvwErrors.Size = new System.Drawing.Size(554, 267);
            this.lvwErrors.TabIndex = 0;
            this.lvwErrors.UseCompatibleStateImageBehavior = false;
            this.lvwErrors.View = System.Windows.Forms.View.Details;
            // 
            // colPath
            // 
            this.colPath.Text = "Path";
            this.colPath.Width = 200;
            // 
            // colType
            // 
            this.colType.Text = "Error Type";
            this.colType.Width = 150;
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 400;
            // 
            // mnuLvwErrorsPopup
            // 
            this.mnuLvwErrorsPopup.Items.AddRange(new ToolStripItem[] {
            this.mnuErrorsAutoScroll});
            this.mnuLvwErrorsPopup.Name = "mnuLvwErrorsPopup";
            this.mnuLvwErrorsPopup.Size = new System.Drawing.Size(133, 26);
            // 
            // mnuErrorsAutoScroll
            // 
            this.mnuErrorsAutoScroll.Checked = true;
            this.mnuErrorsAutoScroll.CheckState = CheckState.Checked;
            this.mnuErrorsAutoScroll.Name = "mnuErrorsAutoScroll";
            this.mnuErrorsAutoScroll.Size = new System.Drawing.Size(132, 22);
            this.mnuErrorsAutoScroll.Text = "Auto Scroll";
            this.mnuErrorsAutoScroll.Click += new EventHandler(this.mnuAutoScroll_Click);
            // 
            // dlgSaveAs
            // 
            this.dlgSaveAs.Filter = "Text Files (*.txt)|*.txt";
            this.dlgSaveAs.Title = "Save Results File As";
            // 
            // oWorker
            // 
            this.oWorker.WorkerReportsProgress = true;
            this.oWorker.WorkerSupportsCancellation = true;
            this.oWorker.DoWork += new DoWorkEventHandler(this.oWorker_DoWork);
            this.oWorker.ProgressChanged += new ProgressChangedEventHandler(this.oWorker_ProgressChanged);
            this.oWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.oWorker_RunWorkerCompleted);
            // 
            // chkUseMemcmp
            // 
            this.chkUseMemcmp.AutoSize = true;
            this.chkUseMemcmp.Checked = true;
            this.chkUseMemcmp.CheckState = CheckState.Checked;
            this.chkUseMemcmp.Location = new System.Drawing.Point(82, 226);
            this.chkUseMemcmp.Name = "chkUseMemcmp";
            this.chkUseMemcmp.Size = new System.Drawing.Size(344, 20);
            this.chkUseMemcmp.TabIndex = 16;
            this.chkUseMemcmp.Text = "Use memcmp (faster if only a small % of data different)";
            this.chkUseMemcmp.UseVisualStyleBackColor = true;
            // 
            // lblOptimize
            // 
            this.lblOptimize.AutoSize = true;
            this.lblOptimize.Location = new System.Drawing.Point(17, 227);
            this.lblOptimize.Name = "lblOptimize";
            this.lblOptimize.Size = new System.Drawing.Size(64, 16);
            this.lblOptimize.TabIndex = 17;
            this.lblOptimize.Text = "Optimize:";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(568, 328);
            this.Controls.Add(this.tab);
            this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "frmMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Compare";
            this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
            this.tab.ResumeLayout(false);
            this.tabSettings.ResumeLayout(false);
            this.tabSettings.PerformLayout();
            this.tabResults.ResumeLayout(false);
            this.tabResults.PerformLayout();
            this.mnuLvwPopup.ResumeLayout(false);
            this.tabErrors.ResumeLayout(false);
            this.mnuLvwErrorsPopup.ResumeLayout(false);
            this.ResumeLayout(false);


        }
    }
}
