/*
 * Maps DataArgument.propRunMode to the mode action object that Form1 runs.
 */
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
            // A run mode that matches no branch returns null.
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
            else if (runMode == DataArgument.RUN_MODE_INSTALL || runMode == DataArgument.RUN_MODE_INSTALL_FWUP)
            {
                // RUN_MODE_INSTALL and RUN_MODE_INSTALL_FWUP share one action class.
                action = new ModeActionInstall();
            }
            else if (runMode == DataArgument.RUN_MODE_UNINSTALL_COPY || runMode == DataArgument.RUN_MODE_UNINSTALL_DELETE ||
                runMode == DataArgument.RUN_MODE_UNINSTALL_DELETE_FWUP)
            {
                // All three uninstall modes share ModeActionUnInstall.
                action = new ModeActionUnInstall();
            }
            return action;
        }
    }
}
