/*
 * Carries out an update of the web component keyed by propRegW and propArgW. BasicCheck reads the
 * install folder from the registry. It then either range-checks the version stored in the marker
 * file or, on a first pass, copies the registry version into a new marker. After a normal end,
 * finalize overwrites the marker with the new version. LauncherRun restarts the launcher with only
 * -w:, BackUpDataDelete deletes the single propArgZ file, and runExeForEndProc starts only
 * folder-permission helpers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace AppWebcUpdate
{
    public class ModeActionUpdateFwPrg : AbModeAction
    {
        public ModeActionUpdateFwPrg()
        {
            propNormalEndMsgID = "Msg001";
        }
        /// <summary>
        /// Unlike the update mode, this doesn't check that the install folder exists or that the
        /// product number matches, and its range check ignores propArgV. An out-of-range stored
        /// version fails with RESULT_CODE_FWUP_RANGEL, which the entry point still turns into exit
        /// code 0.
        /// </summary>
        public override bool BasicCheck(UpdateSettingCtrl settingCtrl, out int Status)
        {
            bool ret = false;
            int versionstore = 0;
            String str = null;

            Status = Form1.RESULT_CODE_NORMAL;

            try
            {
                // The files of this update go into the web component's folder.
                if (!RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out str))
                {
                    Status = Form1.RESULT_CODE_ERR_WEB_NOTINSTALL;
                    throw new Exception("");
                }
                DataBasic.Instance.propRootWeb = str;

                // A present marker's version must parse and fall within the inclusive
                // propVerRipMin to propVerRipMax range. A marker holding "abc" fails with
                // NOTVERSION before any range test.
                if (IsFileExist(GetFilePathName(DataArgument.Instance.propArgW, RegistryCtrl.REG_ENTRY_VERSION)))
                {
                    if (!Read1Line(GetFilePathName(DataArgument.Instance.propArgW, RegistryCtrl.REG_ENTRY_VERSION), out str))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_NOTVERSION;
                        throw new Exception("");
                    }
                    if (!int.TryParse(str, out versionstore))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_NOTVERSION;
                        throw new Exception("");
                    }
                    if (DataBasic.Instance.propVerRipMin > versionstore || DataBasic.Instance.propVerRipMax < versionstore)
                    {
                        Status = Form1.RESULT_CODE_FWUP_RANGEL;
                        throw new Exception("");
                    }
                }
                else
                {
                    // On a first pass the registry version is stored without a range check, so an
                    // out-of-range version is accepted this time.
                    if (!RegistryCtrl.GetKeyDword(true, DataArgument.REG_DEF_GALTENEX + "\\" + DataArgument.Instance.propArgW, RegistryCtrl.REG_ENTRY_VERSION, out versionstore))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_NOTVERSION;
                        throw new Exception("");
                    }
                    if (!Directory.Exists(GetFolderPathName(DataArgument.Instance.propArgW)))
                    {
                        Directory.CreateDirectory(GetFolderPathName(DataArgument.Instance.propArgW));
                    }
                    if (!Write1Line(GetFilePathName(DataArgument.Instance.propArgW, RegistryCtrl.REG_ENTRY_VERSION), versionstore.ToString()))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_VERSION_NOTREG;
                        throw new Exception("");
                    }
                }
                ret = true;
            }

            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
            return ret;
        }


        public override String GetCaptionStr()
        {
            return Localize.Instance.GetLocalizeString("Literal004");
        }
        /// <summary>
        /// Writes propVerRip into the marker only after a normal end. This method has no catch, so
        /// after Status becomes VERSION_NOTREG the exception goes on to the caller.
        /// </summary>
        public override void finalize(ref int Status)
        {
            if (Status == Form1.RESULT_CODE_NORMAL)
            {
                if (!Write1Line(GetFilePathName(DataArgument.Instance.propArgW, RegistryCtrl.REG_ENTRY_VERSION), DataBasic.Instance.propVerRip.ToString()))
                {
                    Status = Form1.RESULT_CODE_ERR_RIP_VERSION_NOTREG;
                    throw new Exception("");
                }
            }
        }

        /// <summary>
        /// Starts the launcher without waiting for it, passing only -w: with the last segment of
        /// propRegW, so "SOFTWARE\X\W1" gives "-w:W1". Nothing starts unless propLauncherRun is set
        /// and propArgP is not null.
        /// </summary>
        public override void LauncherRun()
        {


            string argument = null;
            string LaunchName = null;

            try
            {
                LaunchName = System.IO.Path.GetFileName(DataArgument.Instance.propRegW);
                if (DataArgument.Instance.propLauncherRun && DataArgument.Instance.propArgP != null)
                {
                    argument = String.Format("-w:{0}", LaunchName);
                    var process = new Process
                    {
                        StartInfo =
                        {
                            UseShellExecute = false,
                            RedirectStandardOutput = true, 
                            FileName = DataArgument.Instance.propArgP,
                            Arguments = argument,
                            WorkingDirectory = null,
                            CreateNoWindow = false
                        }
                    };
                    process.Start();
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }

        /// <summary>
        /// Deletes the single file at propArgZ when propBackupDataDelete is set. File.Delete treats
        /// a missing file as no error, and other failures are only logged.
        /// </summary>
        public override void BackUpDataDelete()
        {
            try
            {
                if (DataArgument.Instance.propBackupDataDelete)
                {
                    File.Delete(DataArgument.Instance.propArgZ);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }

        /// <summary>
        /// Nothing runs before this kind of update.
        /// </summary>
        public override void runExeForBeforeProc()
        {
        }
        public override void runExeForEndProc()
        {
            string cmd = null;
            string arg = null;
            string Path = null;
            string WarningMsg = null;
            bool IsWaitExit = false;
            bool IsShowSplash = false;
            Splash WarningSplash = null;
            try
            {
                // The same gate as the update mode: the launcher-run switch and a positive
                // propRunexeCnt.
                if (DataArgument.Instance.propLauncherRun && DataBasic.Instance.propRunexeCnt > 0)
                {
                    // Only folder-permission entries start a process; entries of other kinds
                    // leave cmd null and are skipped.
                    for (int i = 0; i < DataManager.propDataRunExe.Length; i++)
                    {
                        cmd = null;
                        if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_FOLDERPERMIT_CANGE)
                        {
                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                            // SystemDrive "C:" with propArg "Data" gives "C:\Data", and the helper
                            // is waited for before the next entry.
                            arg = Environment.GetEnvironmentVariable("SystemDrive") + "\\" + DataManager.propDataRunExe[i].propArg;
                            IsWaitExit = true;

                            // このプログラムはExcuteプログラムを待つので問題なし。
                            IsShowSplash = false;

                        }
                        if (cmd == null)
                        {
                            continue;
                        }
                        Process process = new Process();
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = false;
                        process.StartInfo.FileName = cmd;
                        process.StartInfo.Arguments = arg;
                        process.StartInfo.WorkingDirectory = null;
                        process.StartInfo.CreateNoWindow = false;


                        process.Start();
                        if (IsWaitExit && IsShowSplash)
                        {
                            WarningSplash = new Splash();
                            WarningSplash.SetMsg(WarningMsg);
                            WarningSplash.Show();
                            WarningSplash.Refresh();
                            process.WaitForExit();
                            WarningSplash.Close();
                        }
                        else
                        {
                            if (IsWaitExit)
                            {
                                process.WaitForExit();
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }

    }
}
