namespace AppWebcUpdate
{
    /// 
    /// WEB用コピー ワーククラス
    ///
    public class DataFileCopyWeb : AbDataFileCopy
    {
        /**
         * コンストラクタ
         */
        public DataFileCopyWeb()
        {
            //変数初期化
            i_Function = FUNC_COPY_WEB;
        }

    }
}
