namespace AppWebcUpdate
{
    /// 
    /// RIP用削除 ワーククラス
    ///
    public class DataFileDeleteRip : AbDataFileDelete
    {

        /**
         * コンストラクタ
         */
        public DataFileDeleteRip()
        {
            //変数初期化
            i_Function = FUNC_DELETE_RIP;
        }
    }
}
