/*
 * Keeps one shared, lazily built array for each kind of update step: file copies and deletes for
 * the night (Rip classes) and web environments, shortcuts, registry entries, and programs to run
 * before and after installation. Each static property reads its count from DataBasic.Instance on
 * first use, allocates that many default records and caches the array, so the counts must be
 * loaded into DataBasic before any property is read. Callers then fill and read the records
 * through the returned arrays, which every later call shares.
 */
namespace AppWebcUpdate
{
    /// <summary>
    /// 情報取得クラス
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// ファイルコピーデータ（夜間環境用）動的配列
        /// </summary>
        private static DataFileCopyRip[] dataFileCpRip;
        /// <summary>
        /// ファイルコピーデータ（ＷＥＢ環境用）動的配列
        /// </summary>
        private static DataFileCopyWeb[] dataFileCpWeb;
        /// <summary>
        /// ファイル削除データ（夜間環境用）動的配列
        /// </summary>
        private static DataFileDeleteRip[] dataFileDeRip;
        /// <summary>
        /// ファイル削除データ（ＷＥＢ環境用）動的配列
        /// </summary>
        private static DataFileDeleteWeb[] dataFileDeWeb;
        /// <summary>
        /// ショートカット作成データ（夜間環境用）動的配列
        /// </summary>
        private static DataShortCut[] dataSc;
        /// <summary>
        /// レジストリデータ動的配列
        /// </summary>
        private static DataRegistry[] dataReg;
        /// <summary>
        /// 実行ファイルデータ（インストール前）動的配列
        /// </summary>
        private static DataRunExe[] dataRunExe_before;
        /// <summary>
        /// 実行ファイルデータ（インストール後）動的配列
        /// </summary>
        private static DataRunExe[] dataRunExe;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataManager()
        {
            // Holds no instance state; every array lives in a static field, so creating an
            // instance neither builds nor resets any of them.
            return;
        }

