/*
 * Describes one shortcut to create or delete and performs it. A caller fills the record through
 * its properties, then calls AnalyzeAndCheckCreate or AnalyzeAndCheckDelete, which act only on
 * records of the matching kind. Analysis turns the locale-specific names and the link source
 * folder into the derived save path, target, working directory and icon path, creates missing
 * folders and handles an existing file at the save path. CreateShortCut or DeleteShortCut then
 * works from those derived fields, so the analyze call must come first for the same record. Each
 * step leaves a Form1 result code in the status field.
 */
using System;

namespace AppWebcUpdate
{
    /// <summary>
    /// ショートカット情報　情報クラス
    /// </summary>
    public class DataShortCut
    {
        /// <summary>
        /// ショートカット生成（true:作成、 false:削除）
        /// </summary>
        private bool i_Create;

        /// <summary>
        /// ルート下に作成する: null
        /// </summary>
        private string i_rootFolder;
        /// <summary>
        /// ディレクトリ名（日本語）
        /// </summary>
        private string i_dirNameJa;

        /// <summary>
        /// ディレクトリ名（英語）
        /// </summary>
        private string i_dirNameEn;

        /// <summary>
        /// リンク先ファイル: <see cref="FUNC_SC_RIP"/>
        /// </summary>
        private int i_linkFileSrc;

        /// <summary>
        /// ショートカット名（日本語）
        /// </summary>
        private string i_shortcutNameJa;

        /// <summary>
        /// ショートカット名（英語）
        /// </summary>
        private string i_shortcutNameEn;

        /// <summary>
        /// リンク先のファイル
        /// </summary>
        private string i_linkPath;

        /// <summary>
        /// パラメータ
        /// </summary>
        private string i_Argument;

        /// <summary>
        /// ワーキングディレクトリ
        /// </summary>
        private string i_workdir;

        /// <summary>
        /// コメント
        /// </summary>
        private string i_explanation;

        /// <summary>
        /// 情報取得時のアトリビュート情報（<see cref="Form1.RESULT_CODE_NORMAL"/>：正常）
        /// </summary>
        private int i_Status;

        /// <summary>
        /// アイコンインデックス
        /// </summary>
        private int i_iconIndex;

        /// <summary>
        /// アイコンファイル
        /// </summary>
        private string i_iconFile;


        /// <summary>
        /// リンク先ファイル 夜間環境用
        /// </summary>
        public static int FUNC_SC_RIP = 0;
        /// <summary>
        /// リンク先ファイル WebSYSTEM用
        /// </summary>
        public static int FUNC_SC_WEB = 1;


        //動的情報
        /// <summary>
        /// ショートカットリンク名
        /// </summary>
        private string i_shortcut_LinkName;

        /// <summary>
        /// ショートカット保存名
        /// </summary>
        private string i_shortcut_saveName;

        /// <summary>
        /// ワーキング ディレクトリ
        /// </summary>
        private string i_shortcut_workdir;

