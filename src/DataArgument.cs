/*
 * Holds the command-line settings and run mode for the program in one lazily created shared
 * object, and checks those settings for the selected mode. The constructor fills in defaults: a
 * registry path and a name for each of two products, three flags set to true, run mode
 * RUN_MODE_UPDATE_PRM, and null or false for everything else. Callers set values through the prop
 * properties and then call IsArgCorrect and CheckInstallMode. Both checks catch their own
 * exceptions, write them to the console and return false instead of throwing.
 */
using System;
using System.IO;

namespace AppWebcUpdate
{
    public class DataArgument
    {
        /// <summary>
        /// Default registry paths copied into i_Reg_r and i_Reg_w by the constructor, and replaced
        /// only when propRegR or propRegW is set.
        /// </summary>
        private static string REG_DEF_RIP = @"SOFTWARE\Galtenex\MijSuite_RL01";
        private static string REG_DEF_WEB = @"SOFTWARE\Galtenex\Miws_RL01";
        /// <summary>
        /// Default names copied into i_Arg_r and i_Arg_w, kept in step with the registry paths
        /// above.
        /// </summary>
        private static string ARG_DEF_RIP = @"MijSuite_RL01";
        private static string ARG_DEF_WEB = @"Miws_RL01";

        /// <summary>
        /// Public, unlike the per-product paths above, so code outside this class can read the
        /// common root path.
        /// </summary>
        public static string REG_DEF_GALTENEX = @"SOFTWARE\Galtenex";

        /// <summary>
        /// _IsArgCorrect requires i_Arg_k to equal this value through string.CompareTo in the
        /// update modes.
        /// </summary>
        private static string ARG_KEYWORD = @"miwsupdate";

        private string i_Arg_m;
        private string i_Arg_b;

        private string i_Arg_r;
        private string i_Reg_r;

        private string i_Arg_w;
        private string i_Reg_w;

        private string i_Arg_z;
        private string i_Arg_k;
        private string i_Arg_p;

        /// <summary>
        /// These three flags start as true, not false, so each one stays on unless a caller clears
        /// it.
        /// </summary>
        private bool i_Arg_h;
        private bool i_Arg_l;
        private bool i_Arg_v;
        private string i_Arg_s;
        
        public static string ARG_DEF_WININIFLAG = "t_wi_f";

        // 引数の定義
        public const string ARG_DEF_MODE = "-m";
        /// <summary>
        /// Declared const, unlike the static strings around them, so these switch strings can serve
        /// as case labels.
        /// </summary>
        public const string ARG_DEF_BASEPATH = "-b";
        public const string ARG_DEF_REGRIP = "-r";
        public const string ARG_DEF_REGWEB = "-w";
        public const string ARG_DEF_BACKUPFOLDER = "-z";
        public const string ARG_DEF_KEEPBACKUPFOLDER = "-k";
        public const string ARG_DEF_HIDEDIALOG = "-h";
        public const string ARG_DEF_LAUNCHNAME = "-p";
        public const string ARG_DEF_DEBUGDIALOG = "-l";
        public const string ARG_DEF_DEBUG = "-v";
        public const string ARG_DEF_INSTALL_RIP = "-i";
        public const string ARG_DEF_UNINSTALL_RIP = "-u";
        public const string ARG_DEF_INSTALL_WEB = "-iw";
        public const string ARG_DEF_UNINSTALL_WEB = "-uw";

        /// <summary>
        /// Holds one of the RUN_MODE_* values below. _IsArgCorrect and _CheckInstallMode both
        /// branch on it.
        /// </summary>
        private int i_runMode;

        /// <summary>
        /// Run mode values 0 to 7. In this class, only UPDATE, UPDATE_FWUP and INSTALL select extra
        /// checks. UPDATE_PRM is the constructor default.
        /// </summary>
        public static int RUN_MODE_UPDATE = 0;
        public static int RUN_MODE_INSTALL = 1;
        public static int RUN_MODE_UNINSTALL_COPY = 2;
        public static int RUN_MODE_UNINSTALL_DELETE = 3;
        public static int RUN_MODE_UPDATE_FWUP = 4;
        public static int RUN_MODE_INSTALL_FWUP = 5;
        public static int RUN_MODE_UNINSTALL_DELETE_FWUP = 6;
        public static int RUN_MODE_UPDATE_PRM = 7;

