/*
 * Works out a deletion plan without deleting anything itself. Either the whole folder
 * rootFolder\<dirName> is targeted, when propFolderDelete is true, or a caller-supplied list of
 * names relative to that folder. After the same product and language filter as the copy side, it
 * clears the read-only attribute on every affected file. The Folder and File wrappers run the
 * analysis only in their own mode, so a caller can invoke both and analysis runs once.
 */
using System;
using System.IO;

namespace AppWebcUpdate
{
    /// 
    /// 削除クラス 基底クラス
    ///
    public class AbDataFileDelete
    {
        /**
         * 成員変数
         */
        //機能区分
        protected int i_Function;

        // ルートフォルダ
        protected string i_rootFolder;

        // フォルダ
        protected string i_dirName;

        // 向け先
        protected string i_lang;

        // 適用機種
        protected string i_product;

        //削除対象のルートパス
        protected string i_deleteDirPath;

        //フォルダ削除
        protected bool i_IsFolderDelete;

        // 削除対象のフルパスファイル名の配列
        protected string[] i_delFileArray;

        //ステータス
        protected int i_Status;

        //機能区分コード
        protected static int FUNC_DELETE_RIP = 0;
        protected static int FUNC_DELETE_WEB = 1;

        // 条件チェック用
        protected bool i_IsConditionOk;


        /**
         * コンストラクタ
         */
        public AbDataFileDelete()
        {
            //変数初期化
            i_rootFolder = null;
            i_dirName = null;
            i_lang = null;
            i_product = null;
            i_deleteDirPath = null;
            i_IsFolderDelete = false;
            // True before analysis, so propFileCount in file mode then needs propDelFile to be
            // set.
            i_IsConditionOk = true; //未解析の状態では条件ＯＫにとしとく
        }

        // プロダクト番号、言語番号を元に、
        // 変数に適応する情報を設定する
        public bool AnalyzeAndCheckFolder(string currentProductNum, string currentLangID)
        {
            // Returns true without analysing when not in folder mode.
            return _AnalyzeAndCheckFolder(currentProductNum, currentLangID);
        }

        public bool AnalyzeAndCheckFile(string currentProductNum, string currentLangID)
        {
            // Returns true without analysing when in folder mode.
            return _AnalyzeAndCheckFile(currentProductNum, currentLangID);
        }

        public bool AnalyzeAndCheck(string currentProductNum, string currentLangID)
        {
            return _AnalyzeAndCheck(currentProductNum, currentLangID);
        }


        /**
         * プロパティ
         */
        public string propRootFolder
        {
            set
            {
                i_rootFolder = value;
            }
            get
            {
                return i_rootFolder;
            }
        }

        public int propFunction
        {
            set
            {
                i_Function = value;
            }
            get
            {
                return i_Function;
            }
        }

        public string propDirName
        {
            set
            {
                i_dirName = value;
            }
            get
            {
                return i_dirName;
            }
        }


        public string propLang
        {
            set
            {
                i_lang = value;
            }
            get
            {
                return i_lang;
            }
        }
        public string propProduct
        {
            set
            {
                i_product = value;
            }
            get
            {
                return i_product;
            }
        }

        public bool propFolderDelete
        {
            set
            {
                i_IsFolderDelete = value;
            }
            get
            {
                return i_IsFolderDelete;
            }
        }

        public int propStatus
        {
            set
            {
                i_Status = value;
            }
            get
            {
                return i_Status;
            }
        }

        public string propDeleteDirPath
        {
            set
            {
                i_deleteDirPath = value;
            }
            get
            {
                return i_deleteDirPath;
            }
        }

        public string[] propDelFile
        {
            set
            {
                i_delFileArray = value;
            }
            get
            {
                return i_delFileArray;
            }
        }

        public int propFileCount
        {
            get
            {
                if (i_IsConditionOk)
                {
                    if (i_IsFolderDelete)
                    {
                        // A whole-folder deletion counts as a single item, whatever the folder
                        // holds.
                        return 1;
                    }
                    else
                    {
                        // Needs propDelFile to be non-null.
                        return i_delFileArray.Length;
                    }
                }
                return 0;
            }
        }

