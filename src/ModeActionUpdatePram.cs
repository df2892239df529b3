/*
 * A parameter-switch mode that reuses every check, helper and launcher step of ModeActionUpdate,
 * but leaves finalize and BackUpDataDelete empty. As a result the version marker isn't rewritten
 * and no backup folder is deleted.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace AppWebcUpdate
{
    //パラメータ切り替え動作モード用
    public class ModeActionUpdatePram : ModeActionUpdate
    {
        public ModeActionUpdatePram()
        {
            propNormalEndMsgID = "Msg001";
            string RootPath = System.IO.Path.GetPathRoot(Environment.GetEnvironmentVariable("windir"));
            i_GaltenexProductsPath = System.IO.Path.Combine(RootPath, "GaltenexProducts");
        }

        public override String GetCaptionStr()
        {
            return Localize.Instance.GetLocalizeString("Literal004");
        }
        public override void finalize(ref int Status)
        {
         
        }

        public override void BackUpDataDelete()
        {
           
        }
    }
}
