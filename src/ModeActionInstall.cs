using System;

namespace AppWebcUpdate
{
    //インストール動作モード用
    public class ModeActionInstall : ModeActionUpdate
    {
        /// <summary>
        /// Install mode (-i, -iw): the files of InstallSetting.xml go into the chosen folder, and the
        /// helper programs run as in the update mode.
        /// </summary>
        public ModeActionInstall()
        {
            propNormalEndMsgID = "Msg004";
        }

        public override String GetCaptionStr()
        {
            return Localize.Instance.GetLocalizeString("Literal005");
        }

        public override bool BasicCheck(UpdateSettingCtrl settingCtrl, out int Status)
        {
            bool ret = false;
            string root = DataArgument.Instance.propArgS;

            Status = Form1.RESULT_CODE_NORMAL;
            try
            {
                // Without a folder (-iw alone) the web component's folder is used.
                if (root == null)
                {
                    RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out root);
                }
                if (root == null)
                {
                    Status = Form1.RESULT_CODE_ERR_WEB_NOTINSTALL;
                    throw new Exception("");
                }
                DataBasic.Instance.propRootRip = root;
                DataBasic.Instance.propRootWeb = root;
                ret = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
            return ret;
        }

        /// <summary>
        /// Stores the install folder and the install mode (1: RIP set, 0: other), which
        /// DataArgument.CheckInstallMode and later updates read.
        /// </summary>
        public override void finalize(ref int Status)
        {
            if (Status == Form1.RESULT_CODE_NORMAL)
            {
                if (!RegistryCtrl.SetKeyString(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_INSTALL_DIR, DataBasic.Instance.propRootWeb) ||
                    !RegistryCtrl.SetKeyDword(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_WEBINSTALL_MODE, DataArgument.Instance.propIsRipSetInstall ? 1 : 0))
                {
                    Status = Form1.RESULT_CODE_ERR_REG_CREATE;
                }
            }
        }

        public override void BackUpDataDelete()
        {
        }

        public override void LauncherRun()
        {
        }
    }
}
