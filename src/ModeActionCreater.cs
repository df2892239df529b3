using System;

namespace AppWebcUpdate
{
    /// <summary>
    /// 動作モードに応じたモードアクションを作成する
    /// </summary>
    public class ModeActionCreater
    {
        public static AbModeAction Create()
        {
            AbModeAction action = null;
            int runMode = DataArgument.Instance.propRunMode;

            if (runMode == DataArgument.RUN_MODE_UPDATE)
            {
                action = new ModeActionUpdate();
            }
            else if (runMode == DataArgument.RUN_MODE_UPDATE_FWUP)
            {
                action = new ModeActionUpdateFwPrg();
            }
            else if (runMode == DataArgument.RUN_MODE_UPDATE_PRM)
            {
                action = new ModeActionUpdatePram();
            }
            return action;
        }
    }
}
