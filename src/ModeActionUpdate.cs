/*
 * Runs an update of the component named by propArgR, which also needs the web component under
 * propRegW to be installed. BasicCheck confirms both install folders, the stored version and the
 * product number, and records the results in DataBasic. After a normal end, finalize writes the
 * new version into the marker file that BasicCheck created or read. runExeForBeforeProc and
 * runExeForEndProc start helper executables listed in DataManager, and LauncherRun restarts the
 * launcher unless CheckInstallSteting found a settings file. The methods with try blocks log
 * exceptions to the console and report failure through a Status code instead of rethrowing.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace AppWebcUpdate
{
    public class ModeActionUpdate : AbModeAction
    {
        /// <summary>
        /// Registry key that, joined with propArgR, holds the component's version DWORD read on the
        /// first pass.
        /// </summary>
        private static String REG_DEF_GALTENEX = "SOFTWARE\\Galtenex";
        /// <summary>
        /// runExeForEndProc checks only whether this key exists, and skips its VC2008R entry when
        /// it does.
        /// </summary>
        private static String REG_DEF_VS2008R = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D20352A90C039D93DBF6126ECE614057";
        /// <summary>
        /// On the first pass, a registry version at or below this value makes BasicCheck write the
        /// ARG_DEF_WININIFLAG file.
        /// </summary>
        private static int RLP5V230_PRODUCTVER = 520038;
        /// <summary>
        /// Set by CheckInstallSteting and never cleared; while true, LauncherRun starts nothing.
        /// </summary>
        private bool ISAnotherProductInstall = false;
        /// <summary>
        /// Looked for in the folder of the executing assembly, not in the working directory.
        /// </summary>
        private String INSTSETINGFILENAME = "InstallSetting.xml";
        /// <summary>
        /// Protected so the parameter-switch subclass can set it in its own constructor.
        /// </summary>
        protected string i_GaltenexProductsPath;
        public ModeActionUpdate()
        {
            propNormalEndMsgID = "Msg001";
            // The products folder sits at the root of the Windows drive, e.g.
            // "C:\GaltenexProducts" when windir is "C:\Windows".
            string RootPath = System.IO.Path.GetPathRoot(Environment.GetEnvironmentVariable("windir"));
            i_GaltenexProductsPath = System.IO.Path.Combine(RootPath, "GaltenexProducts");
        }
        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure. Each failing check sets
        /// Status and then throws an empty exception only to reach the catch, so the caller gets
        /// false plus the code of that first failure. On success Status stays RESULT_CODE_NORMAL,
        /// and DataBasic holds both install roots and the product number.
        /// </summary>
        public override bool BasicCheck( UpdateSettingCtrl settingCtrl, out int Status ) 
        {
            bool ret = false;
            bool IsCheckOk = false;
            int versionread = 0;
            int versionstore = 0;

            Status = Form1.RESULT_CODE_NORMAL;


            try
            {
                String str;


                // A registered install folder that no longer exists on disk is treated the same as
                // a missing registry value.
                if (!RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegR, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out str))
                {
                    Status = Form1.RESULT_CODE_ERR_RIP_NOTINSTALL;
                    throw new Exception("");
                }
                DataBasic.Instance.propRootRip = str;
                if (!Directory.Exists(DataBasic.Instance.propRootRip))
                {
                    Status = Form1.RESULT_CODE_ERR_RIP_NOTINSTALL;
                    throw new Exception("");
                }

                // The same two checks are repeated for the web component with its own error code,
                // so a caller can tell which of the two is missing.
                if (!RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out str))
                {
                    Status = Form1.RESULT_CODE_ERR_WEB_NOTINSTALL;
                    throw new Exception("");
                }
                DataBasic.Instance.propRootWeb = str;
                if (!Directory.Exists(DataBasic.Instance.propRootWeb))
                {
                    Status = Form1.RESULT_CODE_ERR_WEB_NOTINSTALL;
                    throw new Exception("");
                }

                // A missing or empty version marker file means this is the first pass for this
                // product, so the version is taken from the registry and the marker is written.
                if (!File.Exists(GetFilePathName(DataArgument.Instance.propArgR, RegistryCtrl.REG_ENTRY_VERSION))
                    || new FileInfo(GetFilePathName(DataArgument.Instance.propArgR, RegistryCtrl.REG_ENTRY_VERSION)).Length == 0)
                {
                    // With propArgR "R1", for example, the DWORD is read from REG_DEF_GALTENEX +
                    // "\R1".
                    if (!RegistryCtrl.GetKeyDword(true, REG_DEF_GALTENEX + "\\" + DataArgument.Instance.propArgR, RegistryCtrl.REG_ENTRY_VERSION, out versionread))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_NOTVERSION;
                        throw new Exception("");
                    }
                    // The range check runs only while propArgV is true; the entry point clears it
                    // when the debug switch is passed.
                    if (DataArgument.Instance.propArgV)
                    {
                        // The bounds are inclusive: with min 500000 and max 530000, both 500000
                        // and 530000 pass and 499999 fails.
                        if (DataBasic.Instance.propVerRipMin > versionread || DataBasic.Instance.propVerRipMax < versionread)
                        {
                            Status = Form1.RESULT_CODE_ERR_RANGEL;
                            throw new Exception("");
                        }
                    }
                    if (!Directory.Exists(GetFolderPathName(DataArgument.Instance.propArgR)))
                    {
                        Directory.CreateDirectory(GetFolderPathName(DataArgument.Instance.propArgR));
                    }
                    // The marker is created with the registry version; finalize writes the new version
                    // into it after a good update, and later runs take the other branch and parse it.
                    if (!Write1Line(GetFilePathName(DataArgument.Instance.propArgR, RegistryCtrl.REG_ENTRY_VERSION), versionread.ToString()))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_VERSION_NOTREG;
                        throw new Exception("");
                    }
                    // The flag file is written only in this first-pass branch, and it is written
                    // empty. A failed write fails the check with the same code as a failed marker
                    // write.
                    if (versionread <= RLP5V230_PRODUCTVER)
                    {
                        if (!Write1Line(i_GaltenexProductsPath + "\\" + DataArgument.ARG_DEF_WININIFLAG, ""))
                        {
                            Status = Form1.RESULT_CODE_ERR_RIP_VERSION_NOTREG;
                            throw new Exception("");
                        }
                    }
                }
                else
                {

                    // Later passes use the marker instead of the registry. A line that can't be
                    // read, or that isn't a whole number such as "5.2", fails with NOTVERSION.
                    if (!Read1Line(GetFilePathName(DataArgument.Instance.propArgR, RegistryCtrl.REG_ENTRY_VERSION), out str))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_NOTVERSION;
                        throw new Exception("");
                    }
                    if (!int.TryParse(str, out versionstore))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_NOTVERSION;
                        throw new Exception("");
                    }
                    if (DataArgument.Instance.propArgV)
                    {
                        if (DataBasic.Instance.propVerRipMin > versionstore || DataBasic.Instance.propVerRipMax < versionstore)
                        {
                            Status = Form1.RESULT_CODE_ERR_RANGEL;
                            throw new Exception("");
                        }
                    }
                }   
                
                // The product number is read from the propRegR key itself, not from the key built
                // with propArgR.
                if (!RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegR, RegistryCtrl.REG_ENTRY_PRODUCTNUM, out str))
                {
                    Status = Form1.RESULT_CODE_ERR_PRODUCTNUM_NOGET;
                    throw new Exception("");
                }
                DataBasic.Instance.propProductNum = str;
                // String.Equals is an exact, case-sensitive match. The first match runs
                // CheckInstallSteting and ends the loop, and an empty propProductNumArray always
                // ends in PRODUCTNUM_NOTEQUAL.
                for (int i = 0; i < DataBasic.Instance.propProductNumArray.Length; i++)
                {
                    if (DataBasic.Instance.propProductNumArray[i].Equals(DataBasic.Instance.propProductNum))
                    {
                        // CheckInstallSteting is called only here, so ISAnotherProductInstall can
                        // become true only once the product number is accepted.
                        CheckInstallSteting();
                        IsCheckOk = true;
                        break;
                    }
                }
                if (!IsCheckOk)
                {
                    Status = Form1.RESULT_CODE_ERR_PRODUCTNUM_NOTEQUAL;
                    throw new Exception("");
                }
                ret = true;
            }

            catch (Exception e)
            {
                // The empty exceptions thrown above land here as well; by then Status already
                // holds the reason, and this log line is the only other trace.
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
            return ret;
        }
        public override String GetCaptionStr()
        {
            return Localize.Instance.GetLocalizeString("Literal004");
        }
        /// <summary>
        /// Sets ISAnotherProductInstall when InstallSetting.xml sits beside the running assembly.
        /// An error while looking is logged and leaves the flag as it was.
        /// </summary>
        public void CheckInstallSteting()
        {
            string Path = null;


            try
            {

                Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (File.Exists(Path + "\\" + INSTSETINGFILENAME))
                {
                    ISAnotherProductInstall = true;
                }
            }

            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }
        /// <summary>
        /// After a good update, writes the new version into the RIP version marker.
        /// </summary>
        public override void finalize(ref int Status)
        {
            try
            {
                // Only after a normal end is the marker's old version replaced with propVerRip, so
                // the next BasicCheck reads and range-checks the new one. A failed write changes
                // Status to VERSION_NOTREG, which the caller sees through ref because the
                // exception is caught here.
                if (Status == Form1.RESULT_CODE_NORMAL)
                {
                    if (!Write1Line(GetFilePathName(DataArgument.Instance.propArgR, RegistryCtrl.REG_ENTRY_VERSION), DataBasic.Instance.propVerRip.ToString()))
                    {
                        Status = Form1.RESULT_CODE_ERR_RIP_VERSION_NOTREG;
                        throw new Exception("");
                    }
                }
            }


            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }

        /// <summary>
        /// Starts the launcher at propArgP and returns without waiting for it. Nothing starts if
        /// another product's settings file was found, if propLauncherRun is false, or if any of
        /// propArgP, propArgM or propArgB is null.
        /// </summary>
        public override void LauncherRun()
        {

           
            string argument = null;
            string LaunchName = null;
            string WebLaunchName = null;


            try
            {


                if (!ISAnotherProductInstall)
                {
                    LaunchName = System.IO.Path.GetFileName(DataArgument.Instance.propRegR);
                    WebLaunchName = System.IO.Path.GetFileName(DataArgument.Instance.propRegW);



                    if (DataArgument.Instance.propLauncherRun && DataArgument.Instance.propArgP != null && DataArgument.Instance.propArgM != null && DataArgument.Instance.propArgB != null)
                    {
                        // The launcher receives only the last segment of each registry key, e.g.
                        // "SOFTWARE\Galtenex\R1" gives "-r:R1".
                        argument = String.Format("-m:{0} -b:\"{1}\" -r:{2} -w:{3}", DataArgument.Instance.propArgM, DataArgument.Instance.propArgB, LaunchName, WebLaunchName);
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


            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }

        public override void BackUpDataDelete()
        {
            try
            {
                // Nothing is deleted unless propBackupDataDelete is set; otherwise the folder is
                // left in place.
                if (DataArgument.Instance.propBackupDataDelete)
                {
                    // The folder holds the backup file, so it is deleted with its contents; a
                    // failure is only logged.
                    Directory.Delete(DataArgument.Instance.propBackupFolder, true);
                }
              
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }
        /// <summary>
        /// Runs one helper before the update and waits for it to exit. The loop keeps the exe of
        /// the last RUN_EXE_KIND_NORMAL_INSTALL entry, so with two such entries only the second
        /// runs, and it gets no arguments.
        /// </summary>
        public override void runExeForBeforeProc()
        {
            string cmd = null;
            string arg = null;
            string Path = null;
            try
            {

                // propRunexeBeforeCnt, not the array length, decides whether anything runs.
                if (DataBasic.Instance.propRunexeBeforeCnt > 0)
                {
                    for (int i = 0; i < DataManager.propDataRunExe_Before.Length; i++)
                    {
                        if (DataManager.propDataRunExe_Before[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_NORMAL_INSTALL)
                        {
                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe_Before[i].propExename;
                        }
                    }
                    Process run = new Process();
                    run.StartInfo.UseShellExecute = false;
                    run.StartInfo.RedirectStandardOutput = false;
                    run.StartInfo.FileName = cmd;
                    run.StartInfo.Arguments = arg;
                    run.StartInfo.WorkingDirectory = null;
                    run.StartInfo.CreateNoWindow = false;


                    run.Start();
                    run.WaitForExit();
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
        }

        /// <summary>
        /// Walks propDataRunExe in order. For each entry's kind it chooses the executable, its
        /// arguments, and whether to wait or show a splash, then starts it. A waited entry blocks
        /// the next one, and an unwaited one is left running. Any exception ends the whole walk,
        /// because the try encloses the loop.
        /// </summary>
        public override void runExeForEndProc()
        {
            string cmd = null;
            string arg = null;
            string Path = null;
            string InstallDirPath = null;
            string ProfilePath = null;
            bool IsWaitExit = false;
            bool IsShowSplash = false;

            string WarningMsg = null;
            string WarningTitle = null;
            Splash WarningSplash = null;

            string LaunchName = null;
            string LaunchNameNew = null;

            try
            {

                // Both the launcher-run switch and a positive propRunexeCnt are needed; otherwise
                // no helper runs.
                if (DataArgument.Instance.propLauncherRun && DataBasic.Instance.propRunexeCnt > 0)
                {
                    for (int i = 0; i < DataManager.propDataRunExe.Length; i++)
                    {
                        // Reset for each entry so that a wait, splash, command or argument from
                        // the previous entry doesn't carry over. A kind with no branch keeps cmd
                        // null and is skipped below.
                        IsWaitExit = false;
                        IsShowSplash = false;
                        cmd = null;
                        arg = null;
                        if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_FWUP_INSTALL)
                        {
                            // When the launcher path contains the old launcher name it is swapped
                            // for the mode-specific name; if no name is found, LaunchName keeps
                            // its value from the previous entry. Without a launcher path -p: is empty.
                            if( DataArgument.Instance.propArgP != null && DataArgument.Instance.propArgP.Contains( DataArgument.NAME_LANCH_OLD_MIWS )){
                                LaunchNameNew = GetMIWSLaunchNameByMode( DataArgument.Instance.propArgM);
                                if (LaunchNameNew != null)
                                {
                                    LaunchName = DataArgument.Instance.propArgP.Replace(DataArgument.NAME_LANCH_OLD_MIWS, LaunchNameNew);
                                }
                            }
                            else
                            {
                                LaunchName = DataArgument.Instance.propArgP;
                            }

                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                            // propArg is itself the format string: {0} becomes the root of the
                            // helper's path, {1} the base path and {2} the launcher name. For
                            // example, cmd "D:\Setup\fw.exe" gives {0} = "D:\". This entry is not
                            // waited for.
                            arg = String.Format(DataManager.propDataRunExe[i].propArg + " -b:\"{1}\" -p:{2}",
                                System.IO.Path.GetPathRoot(cmd), DataArgument.Instance.propArgB, LaunchName);
                        }
                        else if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_VC2008R_INSTALL)
                        {
                            // When the key is present, cmd stays null and the entry is skipped;
                            // when it is absent, the helper runs and is waited for.
                            if (!RegistryCtrl.CheckRegKey(true, REG_DEF_VS2008R))
                            {
                                Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                                IsWaitExit = true;
                                // このプログラムはExcuteプログラムを待つので問題なし。
                            }

                        }
                        else if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_DONGLEDRIVER_INSTALL)
                        {
                            // The message box must be dismissed before the driver installer
                            // starts. WarningMsg is then reused as the splash text shown while the
                            // installer runs.
                            WarningTitle = Localize.Instance.GetLocalizeString("Literal011");
                            WarningMsg = Localize.Instance.GetLocalizeString("Msg016");
                            System.Windows.Forms.MessageBox.Show(WarningMsg, WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1); 

                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                            arg = DataManager.propDataRunExe[i].propArg;

                            IsWaitExit = true;
                            IsShowSplash = true;
                            WarningMsg = Localize.Instance.GetLocalizeString("Literal012");

                   
                        }
                        else if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_FOLDERPERMIT_CANGE)
                        {
                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                            // SystemDrive has no trailing backslash, so one is added: "C:" with
                            // propArg "Data" gives "C:\Data".
                            arg = Environment.GetEnvironmentVariable("SystemDrive") + "\\" + DataManager.propDataRunExe[i].propArg;
                            IsWaitExit = true;

                            // このプログラムはExcuteプログラムを待つので問題なし。
                            IsShowSplash = false;
                        }
                        else if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_NORMAL_INSTALL)
                        {
                            // Started with no arguments, since arg was reset to null, and not
                            // waited for.
                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                        }
                        else if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_MIMAKIPRODUCTS_SET)
                        {
                            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            cmd = Path + "\\" + DataManager.propDataRunExe[i].propExename;
                            // propArg is passed unchanged, and the helper is waited for without a
                            // splash.
                            arg = DataManager.propDataRunExe[i].propArg;
                            IsWaitExit = true;

                            // このプログラムはExcuteプログラムを待つので問題なし。
                            IsShowSplash = false;
                        }
                        // Runs the installer from the bin folder under the propRegR install
                        // folder. It adds -i: and -d: with quoted paths for whichever of the two
                        // profile files exist, so with only DeviceProfile.txt present, arg becomes
                        // propArg plus -d:"...\DeviceProfile.txt".
                        if (DataManager.propDataRunExe[i].propProcKind == AbDataRunExe.RUN_EXE_KIND_PROFILE_INSTALL)
                        {

                            // The return value is ignored; if the key is missing InstallDirPath is
                            // null and the paths below become relative.
                            RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegR, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out InstallDirPath);
                            cmd = InstallDirPath + "\\bin\\" + DataManager.propDataRunExe[i].propExename;
                            arg = DataManager.propDataRunExe[i].propArg;


                            ProfilePath = InstallDirPath + "\\Tmp\\RL01\\Profile\\InputProfile.txt";
                            if (File.Exists(ProfilePath))
                            {
                                arg = arg + " -i:\"" + ProfilePath + "\"";
                            }

                            ProfilePath = InstallDirPath + "\\Tmp\\RL01\\Profile\\DeviceProfile.txt";
                            if (File.Exists(ProfilePath))
                            {
                                arg = arg + " -d:\"" + ProfilePath + "\"";
                            }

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
                        // Refresh paints the splash at once, because WaitForExit then blocks this
                        // thread until the helper exits; the splash closes right after.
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
                            // Helpers with IsWaitExit false are started and left running without
                            // waiting.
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