        /// <summary>
        /// アイコンファイルパス
        /// </summary>
        private string i_shortcut_IconFile;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataShortCut()
        {
            // The defaults are delete, with the link pointing to the RIP environment.
            i_Create = false;
            // A null root folder is concatenated as an empty string, so the save path then starts
            // with a single backslash.
            i_rootFolder = null;
            i_dirNameJa = null;
            i_dirNameEn = null;
            i_linkFileSrc = FUNC_SC_RIP;

            i_shortcutNameJa = null;
            i_shortcutNameEn = null;
            i_linkPath = null;

            i_Argument = null;
            i_workdir = null;
            i_explanation = null;
            i_iconIndex = 0;
            i_iconFile = null;

            return;
        }
        /// <summary>
        /// 情報取得（ショートカット削除データのみ情報取得する）
        /// </summary>
        /// <param name="linkSrcPath">ショートカットリンク元環境</param>
        /// <param name="currentLangID">実行環境のロケール情報</param>
        /// <returns>正常：true、異常：false</returns>
        public bool AnalyzeAndCheckDelete(string linkSrcPath, string currentLangID)
        {
            // Runs the analysis only for delete records; create records return true untouched,
            // letting a caller pass over the whole list.
            return _AnalyzeAndCheckDelete(linkSrcPath, currentLangID);
        }
        /// <summary>
        /// 情報取得（ショートカット生成データのみ情報取得する）
        /// </summary>
        /// <param name="linkSrcPath">ショートカットリンク元環境</param>
        /// <param name="currentLangID">実行環境のロケール情報</param>
        /// <returns>正常：true、異常：false</returns>
        public bool AnalyzeAndCheckCreate(string linkSrcPath, string currentLangID)
        {
            // Mirror of the delete variant: only create records are analysed, and for them the
            // link target is also checked and folders are created.
            return _AnalyzeAndCheckCreate(linkSrcPath, currentLangID);
        }
        /// <summary>
        /// ショートカット作成
        /// </summary>
        /// <returns>正常：true、異常：false</returns>
        public bool CreateShortCut()
        {
            // Depends on i_shortcut_LinkName, i_shortcut_workdir, i_shortcut_IconFile and
            // i_shortcut_saveName, which are set only by AnalyzeAndCheckCreate; a delete record
            // returns true without writing anything.
            bool ret = true;

            if (i_Create)
            {
                ret = _CreateShortCut();
            }
            return ret;
        }

        /// <summary>
        /// ショートカット削除
        /// </summary>
        public void DeleteShortCut()
        {
            if (!i_Create)
            {
                // _DeleteShortCut uses the save path from AnalyzeAndCheckDelete: when both the
                // Japanese and English names are empty it deletes that directory recursively,
                // otherwise the single file. It has no try/catch, so IO exceptions, such as
                // Directory.Delete on a missing folder, reach the caller and i_Status is not
                // updated.
                _DeleteShortCut();
            }
            return;
        }

        /// <summary>
        /// ショートカット生成（true:作成、 false:削除）
        /// </summary>
        /// <returns>取得値</returns>
        public bool propIsCreate
        {
            get
            {
                return i_Create;
            }
            set
            {
                i_Create = value;
            }
        }
        /// <summary>
        /// ルート下に作成する: null
        /// </summary>
        /// <returns>取得値</returns>
        public string propRootFolder
        {
            get
            {
                return i_rootFolder;
            }
            set
            {
                i_rootFolder = value;
            }
        }
        /// <summary>
        /// ディレクトリ名（日本語）
        /// </summary>
        /// <returns>取得値</returns>
        public string propDirNameJa
        {
            get
            {
                return i_dirNameJa;
            }
            set
            {
                i_dirNameJa = value;
            }
        }
        /// <summary>
        /// ディレクトリ名（英語）
        /// </summary>
        /// <returns>取得値</returns>
        public string propDirNameEn
        {
            get
            {
                return i_dirNameEn;
            }
            set
            {
                i_dirNameEn = value;
            }
        }
        /// <summary>
        /// リンク先ファイル: <see cref="FUNC_SC_RIP"/>
        /// </summary>
        /// <returns>取得値</returns>
        public int propLinkFileSrc
        {
            get
            {
                return i_linkFileSrc;
            }
            set
            {
                i_linkFileSrc = value;
            }
        }
        /// <summary>
        /// ショートカット名（日本語）
        /// </summary>
        /// <returns>取得値</returns>
        public string propShortcutNameJa
        {
            get
            {
                return i_shortcutNameJa;
            }
            set
            {
                i_shortcutNameJa = value;
            }
        }
        /// <summary>
        /// ショートカット名（英語）
        /// </summary>
        /// <returns>取得値</returns>
        public string propShortcutNameEn
        {
            get
            {
                return i_shortcutNameEn;
            }
            set
            {
                i_shortcutNameEn = value;
            }
        }
        /// <summary>
        /// リンク先のファイル
        /// </summary>
        /// <returns>取得値</returns>
        public string propLinkPath
        {
            get
            {
                return i_linkPath;
            }
            set
            {
                i_linkPath = value;
            }
        }
        /// <summary>
        /// パラメータ
        /// </summary>
        /// <returns>取得値</returns>
        public string propArgument
        {
            // Passed to the shell link unchanged; unlike the link path, working directory and
            // icon, it is not prefixed with the link source folder.
            get
            {
                return i_Argument;
            }
            set
            {
                i_Argument = value;
            }
        }
        /// <summary>
        /// ワーキングディレクトリ
        /// </summary>
        /// <returns>取得値</returns>
        public string propWorkdir
        {
            // Relative to the link source folder: _AnalyzeAndCheck prefixes it with linkSrcPath
            // and a backslash, and the resulting folder is created if missing.
            get
            {
                return i_workdir;
            }
            set
            {
                i_workdir = value;
            }
        }
        /// <summary>
        /// コメント
        /// </summary>
        /// <returns>取得値</returns>
        public string propExplanation
        {
            get
            {
                return i_explanation;
            }
            set
            {
                i_explanation = value;
            }
        }
        /// <summary>
        /// 情報取得時のアトリビュート情報（<see cref="Form1.RESULT_CODE_NORMAL"/>：正常）
        /// </summary>
        /// <returns>取得値</returns>
        public int propStatus
        {
            get
            {
                return i_Status;
            }
            set
            {
                i_Status = value;
            }
        }
        /// <summary>
        /// アイコンインデックス
        /// </summary>
        /// <returns>取得値</returns>
        public int propIconIndex
        {
            // Passed straight to the shell link as the icon index, applied to either the icon file
            // or, when none is given, the target itself.
            get
            {
                return i_iconIndex;
            }
            set
            {
                i_iconIndex = value;
            }
        }
        /// <summary>
        /// アイコンファイル
        /// </summary>
        /// <returns>取得値</returns>
        public string propIconFile
        {
            // Relative to linkSrcPath; null or empty means the shortcut uses the target file's own
            // icon.
            get
            {
                return i_iconFile;
            }
            set
            {
                i_iconFile = value;
            }
        }


