namespace AppWebcUpdate
{
    /// 
    /// RIP用コピー ワーククラス
    ///
    public class DataFileCopyRip : AbDataFileCopy
    {
        /**
         * コンストラクタ
         */
        public DataFileCopyRip()
        {
            //変数初期化
            i_Function = FUNC_COPY_RIP;
        }

    }
}
