/*
 * Works out a copy plan for one module folder without copying anything itself. The caller sets the
 * root, folder, install name, language and product properties, then calls AnalyzeAndCheck. If the
 * product and language filters pass, it lists every file under currentFolder\Module\<dirName>
 * recursively and drops thumbs.db. It then recreates the subfolder tree under the destination and
 * builds one destination path per source file, renaming localize-keyed names. The results come
 * back through propSrcFileArray and propDestFileArray, which are index-paired, while propStatus
 * and propIsConditionOk report the outcome.
 */
using System;
using System.IO;

namespace AppWebcUpdate
{
    /// 
    /// コピークラス 基底クラス
    ///
    public class AbDataFileCopy
    {
        /**
         * 成員変数
         */
        //機能区分
        protected int i_Function;

        // ルートフォルダパス
        protected string i_rootFolder;

        // 格納フォルダ名
        protected string i_dirName;

        // 格納インストール名
        protected string i_instaName;

        // 向け先
        protected string i_lang;

        // 適用機種
        protected string i_product;

        // コピー対象のフルパスファイル名の配列
        protected string[] i_srcFileArray;

        // コピー対象のフォルダの配列
        protected string[] i_srcFolderArray;

        // コピー先のフルパスファイル名の配列
        protected string[] i_destFileArray;

        //ステータス
        protected int i_Status;

        // 機能区分のコード
        protected static int FUNC_COPY_RIP = 0;
        /// <summary>
        /// These codes are static but not readonly, and the subclasses assign one of them to
        /// i_Function in their constructors.
        /// </summary>
        protected static int FUNC_COPY_WEB = 1;

        // 条件チェック用
        protected bool i_IsConditionOk;


        /**
         * コンストラクタ
         */
        public AbDataFileCopy()
        {
            //変数初期化
            i_rootFolder = null;
            i_dirName = null;
            i_instaName = null;
            i_lang = null;
            i_product = null;
            // Starting true means propFileCount reads i_srcFileArray.Length before any analysis.
            // That array is only filled by AnalyzeAndCheck, so analysis must run before the count
            // is read.
            i_IsConditionOk = true; //未解析の状態では条件ＯＫにとしとく

        }


        // プロダクト番号、言語番号、カレントフォルダを元に、
        // 変数に適応する情報を設定する
        public bool AnalyzeAndCheck(string currentProductNum, string currentLangID,string currentFolder)
        {
            // Returns false only when an exception was caught. A product or language mismatch
            // still returns true, with propIsConditionOk false.
            return _AnalyzeAndCheck(currentProductNum, currentLangID, currentFolder);
        }

