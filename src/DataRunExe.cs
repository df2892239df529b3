namespace AppWebcUpdate
{
    /// <summary>
    /// 実行ファイル情報　情報クラス
    /// </summary>
    public class DataRunExe : AbDataRunExe
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataRunExe()
            : base()
        {
        }
    }
}