        /// <summary>
        /// Mode strings that this class never reads. _IsArgCorrect compares i_Arg_m against the
        /// literal "rlp", not against MODE_RIPEXE.
        /// </summary>
        public static string MODE_LICENSE = "lcs";
        public static string MODE_PROGRAMDL = "rlpdl";
        public static string MODE_PROFILEDL = "pfdl";
        public static string MODE_RIPEXE = "rlp";
        public static string MODE_PRINTERMANAGER = "pm";
        public static string MODE_PROFILEMANAGER = "pf";
        public static string MODE_PROGRAMUP = "rlpup";
        public static string MODE_AGLICENSEPAGE = "ulpg";
        public static string MODE_CONFIRMLICENSE = "msi";

        public static string NAME_LANCH_OLD_MIWS = "AppMIWSLauncher.exe";
        public static string NAME_LANCH_A_MIWS = "AppMIWSLauncherAdmins.exe";
        public static string NAME_LANCH_U_MIWS = "AppMIWSLauncherUsers.exe";
        public static string NAME_LANCH_H_MIWS = "AppMIWSLauncherHighest.exe";
        public static string NAME_LANCH_OLD_RIP = "AppRipLauncher.exe";
        public static string NAME_LANCH_A_RIP = "AppRipLauncherAdmins.exe";
        public static string NAME_LANCH_U_RIP = "AppRipLauncherUsers.exe";
        public static string NAME_LANCH_H_RIP = "AppRipLauncherHighest.exe";

        /// <summary>
        /// State that is not tied to a switch. i_backupFolder is filled in by _IsArgCorrect.
        /// </summary>
        private bool i_IsLauncherRun;
        private string i_backupFolder;
        private bool i_isRipSetInstall;
        private bool i_BackupDataDelete;

        private static   DataArgument instance = null;


        /// <summary>
        /// Private, so the only way to get an object is through Instance.
        /// </summary>
        private DataArgument()
        {
            // パラメータ定義
            i_Arg_m = null;
            i_Arg_b = null;
 
            i_Reg_r = REG_DEF_RIP;
            i_Arg_r = ARG_DEF_RIP;

            i_Reg_w = REG_DEF_WEB;
            i_Arg_w = ARG_DEF_WEB;

            i_Arg_z = null;
            i_Arg_k = null;
            i_Arg_h = true;
            i_Arg_l = true;
            i_Arg_v = true;

            i_Arg_p = null;
            i_Arg_s = null;

            // With the default mode UPDATE_PRM (7), neither check below looks at any argument, and
            // both return true.
            i_runMode = RUN_MODE_UPDATE_PRM;
            i_backupFolder = null;
            i_IsLauncherRun = false;
            i_isRipSetInstall = false;
            i_BackupDataDelete = false;
         }


        public bool IsArgCorrect()
        {
            return _IsArgCorrect();
        }
        public bool CheckInstallMode()
        {
            return _CheckInstallMode();
        }

        /// <summary>
        /// Creates the object on first access and returns that same object afterwards, so every
        /// caller shares one set of values.
        /// </summary>
        public static   DataArgument Instance
		{
			get{
                    if (instance == null)
                    {
                        instance = new DataArgument();
                    }
                return instance;
			}
		}

        public string propArgM
        {
            get { return i_Arg_m; }
            set { i_Arg_m = value; }
        }
        public string propArgB
        {
            get { return i_Arg_b; }
            set { i_Arg_b = value; }
        }


		public string propRegR
		{
			get{ return i_Reg_r; }
            set { i_Reg_r = value; }
        }
        public string propRegW
        {
            get { return i_Reg_w; }
            set { i_Reg_w = value; }
        }

        public string propArgR
        {
            get { return i_Arg_r; }
            set { i_Arg_r = value; }
        }
        public string propArgW
        {
            get { return i_Arg_w; }
            set { i_Arg_w = value; }
        }


        public string propArgZ
        {
            get { return i_Arg_z; }
            set { i_Arg_z = value; }
        }
        public string propArgK
        {
            get { return i_Arg_k; }
            set { i_Arg_k = value; }
        }

        public bool propArgH
        {
            get { return i_Arg_h; }
            set { i_Arg_h = value; }
        }
        public bool propArgL
        {
            get { return i_Arg_l; }
            set { i_Arg_l = value; }
        }
        public bool propArgV
        {
            get { return i_Arg_v; }
            set { i_Arg_v = value; }
        }