        /// 
        /// 特定ファイルの読み取り専用属性を解除する
        /// 
        public static bool AttribReadDelete(string destFile)
        {
            // Returns true when the file is missing or its attribute was cleared or already clear.
            // It returns false only when an exception is thrown.
            bool rc = false;

            try
            {
                //ファイルの属性を読み取る。
                if (File.Exists(destFile))
                {
                    //ファイルから読み取り専用属性を解除する
                    if ((File.GetAttributes(destFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // XOR toggles only the ReadOnly bit and keeps every other attribute. It
                        // acts as a clear here because the check above found the bit set.
                        File.SetAttributes(destFile, File.GetAttributes(destFile) ^ FileAttributes.ReadOnly);
                    }
                }
                // A missing destination file counts as success, since there is nothing to unlock.
                rc = true;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message +
                    "] StackTrace:[" + ex.StackTrace + "]");
            }
            return rc;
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


        public string propInstName
        {
            set
            {
                i_instaName = value;
            }
            get
            {
                return i_instaName;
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

        public string[] propSrcFileArray
        {
            get
            {
                return i_srcFileArray;
            }
        }

        public string[] propDestFileArray
        {
            get
            {
                return i_destFileArray;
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

        public int propFileCount
        {
            get
            {
                if (i_IsConditionOk)
                {
                    // Depends on AnalyzeAndCheck having filled i_srcFileArray. A skipped
                    // (mismatched) module reports 0 files.
                    return i_srcFileArray.Length;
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


        /**
           * 作業フォルダのファイルの確認
           * こちらでコピー対象のファイルとコピー先のフォルダ・ファイルを確認する。
           */
        bool _AnalyzeAndCheck(string currentProductNum, string currentLangID, string currentFolder)
        {
            bool rc = false;
            string relativeDirPath = null;

            try
            {
                //初期化
                i_Status = Form1.RESULT_CODE_ERR_SRC_FILE_INCORRECT;
                // Reset on every call so the result of an earlier analysis does not carry over.
                i_IsConditionOk = true;

                //指定されたフォルダタイプの、フォルダ内のファイルの取得
                //(再帰的にフォルダ配下のフォルダとファイルの取得を行う）

                //対象プロダクトと、カレント対象機種番号が同じか?
                //違う場合はコピー処理をスキップする
                if (i_product != null && !(i_product.Equals(currentProductNum)))
                {
                    // A null product (or language, below) matches anything. A mismatch is a skip
                    // rather than an error: the method still reaches the normal status and returns
                    // true.
                    i_IsConditionOk = false;
                }
                //対象言語と、カレント言語が同じか?
                //違う場合はコピー処理をスキップする
                else if (i_lang != null && !(i_lang.Equals(currentLangID)))
                {
                    i_IsConditionOk = false; //コピー条件ＯＮＧ
                }
                else
                {
                    // Example: currentFolder "D:\Work" and dirName "Rip" give
                    // "D:\Work\Module\Rip".
                    relativeDirPath = string.Format("{0}\\Module\\{1}",
                        currentFolder, i_dirName);
                    // If the source folder does not exist this throws. The catch then returns
                    // false and the status stays RESULT_CODE_ERR_SRC_FILE_INCORRECT.
                    string[] srcFileArray = Directory.GetFiles(relativeDirPath, "*", SearchOption.AllDirectories);

                    //特定ファイルを除去する
                    i_srcFileArray = _DeleteSpecificFile(srcFileArray);

                    int iCnt = i_srcFileArray.Length;
                    // Folders are listed separately so that empty subfolders are recreated at the
                    // destination too.
                    i_srcFolderArray = Directory.GetDirectories(relativeDirPath, "*", SearchOption.AllDirectories);

                    //コピー先のフォルダチェックとフォルダ作成
                    //コピー先のファイルフルパス作成
                    if (!(_CheckAndCreateDestEnv(currentFolder)))
                    {
                        i_IsConditionOk = false; //コピー条件ＯＮＧ
                        // The empty exception only jumps to the catch. i_Status keeps the specific
                        // code set inside _CheckAndCreateDestEnv.
                        throw new Exception("");
                    }
                }
                // Reached both after a full analysis and after a product or language skip.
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


          /*
           * 取得したパスから特定のファイルを除去する。
           * ・thumbs.db
           */
        string[] _DeleteSpecificFile(string[] fileArray)
        {
            string[] retFileArray = null;

            try
            {
                // 除去対象の設定
                string compFile = "thumbs.db";

                // Arrayクラスのメソッドに渡す条件。
                // 引いた後に残ってほしいものを条件にする。
                if (fileArray.Length > 0)
                {
                    // Matches on the file name alone, ignoring case, so "sub\Thumbs.DB" is removed
                    // at any depth.
                    retFileArray = Array.FindAll(
                    fileArray,
                    file => !(
                        Path.GetFileName(file).Equals(
                            compFile, StringComparison.CurrentCultureIgnoreCase)));
                }
                else
                {
                    //ファイルが無い場合は、０を返す
                    retFileArray = new string[0];
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message +
                    "] StackTrace:[" + ex.StackTrace + "]");
            }
            // Null if an exception was caught. The caller then fails when it reads Length.
            return retFileArray;
        }

           /*
           * コピー先フォルダの構成確認、必要ならフォルダ作成
           * また、コピー先フルパスファイル名をリストとして保持する。
           */
        bool _CheckAndCreateDestEnv(string currentFolder)
        {
            bool rc = false;
            string subDestFolder = null;
            string destPath = null;
            string basePath = null;
            string relativePath = null;

            try
            {
                //初期化
                i_Status = Form1.RESULT_CODE_ERR_SRC_FILE_INCORRECT;

                //格納インストール名またはフォルダ名から、コピー先パスヲ作る
                if (i_instaName == null || i_instaName == "")
                {
                    // Example: root "C:\P" with no install name and dirName "Rip" gives
                    // "C:\P\Rip". With install name "RipX" it gives "C:\P\RipX".
                    destPath = i_rootFolder + "\\" + i_dirName;
                }
                else
                {
                    destPath = i_rootFolder + "\\" + i_instaName;
                }

                //上記フォルダがなければ、コピー先用フォルダとして作成
                if (!(Directory.Exists(destPath)))
                {
                    // CreateDirectory also creates any missing parent folders of the path.
                    Directory.CreateDirectory(destPath);
                }

                // ---------------------------------------------------
                // コピー対象フォルダの取得フルパスファイル名から相対パスをつくり、
                // 相対フォルダを作成する
                // ---------------------------------------------------
                basePath = string.Format("{0}\\Module\\{1}",
                    currentFolder, i_dirName);

                // Every source subfolder is mirrored before file names are built, so the
                // destination tree matches the source tree, including empty folders.
                for (int i = 0; i < i_srcFolderArray.Length; i++)
                {
                    //ベースフォルダからの相対パスを生成
                    relativePath = _GetRelativePath(basePath, i_srcFolderArray[i]);
                    // Null or empty means _GetRelativePath failed or produced no segment below the
                    // base folder.
                    if (relativePath == null || "" == relativePath)
                    {
                        i_Status = Form1.RESULT_CODE_ERR_DST_FILE_FOLDER_PATH_CREATE;
                        throw new System.Exception("");
                    }

                    // relativePath starts with a backslash, so plain concatenation works.
                    // "C:\P\Rip" plus "\sub" gives "C:\P\Rip\sub".
                    subDestFolder = destPath + relativePath;

                    //フォルダがなければ作る
                    if (!(Directory.Exists(subDestFolder)))
                    {
                        Directory.CreateDirectory(subDestFolder);
                    }
                }


                // ---------------------------------------------------
                // コピー対象の取得フルパスファイル名からコピー先のフルパスファイル名を作る
                // ---------------------------------------------------

                // コピー先フルパスファイル名の領域確保
                i_destFileArray = new string[i_srcFileArray.Length];

                // Each destination entry sits at the same index as its source entry.
                for (int i = 0; i < i_destFileArray.Length; i++)
                {
                    //ベースフォルダからの相対パスを生成
                    relativePath = _GetRelativePath(basePath, i_srcFileArray[i]);
                    if (relativePath == null || "" == relativePath)
                    {
                        i_Status = Form1.RESULT_CODE_ERR_DST_FILE_FILE_PATH_CREATE;
                        throw new System.Exception("");
                    }

                    //ローカライズファイル名を取得し、ローカライズファイル名が有れば

                    //ローカライズファイル名に変更する
                    if (!(_setLocalizeName(ref relativePath)))
                    {
                        // The localize step maps a key name to a localized name and fails when the
                        // key has no string.
                        i_Status = Form1.RESULT_CODE_ERR_LOCALIZE_CHG;
                        throw new System.Exception("");
                    }

                    //コピー先フルパスファイル名配列にセット
                    i_destFileArray[i] = destPath + relativePath;

                    //コピー先ファイルの読み取り専用属性を解除
                    if (!(AttribReadDelete(i_destFileArray[i])))
                    {
                        // Read-only is cleared on an already existing destination file during
                        // analysis itself. The first failure stops the loop.
                        i_Status = Form1.RESULT_CODE_ERR_DST_FILE_ATRIB_CANGE;
                        throw new System.Exception("");
                    }
                }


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

        /*
        * フルパスから相対パスを求める
        * Windowsシステムの区切り文字に統一する
        */
        string _GetRelativePath(string basePath, string targetPath)
        {
            // MakeRelativeUri treats the last segment of a base path with no trailing slash as a
            // file name. So base "D:\W\Module\Rip" and target "D:\W\Module\Rip\sub\a.txt" give
            // "Rip/sub/a.txt". The loop below skips that first segment and yields "\sub\a.txt".
            Uri pathUri;
            Uri relativeUri;

            string sret = null;
            string s_prhead = null;
            string[] sarray = null;

            try
            {
                pathUri = new Uri(basePath);
                relativeUri = new Uri(targetPath);

                // 相対パス取得
                s_prhead = pathUri.MakeRelativeUri(relativeUri).ToString();

                // Uri escapes spaces, percent signs and other characters; they are restored so the
                // file system path matches the real names.
                s_prhead = Uri.UnescapeDataString(s_prhead);

                // Windowsの区切り文字に統一する
                sarray = s_prhead.Split('/');

                //先頭はユニフォームリソース文字列なまえなので＋１しておく
                for (int i = 1; i < sarray.Length; i++)
                {
                    // sret starts null, and C# concatenation treats null as empty, so the first
                    // pass yields "\" plus the segment.
                    sret = sret + "\\" + sarray[i];
                }

            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message +
                    "] StackTrace:[" + ex.StackTrace + "]");
            }
            // Null when an exception was caught or the relative URI has only one segment.
            return sret;
        }
        //ローカライズファイル名変更(Localize.csで行っていることと同じ事を行う）
        public bool _setLocalizeName(ref string relativeFile)
        {
            // Works on the relative path built above, not on a full path.
            bool bRc = true;

            // 初期化
            string wFileName = relativeFile;
            string fileName = null;
            string fileExt = null;
            string localizeStr = null;

            try
            {
                // Localizeキーが存在するなら、先頭に"LocalizeKey_nnnnnnn_"の文字列が入っているので、
                // それを取り除く。
                fileName = Path.GetFileNameWithoutExtension(relativeFile);
                // "LocalizeKey_" is 12 characters, so 14 is the shortest name that can still hold
                // a key character and its closing underscore.
                if (fileName.Length >= 14)
                {
                    string[] fileStrArray = fileName.Split('_');
                    // Example: "\sub\LocalizeKey_0012345_Readme.txt" splits into "LocalizeKey",
                    // "0012345" and "Readme". Key "0012345" is looked up, and the text after the
                    // key is discarded.
                    if (fileStrArray.Length >= 3 && fileStrArray[0] == "LocalizeKey")
                    {
                        //数字文字
                        localizeStr = Localize.Instance.GetLocalizeString(fileStrArray[1]);
                        if (localizeStr == null)
                        {
                            // The exception goes to this method's own catch, which returns false.
                            // The caller then sets the same status code again.
                            i_Status = Form1.RESULT_CODE_ERR_LOCALIZE_CHG;
                            throw new Exception("");
                        }

                        // "LocalizeKey_nnnnnnn_" を削除して、差分ディレクトリを付加した文字列を作る
                        wFileName = string.Format("{0}\\{1}",
                                Path.GetDirectoryName(relativeFile), localizeStr);

                        //拡張子の取り出し
                        fileExt = Path.GetExtension(relativeFile);
                        if (fileExt.Length > 0)
                        {
                            // The original extension is kept, so ".txt" is appended to give
                            // "\sub\<localized>.txt".
                            wFileName += fileExt;
                        }
                    }
                }
                //変更されていたら、リストのファイルをローカライズ化されたファイルに置き換える
                relativeFile = wFileName;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message + "]");
                // On failure relativeFile is left as it was, because the assignment above is
                // skipped.
                bRc = false;
            }
            return bRc;
        }
    }
}
