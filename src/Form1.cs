/*
 * Runs one update, install or uninstall pass on the UI thread when the window is first shown, and
 * records the result code for the caller. Form1_Shown calls _Run, which uses the mode action set
 * through propAbModeActionCtrl. _Run parses the setting file and checks every delete and copy
 * item, then deletes, copies, and recreates shortcuts and registry entries, in that order.
 * _Progress steps the bar and pumps messages, so a close request made mid-run reaches
 * Form1_FormClosing, which refuses it and raises i_IsCancel; the next _Progress then throws out of
 * _Run. propAbModeActionCtrl must be set before the window is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AppWebcUpdate
{
    /// <summary>
    /// メインウィンドウ。When shown it runs the work of the setting file once through the mode
    /// action that Program hands in, then closes; propStatus holds the result code.
    /// </summary>
    public class Form1 : Form
    {
        // 結果コード
        public const int RESULT_CODE_NORMAL = 0;
        /// <summary>
        /// Values below 10 are outcomes rather than errors; the error codes are grouped by tens:
        /// 10s setting file and copy, 20s environment and version checks, 30s copy items, 40s
        /// delete items, 50s shortcuts, 60s registry.
        /// </summary>
        public const int RESULT_CODE_CANCEL = 1;
        public const int RESULT_CODE_FWUP_RANGEL = 2;

        public const int RESULT_CODE_ERR_SETTING_FILE = 10;
        public const int RESULT_CODE_ERR_FILE_COPY = 11;

        public const int RESULT_CODE_ERR_RIP_NOTINSTALL = 20;
        public const int RESULT_CODE_ERR_WEB_NOTINSTALL = 21;
        public const int RESULT_CODE_ERR_RIP_NOTVERSION = 22;
        public const int RESULT_CODE_ERR_RIP_VERSION_NOTREG = 23;
        public const int RESULT_CODE_ERR_RANGEL = 24;
        public const int RESULT_CODE_ERR_PRODUCTNUM_NOGET = 25;
        public const int RESULT_CODE_ERR_PRODUCTNUM_NOTEQUAL = 26;

        public const int RESULT_CODE_ERR_SRC_FILE_INCORRECT = 30;
        public const int RESULT_CODE_ERR_DST_FILE_FOLDER_PATH_CREATE = 31;
        public const int RESULT_CODE_ERR_DST_FILE_FILE_PATH_CREATE = 32;
        public const int RESULT_CODE_ERR_DST_FILE_ATRIB_CANGE = 33;
        public const int RESULT_CODE_ERR_LOCALIZE_CHG = 34;

        public const int RESULT_CODE_ERR_DELL_FILE_INCORRECT = 40;
        public const int RESULT_CODE_ERR_DELL_FILE_ATRIB_CANGE = 41;

        public const int RESULT_CODE_ERR_SC_ETC = 50;
        public const int RESULT_CODE_ERR_SC_LINK_FILE_NONE = 51;
        public const int RESULT_CODE_ERR_SC_ATRIB_CANGE = 52;
        public const int RESULT_CODE_ERR_SC_CREATE = 53;

        public const int RESULT_CODE_ERR_REG_CREATE = 60;
        public const int RESULT_CODE_ERR_REG_DELETE = 61;

        /// <summary>
        /// Supplies the mode-specific parts of a run: the caption, the precondition check, the
        /// pre-run programs, the final step and the success message ID.
        /// </summary>
        private AbModeAction i_AbModeActionCtrl;
        private int i_Status;
        /// <summary>
        /// i_IsEnd turns true once _Run has returned, and from then on closing is allowed;
        /// i_IsCancel records a close attempt made while _Run was still working.
        /// </summary>
        private bool i_IsEnd;
        private bool i_IsCancel;
        private ProgressBar i_ProgressBar;

        public Form1()
        {
            // Closing the window before the work has ended leaves the cancel code.
            i_Status = RESULT_CODE_CANCEL;
            i_IsEnd = false;
            i_IsCancel = false;
            InitializeComponent();
        }

        public AbModeAction propAbModeActionCtrl
        {
            get { return i_AbModeActionCtrl; }
            set { i_AbModeActionCtrl = value; }
        }

        /// <summary>
        /// Read after the window closes: it stays RESULT_CODE_CANCEL if the user closed the window
        /// during the run, and otherwise holds what _Run returned.
        /// </summary>
        public int propStatus
        {
            get { return i_Status; }
        }

        private void InitializeComponent()
        {
            i_ProgressBar = new ProgressBar();
            i_ProgressBar.SetBounds(12, 24, 376, 24);
            i_ProgressBar.Step = 1;

            this.ClientSize = new Size(400, 72);
            this.Controls.Add(i_ProgressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Icon = Properties.Resources.program_update;
            this.Shown += new EventHandler(Form1_Shown);
            this.FormClosing += new FormClosingEventHandler(Form1_FormClosing);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While _Run is working, this event is reached through message pumping such as
            // Application.DoEvents in _Progress; refusing the close keeps the window open, and the
            // flag is acted on at the next progress step.
            if (!i_IsEnd)
            {
                // The work stops at its next step; Form1_Shown then closes the window.
                i_IsCancel = true;
                e.Cancel = true;
            }
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            int status = _Run();
            // Set before any Close call so that Form1_FormClosing lets the close through.
            i_IsEnd = true;

            // A cancelled run discards _Run's code, which leaves i_Status at RESULT_CODE_CANCEL,
            // and shows no result message.
            if (i_IsCancel)
            {
                this.Close();
                return;
            }
            i_Status = status;

            if (DataArgument.Instance.propArgH)
            {
                if (status == RESULT_CODE_NORMAL)
                {
                    MessageBox.Show(Localize.Instance.GetLocalizeString(i_AbModeActionCtrl.propNormalEndMsgID), this.Text);
                }
                else
                {
                    // The numeric result code is the format argument, e.g. 11 after a failed file
                    // copy.
                    MessageBox.Show(String.Format(Localize.Instance.GetLocalizeString("Msg003"), status), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            this.Close();
        }

        /// <summary>
        /// 設定ファイルの処理（削除・コピー・ショートカット・レジストリ）を行い、結果コードを返す
        /// </summary>
        private int _Run()
        {
            // Every failure sets status first and then throws, and the single catch below only
            // logs. The method therefore returns whichever code was current when the failure
            // happened.
            int status = RESULT_CODE_NORMAL;
            string langID = DataBasic.Instance.getLangID();

            try
            {
                this.Text = i_AbModeActionCtrl.GetCaptionStr();

                UpdateSettingCtrl settingCtrl = new UpdateSettingCtrl();
                // Fills the DataManager lists read below; a false result stops the run before the
                // mode action checks anything.
                if (!settingCtrl.AnalyzeParam())
                {
                    status = RESULT_CODE_ERR_SETTING_FILE;
                    throw new Exception("setting file");
                }
                // On failure BasicCheck supplies its own error code through the out parameter; the
                // install mode also fills the root folders that are read just below.
                if (!i_AbModeActionCtrl.BasicCheck(settingCtrl, out status))
                {
                    throw new Exception("basic check");
                }
                // Runs only after both checks have passed.
                i_AbModeActionCtrl.runExeForBeforeProc();

                string productNum = DataBasic.Instance.propProductNum;
                string rootRip = DataBasic.Instance.propRootRip;
                string rootWeb = DataBasic.Instance.propRootWeb;

                // 削除・コピー対象の解析
                List<AbDataFileDelete> deleteList = new List<AbDataFileDelete>();
                List<AbDataFileCopy> copyList = new List<AbDataFileCopy>();
                // The rip and web lists are merged so each kind gets a single pass; a null list
                // means the setting file has none of that kind.
                if (DataManager.propFileDeRip != null) deleteList.AddRange(DataManager.propFileDeRip);
                if (DataManager.propFileDeWeb != null) deleteList.AddRange(DataManager.propFileDeWeb);
                if (DataManager.propFileCpRip != null) copyList.AddRange(DataManager.propFileCpRip);
                if (DataManager.propFileCpWeb != null) copyList.AddRange(DataManager.propFileCpWeb);

                int fileCount = 0;
                // Every item is checked before anything changes on disk, so a failing item stops
                // the run with no file deleted or copied here. The item's class picks the root:
                // rip items use propRootRip, and all others use propRootWeb.
                foreach (AbDataFileDelete delete in deleteList)
                {
                    delete.propRootFolder = (delete is DataFileDeleteRip) ? rootRip : rootWeb;
                    if (!delete.AnalyzeAndCheck(productNum, langID))
                    {
                        status = delete.propStatus;
                        throw new Exception("fi_delete");
                    }
                    // Sums the progress steps; for example, item counts of 3, 3 and 4 give a bar
                    // maximum of 10.
                    fileCount += delete.propFileCount;
                }
                foreach (AbDataFileCopy copy in copyList)
                {
                    copy.propRootFolder = (copy is DataFileCopyRip) ? rootRip : rootWeb;
                    if (!copy.AnalyzeAndCheck(productNum, langID, DataBasic.Instance.propCurrentFolder))
                    {
                        status = copy.propStatus;
                        throw new Exception("fi_copy");
                    }
                    fileCount += copy.propFileCount;
                }
                i_ProgressBar.Maximum = fileCount;

                // 削除
                status = RESULT_CODE_ERR_DELL_FILE_INCORRECT;
                // status is preset so that any exception thrown by a delete returns the delete
                // error code; the copy and shortcut phases below do the same with their own codes.
                foreach (AbDataFileDelete delete in deleteList)
                {
                    // Items whose condition did not hold in AnalyzeAndCheck are skipped and
                    // advance no progress step.
                    if (!delete.propIsConditionOk)
                    {
                        continue;
                    }
                    if (delete.propFolderDelete)
                    {
                        // A folder item removes the whole tree recursively and counts as a single
                        // step.
                        Directory.Delete(delete.propDeleteDirPath, true);
                        _Progress();
                    }
                    else
                    {
                        foreach (string file in delete.propDelFile)
                        {
                            // A file that is already missing is not an error, and it still
                            // advances the bar.
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                            _Progress();
                        }
                    }
                }

                // コピー
                status = RESULT_CODE_ERR_FILE_COPY;
                foreach (AbDataFileCopy copy in copyList)
                {
                    if (!copy.propIsConditionOk)
                    {
                        continue;
                    }
                    // The source and destination arrays are parallel: index i of one pairs with
                    // index i of the other. An existing destination file is overwritten.
                    for (int i = 0; i < copy.propSrcFileArray.Length; i++)
                    {
                        // A folder deleted above may have held the destination.
                        Directory.CreateDirectory(Path.GetDirectoryName(copy.propDestFileArray[i]));
                        File.Copy(copy.propSrcFileArray[i], copy.propDestFileArray[i], true);
                        _Progress();
                    }
                }

                // ショートカット
                status = RESULT_CODE_ERR_SC_ETC;
                // Each shortcut is deleted and then recreated; a failed check or a failed creation
                // stops the run with the shortcut's own status.
                if (DataManager.propShortCut != null)
                {
                    foreach (DataShortCut shortCut in DataManager.propShortCut)
                    {
                        // Link targets resolve against the rip root only for FUNC_SC_RIP entries;
                        // any other value uses the web root.
                        string linkRoot = (shortCut.propLinkFileSrc == DataShortCut.FUNC_SC_RIP) ? rootRip : rootWeb;
                        if (!shortCut.AnalyzeAndCheckDelete(linkRoot, langID))
                        {
                            status = shortCut.propStatus;
                            throw new Exception("sc delete");
                        }
                        try
                        {
                            shortCut.DeleteShortCut();
                        }
                        catch (Exception ex)
                        {
                            // A shortcut that is already gone is not an error.
                            Console.WriteLine("Message:[" + ex.Message + "] StackTrace:[" + ex.StackTrace + "]");
                        }
                        if (!shortCut.AnalyzeAndCheckCreate(linkRoot, langID) || !shortCut.CreateShortCut())
                        {
                            status = shortCut.propStatus;
                            throw new Exception("sc create");
                        }
                    }
                }

                // レジストリ
                if (DataManager.propRegistry != null)
                {
                    // Each entry is removed first so that the create writes it afresh; only a
                    // false from CreateRegistry is reported as a failure, with the entry's status.
                    foreach (DataRegistry registry in DataManager.propRegistry)
                    {
                        registry.DeleteRegistry();
                        if (!registry.CreateRegistry())
                        {
                            status = registry.propStatus;
                            throw new Exception("registry");
                        }
                    }
                }

                // Reset to normal so that finalize sees success; finalize may turn it into an
                // error, e.g. the install mode returns 60 when writing the registry fails.
                status = RESULT_CODE_NORMAL;
                i_AbModeActionCtrl.finalize(ref status);
                if (status == RESULT_CODE_NORMAL)
                {
                    // Set only on full success; DataArgument carries these flags on to other code.
                    DataArgument.Instance.propLauncherRun = true;
                    DataArgument.Instance.propBackupDataDelete = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message:[" + ex.Message + "] StackTrace:[" + ex.StackTrace + "]");
            }
            return status;
        }

        /// <summary>
        /// 進捗を進め、ウィンドウが閉じられていたら中断する
        /// </summary>
        private void _Progress()
        {
            // Advances the bar by one step; DoEvents lets the window repaint and handle a close
            // request, and if that request set i_IsCancel, the exception unwinds to the catch in
            // _Run.
            i_ProgressBar.PerformStep();
            Application.DoEvents();
            if (i_IsCancel)
            {
                throw new Exception("cancel");
            }
        }
    }
}