        public string propArgP
        {
            get { return i_Arg_p; }
            set { i_Arg_p = value; }
        }
        public string propArgS
        {
            get { return i_Arg_s; }
            set { i_Arg_s = value; }
        }

 
        public int propRunMode
        {
            get { return i_runMode; }
            set { i_runMode = value; }
        }
        /// <summary>
        /// Also written by _IsArgCorrect as a side effect, taken from the directory of i_Arg_z.
        /// </summary>
        public string propBackupFolder 
        {
            get { return i_backupFolder; } 
            set { i_backupFolder = value;}
        }

        public bool propLauncherRun
        {
            get { return i_IsLauncherRun; }
            set { i_IsLauncherRun = value; }
        }

        public bool propIsRipSetInstall
        {
            get { return i_isRipSetInstall; }
            set { i_isRipSetInstall = value; }
        }
        public bool propBackupDataDelete
        {
            get { return i_BackupDataDelete; }
            set { i_BackupDataDelete = value; }
        }


        /// <summary>
        /// Checks run only in RUN_MODE_UPDATE and RUN_MODE_UPDATE_FWUP, and every other mode
        /// returns true. The order is: mode string "rlp" or "fwup", then that the i_Arg_z file
        /// exists, then the key, then that the i_Arg_p file exists. A null i_Arg_m or i_Arg_k makes
        /// Equals or CompareTo throw a NullReferenceException, which the catch below turns into
        /// false. File.Exists returns false for null, so an unset z or p fails as well.
        /// </summary>
        private bool _IsArgCorrect()
        {
            bool ret = false;

            try
            {
                if (i_runMode == RUN_MODE_UPDATE || i_runMode == RUN_MODE_UPDATE_FWUP)
                {
                    if (!i_Arg_m.Equals("rlp") && !i_Arg_m.Equals("fwup"))
                    {
                        throw new System.Exception("The mode is illegal.");
                    }
                    if (!System.IO.File.Exists(i_Arg_z))
                    { 
                        throw new System.Exception("The backup data is illegal.");
                    }

                    // Example: i_Arg_z = C:\tmp\bk\data.zip gives C:\tmp\bk. This runs before the
                    // key and launcher checks, so the folder stays set even when a later check
                    // fails.
                    i_backupFolder = Path.GetDirectoryName(i_Arg_z);

                    if (i_Arg_k.CompareTo(ARG_KEYWORD) != 0)
                    {
                        throw new System.Exception("The key is illegal.");
                    }
                    if (!System.IO.File.Exists(i_Arg_p))
                    {
                        throw new System.Exception("The launcher is illegal.");
                    }
                }

  
                ret = true;
            }
            catch (System.Exception ex)
            {
                // The error is only logged, and ret is still false here.
                System.Console.WriteLine("Message:[" + ex.Message + "] StackTrace:[" + ex.StackTrace + "]");
            }

            return ret;
        }

        /// <summary>
        /// Only RUN_MODE_INSTALL is checked, and every other mode returns true. It reads a DWORD
        /// under propRegW. If that read fails, ret is set to true before the throw, so the method
        /// returns true. If the read succeeds, the value must be 1 for a Rip-set install and 0
        /// otherwise. Example: i_isRipSetInstall true with value 0 throws and returns false.
        /// </summary>
        private bool _CheckInstallMode()
        {
            int value = 0;
            bool ret = false;
            try
            {
                if (i_runMode == RUN_MODE_INSTALL)
                {
                    // Reads the path through Instance rather than i_Reg_w. The two are the same
                    // whenever this method runs on the shared Instance.
                    if (!RegistryCtrl.GetKeyDword(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_WEBINSTALL_MODE, out value))
                    {
                        ret = true;
                        // The throw is used to jump to the catch block, where it is logged.
                        // Because ret is already true, the call still reports success.
                        throw new System.Exception("first time");
                    }

                    if (i_isRipSetInstall)
                    {
                        // Ripセットの場合は、value:1
                        if (value != 1)
                        {
                            throw new System.Exception("");
                        }
                    }
                    else
                    {
                        // Ripセット以外の場合は、value:0
                        if (value != 0)
                        {
                            throw new System.Exception("");
                        }
                    }
                }
                
                // Reached directly by modes other than install, and by install when the registry
                // value matches.
                ret = true;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message + "] StackTrace:[" + ex.StackTrace + "]");
            }

            return ret;
        }

    }
}