        //---<private routine>-------------------------------------------------------------------------

        /// <summary>
        /// 情報取得（ショートカット生成データのみ情報取得する）
        /// </summary>
        /// <param name="linkSrcPath">ショートカットリンク元環境</param>
        /// <param name="currentLangID">実行環境のロケール情報</param>
        /// <returns>正常：true、異常：false</returns>
        private bool _AnalyzeAndCheckCreate(string linkSrcPath, string currentLangID)
        {
            bool ret = true;

            if (i_Create)
            {
                ret = _AnalyzeAndCheck(linkSrcPath, currentLangID);
            }
            return ret;
        }
        /// <summary>
        /// 情報取得（ショートカット削除データのみ情報取得する）
        /// </summary>
        /// <param name="linkSrcPath">ショートカットリンク元環境</param>
        /// <param name="currentLangID">実行環境のロケール情報</param>
        /// <returns>正常：true、異常：false</returns>
        private bool _AnalyzeAndCheckDelete(string linkSrcPath, string currentLangID)
        {
            bool ret = true;

            if (!i_Create)
            {
                ret = _AnalyzeAndCheck(linkSrcPath, currentLangID);
            }
            return ret;
        }

        /// <summary>
        /// 情報取得
        /// </summary>
        /// <param name="linkSrcPath">ショートカットリンク元環境</param>
        /// <param name="currentLangID">実行環境のロケール情報</param>
        /// <returns>正常：true、異常：false</returns>
        private bool _AnalyzeAndCheck(string linkSrcPath, string currentLangID)
        {
            bool ret = false;
            string shortcut_Name = null;
            string shortcut_Dir = null;

            try
            {
                // Preset to the generic shortcut error so any exception without a more specific
                // code, including a null currentLangID failing the Equals call, ends with
                // RESULT_CODE_ERR_SC_ETC and false.
                i_Status = Form1.RESULT_CODE_ERR_SC_ETC;
                // ロケールの確認
                if (currentLangID.Equals("ja"))  // 日本語
                {
                    // The locale must be exactly "ja" to pick the Japanese names; any other value,
                    // including "ja-JP", selects the English ones.
                    shortcut_Name = i_shortcutNameJa;
                    shortcut_Dir = i_dirNameJa;
                }
                else
                {
                    shortcut_Name = i_shortcutNameEn;
                    shortcut_Dir = i_dirNameEn;
                }
                // ディレクトリの確認(保存ファイル)
                // (ルート下に作成する「 i_rootFolder == null 」の場合はディレクトリ名を使用しない
                if ((shortcut_Dir == null) || (shortcut_Dir == ""))
                {
                    // Without a directory name the shortcut sits directly in the root folder.
                    // Example: root R and name A.lnk give R\A.lnk; with a null root the result is
                    // \A.lnk.
                    i_shortcut_saveName = i_rootFolder + "\\" + shortcut_Name;
                }
                else
                {
                    // A directory name is inserted between root and name: root R, directory D and
                    // name A.lnk give R\D\A.lnk. When the name is empty the path ends in a
                    // backslash and names the folder itself, which is what _DeleteShortCut removes
                    // when both names are empty.
                    i_shortcut_saveName = i_rootFolder + "\\" + shortcut_Dir + "\\" + shortcut_Name;
                }


                // ディレクトリの確認(作成時)
                if (i_Create)
                {
                    // リンク元のディレクトリ確認
                    i_shortcut_LinkName = linkSrcPath + "\\" + i_linkPath;

                    // ワーキングディレクトリ
                    i_shortcut_workdir = linkSrcPath + "\\" + i_workdir;

                    // アイコンファイルパス情報
                    if ((i_iconFile == null) || (i_iconFile == ""))
                    {
                        // An empty icon path here makes _CreateShortCut fall back to the target
                        // file as the icon source.
                        i_shortcut_IconFile = "";
                    }
                    else
                    {
                        // Example: linkSrcPath S and icon file img\I.ico give S\img\I.ico; the
                        // target and working directory above are built the same way.
                        i_shortcut_IconFile = linkSrcPath + "\\" + i_iconFile;
                    }
                    // リンク元ファイルの確認／保存先ディレクトリの存在確認と作成
                    if (!_CheckAndCreateEnv())
                    {
                        // _CheckAndCreateEnv has already set the specific status, such as
                        // RESULT_CODE_ERR_SC_LINK_FILE_NONE, and the catch below does not
                        // overwrite it, so that code reaches the caller.
                        throw (new Exception(""));
                    }
                }
                // ファイル属性変更
                if ((shortcut_Name != null) && (shortcut_Name != ""))
                {
                    // Skipped when the name is empty because the save path then names a folder. An
                    // existing file at the save path is passed to AbDataFileCopy.AttribReadDelete
                    // before CreateShortCut or DeleteShortCut touches it; a false result records
                    // RESULT_CODE_ERR_SC_ATRIB_CANGE.
                    if (System.IO.File.Exists(i_shortcut_saveName))
                    {
                        if (AbDataFileCopy.AttribReadDelete(i_shortcut_saveName) == false)
                        {
                            i_Status = Form1.RESULT_CODE_ERR_SC_ATRIB_CANGE;
                            throw (new Exception(""));
                        }
                    }
                }
                // 次の処理なし
                i_Status = Form1.RESULT_CODE_NORMAL;
                // Reached only when every step above succeeded; an analysed record then holds all
                // derived paths its create or delete call needs.
                ret = true;
            }
            catch (Exception exp)
            {
                // Failures are only logged to the console; the caller sees false and reads the
                // cause from propStatus.
                Console.WriteLine("Message:[" + exp.Message + "] StackTrace:[" + exp.StackTrace + "]");
            }
            return ret;
        }
        /// <summary>
        /// リンク元ファイルの確認／保存先ディレクトリの存在確認と作成
        /// </summary>
        /// <returns>正常：true、異常：false</returns>
        private bool _CheckAndCreateEnv()
        {
            bool ret = false;
            string directory = null;

            try
            {
                // Starts from the generic error so that a failure while creating folders, such as
                // an invalid path, ends as RESULT_CODE_ERR_SC_ETC; only a missing target file gets
                // its own code.
                i_Status = Form1.RESULT_CODE_ERR_SC_ETC;
                // リンク元ファイルの確認
                if (!System.IO.File.Exists(i_shortcut_LinkName))
                {
                    // リンク先ファイルなし
                    i_Status = Form1.RESULT_CODE_ERR_SC_LINK_FILE_NONE;
                    throw (new Exception(""));
                }

                // ワーキングディレクトリの存在確認
                if (!System.IO.Directory.Exists(i_shortcut_workdir))
                {
                    // ディレクトリがなければ作成
                    System.IO.Directory.CreateDirectory(i_shortcut_workdir);
                }
                // ディレクトリの存在確認
                directory = System.IO.Path.GetDirectoryName(i_shortcut_saveName);
                // The folder that will hold the shortcut file is taken from the save path, e.g.
                // R\D for R\D\A.lnk, and Directory.CreateDirectory builds any missing parent
                // folders along the way.
                if (!System.IO.Directory.Exists(directory))
                {
                    // ディレクトリがなければ作成
                    System.IO.Directory.CreateDirectory(directory);
                }
                // Normal only after the target exists and both folders are present.
                i_Status = Form1.RESULT_CODE_NORMAL;
                ret = true;
            }
            catch (Exception exp)
            {
                Console.WriteLine("Message:[" + exp.Message + "] StackTrace:[" + exp.StackTrace + "]");
            }
            return ret;
        }