        /// <summary>
        /// ファイルコピーデータ動的配列（夜間環境用）
        /// </summary>
        /// <returns>ファイルコピーデータ動的配列（夜間環境用）</returns>
        public static DataFileCopyRip[] propFileCpRip
        {
            get
            {
                // Allocation happens only when the count is nonzero and nothing is cached yet.
                // With a count of 0 the property returns null, not an empty array, so callers must
                // check for null. Once built the array is never resized, so raising the count
                // afterwards still returns the old length. Example: a count of 3 on first read
                // yields three fresh DataFileCopyRip objects, and every later read returns that
                // same array.
                if ((DataBasic.Instance.propFicpRipCnt != 0) && (dataFileCpRip == null))
                {
                    // ノード数分作成
                    dataFileCpRip = new DataFileCopyRip[DataBasic.Instance.propFicpRipCnt];
                    // Each slot is filled with a default object so callers can set fields on
                    // dataFileCpRip[i] directly without creating elements themselves.
                    for (int i = 0; i < dataFileCpRip.Length; i++)
                    {
                        dataFileCpRip[i] = new DataFileCopyRip();
                    }
                }
                return dataFileCpRip;
            }
        }
        /// <summary>
        /// ファイルコピーデータ動的配列（ＷｅｂＳＹＳＴＥＭ用）
        /// </summary>
        /// <returns>ファイルコピーデータ動的配列（ＷｅｂＳＹＳＴＥＭ用）</returns>
        public static DataFileCopyWeb[] propFileCpWeb
        {
            get
            {
                // Same lazy rule as the RIP copy list: null while the count is 0,
                // otherwise one default instance per node.
                if ((DataBasic.Instance.propFicpWebCnt != 0) && (dataFileCpWeb == null))
                {
                    // ノード数分作成
                    dataFileCpWeb = new DataFileCopyWeb[DataBasic.Instance.propFicpWebCnt];
                    for (int i = 0; i < dataFileCpWeb.Length; i++)
                    {
                        dataFileCpWeb[i] = new DataFileCopyWeb();
                    }
                }
                return dataFileCpWeb;
            }
        }
        /// <summary>
        /// ファイル削除データ動的配列（夜間環境用）
        /// </summary>
        /// <returns>ファイル削除データ動的配列（夜間環境用）</returns>
        public static DataFileDeleteRip[] propFileDeRip
        {
            get
            {
                // Delete lists follow the same rule; the Rip and web delete arrays are sized by
                // their own counts, propFideRipCnt and propFideWebCnt, independent of the copy
                // counts.
                if ((DataBasic.Instance.propFideRipCnt != 0) && (dataFileDeRip == null))
                {
                    // ノード数分作成
                    dataFileDeRip = new DataFileDeleteRip[DataBasic.Instance.propFideRipCnt];
                    for (int i = 0; i < dataFileDeRip.Length; i++)
                    {
                        dataFileDeRip[i] = new DataFileDeleteRip();
                    }
                }
                return dataFileDeRip;
            }
        }
        /// <summary>
        /// ファイル削除データ動的配列（ＷｅｂＳＹＳＴＥＭ用）
        /// </summary>
        /// <returns>ファイル削除データ動的配列（ＷｅｂＳＹＳＴＥＭ用）</returns>
        public static DataFileDeleteWeb[] propFileDeWeb
        {
            get
            {
                if ((DataBasic.Instance.propFideWebCnt != 0) && (dataFileDeWeb == null))
                {
                    // ノード数分作成
                    dataFileDeWeb = new DataFileDeleteWeb[DataBasic.Instance.propFideWebCnt];
                    for (int i = 0; i < dataFileDeWeb.Length; i++)
                    {
                        dataFileDeWeb[i] = new DataFileDeleteWeb();
                    }
                }
                return dataFileDeWeb;
            }
        }
        /// <summary>
        /// ショートカットデータ動的配列（夜間環境用）
        /// </summary>
        /// <returns>ショートカットデータ動的配列（夜間環境用）</returns>
        public static DataShortCut[] propShortCut
        {
            get
            {
                // Shortcut records start with the DataShortCut defaults, so each element is a
                // delete entry until its propIsCreate is set.
                if ((DataBasic.Instance.propShortCutCnt != 0) && (dataSc == null))
                {
                    // ノード数分作成
                    dataSc = new DataShortCut[DataBasic.Instance.propShortCutCnt];
                    for (int i = 0; i < dataSc.Length; i++)
                    {
                        dataSc[i] = new DataShortCut();
                    }
                }
                return dataSc;
            }
        }
        /// <summary>
        /// レジストリデータ動的配列
        /// </summary>
        /// <returns>レジストリデータ動的配列</returns>
        public static DataRegistry[] propRegistry
        {
            get
            {
                // Registry records start as create entries under HKEY_LOCAL_MACHINE with string
                // type, per the DataRegistry constructor, until configured.
                if ((DataBasic.Instance.propRegistryCnt != 0) && (dataReg == null))
                {
                    // ノード数分作成
                    dataReg = new DataRegistry[DataBasic.Instance.propRegistryCnt];
                    for (int i = 0; i < dataReg.Length; i++)
                    {
                        dataReg[i] = new DataRegistry();
                    }
                }
                return dataReg;
            }
        }
        /// <summary>
        /// 実行ファイルデータ動的配列（インストール前）
        /// </summary>
        /// <returns>実行ファイルデータ動的配列（インストール前）</returns>
        public static DataRunExe[] propDataRunExe_Before
        {
            get
            {
                // The before- and after-install lists use the same DataRunExe type but separate
                // fields and counts, so building one leaves the other untouched; a zero count here
                // returns null even when the other list exists.
                if ((DataBasic.Instance.propRunexeBeforeCnt != 0) && (dataRunExe_before == null))
                {
                    // ノード数分作成
                    dataRunExe_before = new DataRunExe[DataBasic.Instance.propRunexeBeforeCnt];
                    for (int i = 0; i < dataRunExe_before.Length; i++)
                    {
                        dataRunExe_before[i] = new DataRunExe();
                    }
                }
                return dataRunExe_before;
            }
        }
        /// <summary>
        /// 実行ファイルデータ動的配列（インストール後）
        /// </summary>
        /// <returns>実行ファイルデータ動的配列（インストール後）</returns>
        public static DataRunExe[] propDataRunExe
        {
            get
            {
                // Same caching: the first nonzero read of propRunexeCnt fixes the length, e.g. a
                // count of 2 gives a two-element array reused afterwards.
                if ((DataBasic.Instance.propRunexeCnt != 0) && (dataRunExe == null))
                {
                    // ノード数分作成
                    dataRunExe = new DataRunExe[DataBasic.Instance.propRunexeCnt];
                    for (int i = 0; i < dataRunExe.Length; i++)
                    {
                        dataRunExe[i] = new DataRunExe();
                    }
                }
                return dataRunExe;
            }
        }
    }
}
