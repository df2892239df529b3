/*
 * The entry point turns command-line switches into DataArgument settings and checks them. It then
 * either exits early (cancelled folder choice, uninstall preparation) or runs Form1 with the mode
 * action from ModeActionCreater. The exit code follows Form1.propStatus: 0 for a normal end or a
 * firmware range error, 1 for cancel, and -1 otherwise. Once the mode action exists, its backup
 * cleanup, end helpers and launcher run in the finally block, after success, failure and the early
 * exits alike.
 */
using System;
using System.Windows.Forms;
using System.IO;


namespace AppWebcUpdate
{
    static class Program
    {
        private static String REG_FIX_ROOT_KEY = "SOFTWARE\\Galtenex\\";
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static Int32 Main(string[] args)
        {
            // Stays -1 unless a branch below sets it; the catch also sets -1.
            Int32 ret = -1;
            string[] param;
            string[] splitWord = { ":" };


            String productNum = null;
            String Path;

            Form1 mForm = null;
            Form2 mAgreeForm = null;
            AbModeAction mActionCtrl = null;

            try
            {
                
                // The log is set up first. If that fails, the exception skips every later step,
                // and with no mode action yet the finally block does nothing.
                if (!Logout.Instance.Init())
                {
                    throw new Exception("logfile init error.");
                }


                for (int loopCnt = 0; loopCnt < args.Length; loopCnt++)
                {
                    // Each argument is split at its first colon only, so a value may itself
                    // contain colons: "x:C:\Dir" gives "x" and "C:\Dir".
                    param = args[loopCnt].Split(splitWord, 2, StringSplitOptions.RemoveEmptyEntries);
                    // Switches are handled left to right and several of them set propRunMode, so
                    // the last one wins; an install or uninstall switch after the mode switch
                    // overrides the update mode.
                    switch (param[0])
                    {
                        case DataArgument.ARG_DEF_MODE:
                            {
                                DataArgument.Instance.propArgM = param[1];
                                // The comparison is case-sensitive, so any other value, including
                                // "RLP", selects the firmware update run mode.
                                if (DataArgument.Instance.propArgM.Equals("rlp"))
                                {
                                    DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_UPDATE;
                                }
                                else
                                {
                                    DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_UPDATE_FWUP;
                                }
                                break;
                            }
                        case DataArgument.ARG_DEF_BASEPATH:
                            {
                                DataArgument.Instance.propArgB = param[1];
                                break;
                            }
                        case DataArgument.ARG_DEF_REGRIP:
                            {
                                // A value of "R1" gives propRegR = REG_FIX_ROOT_KEY + "R1" for
                                // registry reads and propArgR = "R1" for the version marker name.
                                DataArgument.Instance.propRegR = REG_FIX_ROOT_KEY + param[1];
                                DataArgument.Instance.propArgR = param[1];
                                break;
                            }
                        case DataArgument.ARG_DEF_REGWEB:
                            {
                                DataArgument.Instance.propRegW = REG_FIX_ROOT_KEY + param[1];
                                DataArgument.Instance.propArgW = param[1];
                                break;
                            }
                        case DataArgument.ARG_DEF_BACKUPFOLDER:
                            {
                                DataArgument.Instance.propArgZ = param[1];
                                break;
                            }

                        case DataArgument.ARG_DEF_KEEPBACKUPFOLDER:
                            {
                                DataArgument.Instance.propArgK = param[1];
                                break;
                            }
                        // This switch and the two debug switches below work by presence alone,
                        // clearing their flag whatever follows the colon. Clearing propArgV turns
                        // off the update mode's version range checks.
                        case DataArgument.ARG_DEF_HIDEDIALOG:
                            {
                                DataArgument.Instance.propArgH = false;
                                break;
                            }
                        case DataArgument.ARG_DEF_LAUNCHNAME:
                            {
                                DataArgument.Instance.propArgP = param[1];
                                break;
                            }
                        case DataArgument.ARG_DEF_DEBUGDIALOG:
                            {
                                DataArgument.Instance.propArgL = false;
                                break;
                            }
                        case DataArgument.ARG_DEF_DEBUG:
                            {
                                DataArgument.Instance.propArgV = false;
                                break;
                            }
                        case DataArgument.ARG_DEF_INSTALL_RIP:
                            {
                                // Without a value, only the run mode changes, and the install
                                // folder is asked for by dialog later if propIsRipSetInstall is
                                // false.
                                if (param.Length == 2)
                                {
                                    DataArgument.Instance.propArgS = param[1];
                                    DataArgument.Instance.propIsRipSetInstall = true;
                                }
                                DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_INSTALL;
                                break;
                            }
                        case DataArgument.ARG_DEF_UNINSTALL_RIP:
                            {
                                // With a product number, the run mode only prepares an uninstall
                                // through UnInstall.UnInstallReady and exits without Form1;
                                // without one, the run mode is RUN_MODE_UNINSTALL_DELETE.
                                if (param.Length == 2)
                                {
                                    DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_UNINSTALL_COPY;
                                    productNum = param[1];
                                }
                                else
                                {
                                    DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_UNINSTALL_DELETE;
                                }
                                break;
                            }

                        case DataArgument.ARG_DEF_INSTALL_WEB:
                            {
                                if (param.Length == 2)
                                {
                                    DataArgument.Instance.propArgS = param[1];
                                    // The web install stores its folder but clears
                                    // propIsRipSetInstall; the folder dialog is never shown in
                                    // this run mode.
                                    DataArgument.Instance.propIsRipSetInstall = false;
                                }
                                DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_INSTALL_FWUP;
                                break;
                            }
                        case DataArgument.ARG_DEF_UNINSTALL_WEB:
                            {
                                if (param.Length == 2)
                                {
                                    DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_UNINSTALL_COPY;
                                    productNum = param[1];
                                }
                                else
                                {
                                    DataArgument.Instance.propRunMode = DataArgument.RUN_MODE_UNINSTALL_DELETE_FWUP;
                                }
                                break;
                                
                            }
                        default:
                            {
                                break;
                            }
                    }
                }


                //引数の完全性チェック
                if (!DataArgument.Instance.CheckInstallMode())
                {
                    // CheckInstallMode runs before argument validation, and its failure shows this
                    // fixed-text box before the exit with -1.
                    System.Windows.Forms.MessageBox.Show("RasterLinkWeb has already been installed.");
                    throw new Exception("The localize is illegal.");
                }

                if (!DataArgument.Instance.IsArgCorrect())
                {
                    throw new Exception("The argument is illegal.");
                }
                
                // Localized strings load only after the arguments pass, which is why the earlier
                // message box uses fixed text.
                if (!Localize.Instance.Init())
                {
                    throw new Exception("The localize is illegal.");
                }
                

              
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // The agreement dialog is shown only for the two update run modes. Declining
                // throws, and because the mode action isn't created yet, no end processing runs.
                if ( DataArgument.Instance.propArgL)
                {
                    if (DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE || DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE_PRM)
                    {
                        mAgreeForm = new Form2();
                        mAgreeForm.ShowDialog();
                        if (mAgreeForm.propAgree == Form2.NOTAGREE_VAL)
                        {
                            throw new Exception("Not Agree.");
                        }
                    }
                }
                else
                {
                    if (DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE || DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE_PRM)
                    {
                        // With propArgL cleared, the agreement form is created already agreed and
                        // is never shown.
                        mAgreeForm = new Form2();
                        mAgreeForm.propAgree = Form2.AGREE_VAL;
                    }
                }



                // From here on, the finally block runs the mode action's cleanup, end helpers and
                // launcher, even on the goto exits below.
                mActionCtrl = ModeActionCreater.Create();
             

                if (DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_INSTALL)
                {
                    if (!DataArgument.Instance.propIsRipSetInstall)
                    {
                        var folderBrowserDialog = new FolderBrowserDialog();
                        folderBrowserDialog.Description = Localize.Instance.GetLocalizeString("Literal008");
                        folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
                        // The dialog starts at the root of the system drive, such as "C:\".
                        Path = System.IO.Path.GetPathRoot(Environment.GetFolderPath(System.Environment.SpecialFolder.System));
                        folderBrowserDialog.SelectedPath = Path;

                        //新規作成ボタンを表示する。
                        folderBrowserDialog.ShowNewFolderButton = true;  
                        if ( folderBrowserDialog.ShowDialog() == DialogResult.OK)
                        {
                              DataArgument.Instance.propArgS = folderBrowserDialog.SelectedPath;
                        }
                        else
                        {
                            // Cancelling the folder choice exits with 1, the same code as a
                            // cancelled form.
                            ret = 1;
                            goto END;
                        }
                    }
                }
                else if (DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UNINSTALL_COPY)
                {
                    UnInstall mUnInstall = new UnInstall();
                    // productNum comes from the uninstall switch's value; the result maps to 0 or
                    // -1, and Form1 is never shown.
                    if (mUnInstall.UnInstallReady(productNum))
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = -1;
                    }
                    goto END;

                }
                mForm = new Form1();
                mForm.propAbModeActionCtrl = mActionCtrl;

                Application.Run(mForm);

                if (mForm.propStatus == Form1.RESULT_CODE_NORMAL)
                {
                    ret = 0;
                }
                else if (mForm.propStatus == Form1.RESULT_CODE_FWUP_RANGEL)
                {
                    // A firmware range error still counts as success for the exit code.
                    ret = 0;
                }
                else if (mForm.propStatus == Form1.RESULT_CODE_CANCEL )
                {
                    ret = 1;
                }
                else
                {
                    ret = -1;
                }
            }

            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
                ret = -1;
            }

            finally
            {
                // Runs on every exit after the mode action exists, including the goto END paths,
                // in this order: delete the backup, run the end helpers, restart the launcher.
                // Each of these three methods catches its own exceptions in both mode classes.
                if (mActionCtrl != null)
                {
                    mActionCtrl.BackUpDataDelete();
                    mActionCtrl.runExeForEndProc();
                    mActionCtrl.LauncherRun();
                }
            }
        
            END:
            return ret;
        }
    }
}