        /// <summary>
        /// ショートカット作成
        /// </summary>
        /// <returns>正常：true、異常：false</returns>
        private bool _CreateShortCut()
        {
            bool ret = false;

            try
            {
                AppWebcUpdate.ShortCutCtrl.ShellLink link = new AppWebcUpdate.ShortCutCtrl.ShellLink();

                // ショートカット
                link.propDescription = "";          // SCの説明文
                // The target, arguments and working directory all come from the fields computed
                // during analysis; the description is always left empty.
                link.propTargetPath = i_shortcut_LinkName;
                link.propArguments = i_Argument;
                link.propWorkDirectory = i_shortcut_workdir;
                link.propDisplayMode = AppWebcUpdate.ShortCutCtrl.ShellLink.ShellLinkDisplayMode.Normal;

                // With no icon file the target itself is used as the icon source, so the shortcut
                // shows the program's own icon at i_iconIndex.
                if ((i_shortcut_IconFile == null) || (i_shortcut_IconFile == ""))
                {
                    // リンク先ファイルが本来のアイコン
                    link.propIconFile = i_shortcut_LinkName;
                }
                else
                {
                    link.propIconFile = i_shortcut_IconFile;
                }
                link.propIconIndex = i_iconIndex;

                // 保存
                link.Save(i_shortcut_saveName);
                // 破棄
                link.Dispose();
                // The link object is released right after saving; any exception from setup or Save
                // goes to the catch and records RESULT_CODE_ERR_SC_CREATE.
                link = null;
                ret = true;
                i_Status = Form1.RESULT_CODE_NORMAL;
            }
            catch (Exception exp)
            {
                Console.WriteLine("Message:[" + exp.Message + "] StackTrace:[" + exp.StackTrace + "]");
                i_Status = Form1.RESULT_CODE_ERR_SC_CREATE;
            }
            return ret;
        }
        /// <summary>
        /// ショートカット削除
        /// </summary>
        private void _DeleteShortCut()
        {
            // 名前なしはディレクトリ
            if (((i_shortcutNameEn == null) || (i_shortcutNameEn == "")) && 
                ((i_shortcutNameJa == null) || (i_shortcutNameJa == "")))
            {
                // ディレクトリ削除
                System.IO.Directory.Delete(i_shortcut_saveName, true);
            }
            else
            {
                // ファイル  
                System.IO.File.Delete(i_shortcut_saveName);
            }
            return;
        }
    }
}
