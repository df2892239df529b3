/*
 * Uninstall mode: a ModeActionUpdate variant with its own caption, end message and precheck.
 * BasicCheck reads both install folders from the propRegR and propRegW keys into DataBasic, and
 * the product number when present, before the run. The finalize, backup delete and launcher steps
 * are overridden to do nothing.
 */
using System;

namespace AppWebcUpdate
{
    //アンインストール動作モード用
    public class ModeActionUnInstall : ModeActionUpdate
    {
        /// <summary>
        /// Uninstall mode (-u, -uw): UninstallSetting.xml's entries are applied to the installed
        /// folders; the install's registry keys go by its registry delete entries.
        /// </summary>
        public ModeActionUnInstall()
        {
            propNormalEndMsgID = "Msg005";
        }

        public override String GetCaptionStr()
        {
            return Localize.Instance.GetLocalizeString("Literal006");
        }

        public override bool BasicCheck(UpdateSettingCtrl settingCtrl, out int Status)
        {
            bool ret = false;
            string str;

            Status = Form1.RESULT_CODE_NORMAL;
            try
            {
                // A root that is not installed stays null.
                RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegR, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out str);
                DataBasic.Instance.propRootRip = str;
                RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegW, RegistryCtrl.REG_ENTRY_INSTALL_DIR, out str);
                DataBasic.Instance.propRootWeb = str;
                // It is an error only when both roots are missing; one installed root is enough to
                // go on.
                if (DataBasic.Instance.propRootRip == null && DataBasic.Instance.propRootWeb == null)
                {
                    Status = Form1.RESULT_CODE_ERR_WEB_NOTINSTALL;
                    // The throw reaches the catch below, which logs it and returns false with this
                    // error status kept.
                    throw new Exception("");
                }

                // Product-specific entries apply to the installed product.
                if (RegistryCtrl.GetKeyString(true, DataArgument.Instance.propRegR, RegistryCtrl.REG_ENTRY_PRODUCTNUM, out str) && str != null)
                {
                    // The value is set only when the read succeeds and gives a value; otherwise
                    // the earlier value stays.
                    DataBasic.Instance.propProductNum = str;
                }
                ret = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
            return ret;
        }

        /// <summary>
        /// Unlike install mode, no registry values are written here.
        /// </summary>
        public override void finalize(ref int Status)
        {
        }

        public override void BackUpDataDelete()
        {
        }

        public override void LauncherRun()
        {
        }
    }
}
