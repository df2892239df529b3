namespace AppWebcUpdate
{
    /// 
    /// WEB用削除 ワーククラス
    ///
    public class DataFileDeleteWeb : AbDataFileDelete
    {
        /**
         * コンストラクタ
         */
        public DataFileDeleteWeb()
        {
            //変数初期化
            i_Function = FUNC_DELETE_WEB;
        }
    }
}