        public bool propIsConditionOk
        {
            get
            {
                return i_IsConditionOk;
            }
        }

        /*
           * 作業フォルダのファイルの確認
           * こちらで削除対象のファイルとコピー先のフォルダ・ファイルを確認する。
           */
        bool _AnalyzeAndCheckFolder(string currentProductNum, string currentLangID)
        {
            bool rc = true;

            //フォルダ削除条件に合致する場合のみチェックする
            if (i_IsFolderDelete)
            {
                // In folder mode this returns false only when an exception was caught.
                rc = _AnalyzeAndCheck(currentProductNum, currentLangID);
            }

            return rc;
        }

        bool _AnalyzeAndCheckFile(string currentProductNum, string currentLangID)
        {
            bool rc = true;

            //ファイル削除条件に合致する場合のみチェックする
            if (!i_IsFolderDelete)
            {
                rc = _AnalyzeAndCheck(currentProductNum, currentLangID);
            }
            return rc;
        }

        bool _AnalyzeAndCheck(string currentProductNum, string currentLangID)
        {
            bool rc = false;
            try
            {
                //初期化
                i_Status = Form1.RESULT_CODE_ERR_DELL_FILE_INCORRECT;
                // Cleared here so each analysis starts fresh.
                i_IsConditionOk = true;

                // 削除対象のディレクトリの有無でファイル構成が異なるので
                // 確認する。

                // 対象プロダクトと、カレント対象機種番号が同じか?
                // 違う場合は削除処理をスキップする
                if (i_product != null && !(i_product.Equals(currentProductNum)))
                {
                    i_IsConditionOk = false;
                }
                // 対象言語と、カレント言語が同じか?
                // 違う場合は削除処理をスキップする
                else　if (i_lang != null && !(i_lang.Equals(currentLangID)))
                {
                    i_IsConditionOk = false;
                }
                else if (i_IsFolderDelete)
                {
                    // Example: root "C:\P" and dirName "Web" give "C:\P\Web", which can be read
                    // back through propDeleteDirPath.
                    i_deleteDirPath = i_rootFolder + "\\" + i_dirName;

                    //対象のフォルダがあるか確認する。
                    if (!(Directory.Exists(i_deleteDirPath)))
                    {
                        //フォルダが無いので条件ＮＧにしておく
                        i_IsConditionOk = false;
                    }
                    else
                    {

                        //対象フォルダの、ファイルのすべての属性を解除する
                        string[] delFileArray;

                        // A missing folder is a skip rather than an error: condition false, status
                        // normal, return true.
                        delFileArray = Directory.GetFiles(i_deleteDirPath, "*", SearchOption.AllDirectories);
                        foreach (string s in delFileArray)
                        {
                            // Stops at the first file whose attribute cannot be cleared.
                            if (!(AbDataFileCopy.AttribReadDelete(s)))
                            {
                                i_Status = Form1.RESULT_CODE_ERR_DELL_FILE_ATRIB_CANGE;
                                i_IsConditionOk = false;
                                throw new System.Exception("");
                            }
                        }
                    }
                }
                else
                {
                    //指定の削除ファイルの属性を解除する。
                    for (int i = 0; i < i_delFileArray.Length; i++)
                    {
                        //ルートフォルダからの削除対象ファイルのフルパスファイル名を作る
                        i_delFileArray[i] = i_rootFolder + "\\" + i_dirName + "\\" + i_delFileArray[i];
                        //ファイルの読み取り専用属性をはずす
                        if (!(AbDataFileCopy.AttribReadDelete(i_delFileArray[i])))
                        {
                            // The loop above rewrites the entries in place to full paths. After
                            // this call propDelFile returns full paths, and a second call would
                            // prefix them again.
                            i_Status = Form1.RESULT_CODE_ERR_DELL_FILE_ATRIB_CANGE;
                            i_IsConditionOk = false;
                            throw new System.Exception("");
                        }
                    }
                }
                // Reached after a successful unlock and after any skip.
                i_Status = Form1.RESULT_CODE_NORMAL;
                rc = true;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message +
                    "] StackTrace:[" + ex.StackTrace + "]");
            }
            return rc;
        }
    }
}
