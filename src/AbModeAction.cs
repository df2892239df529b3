/*
 * Base class for the per-mode actions. It supplies single-line ASCII file reading and writing,
 * path building under a GaltenexProducts folder on the Windows drive, and a mode-to-launcher-name
 * table. Subclasses implement the abstract check, caption, launcher, backup-deletion and
 * before/after-run steps. The products path is fixed once in the constructor and used by both path
 * helpers.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace AppWebcUpdate
{
    public abstract class AbModeAction
    {
        // 終了時メッセージを格納する割り当て文字列
        protected string i_NormalEndMsgID;
        public string propNormalEndMsgID
        {
            set
            {
                i_NormalEndMsgID = value;
            }
            get
            {
                return i_NormalEndMsgID;
            }
        }

        /// <summary>
        /// Always sets the normal status and returns true, with no other action.
        /// </summary>
        public bool ToRLP5Ver230(out int Status)
        {
            Status = Form1.RESULT_CODE_NORMAL;

            return true;
        }


        /// 
        /// ファイル操作・フォルダ配下操作系
        /// 


            /*
              * ファイルから一行を読み込む
              * 
              * パラ１：読み込みファイル名
              * パラ２：読み込んだ一行
              * 
              * true：読み込み判定完了
              * false：読み込み判定失敗
              */
        protected bool Read1Line(string filePath, out string dataLine)
        {
            // Returns true when the file exists and was read, even if it is empty (dataLine is
            // then null). Returns false when the file is missing or an exception occurs.
            bool rc = false;
            dataLine = null;

            try
            {
                if (System.IO.File.Exists(filePath) == true)
                {
                    // ファイルを開く
                    System.IO.StreamReader sr =
                        new System.IO.StreamReader(filePath,
                            System.Text.Encoding.GetEncoding("us-ascii"));

                    // 一行目を取得
                    dataLine = sr.ReadLine();
                    sr.Close();

                    if (dataLine != null)
                    {
                        // 日本語文字がはいっているとコード変換に失敗することがあるので、
                        // US-ASCII文字のnullチェックとコード変換
                        byte[] enc = System.Text.Encoding.UTF8.GetBytes(dataLine);
                        // Converting to UTF-8 bytes and back leaves the text of an ASCII-decoded
                        // line as it was.
                        dataLine = System.Text.Encoding.UTF8.GetString(enc);
                    }
                    else
                    {
                        dataLine = null;
                    }
                    rc = true;

                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message +
                    "] StackTrace:[" + ex.StackTrace + "]");
            }

            return rc;
        }

        /*
          * ファイルに一行を書き込む
          * 
          * パラ１：書き込みファイル名
          * パラ２：書き込む１行
          * 
          * true：書き込み完了
          * false：書き込み失敗
          */
        protected bool Write1Line(string filePath, string dataLine)
        {
            bool rc = false;


            try
            {
                if (dataLine != null)
                {
                    // Characters outside US-ASCII turn into '?' before writing.
                    byte[] enc = System.Text.Encoding.GetEncoding("us-ascii").GetBytes(dataLine);
                    dataLine = System.Text.Encoding.GetEncoding("us-ascii").GetString(enc);

                    // Append is false, so the file is overwritten with just this one line.
                    System.IO.StreamWriter sw =
                        new System.IO.StreamWriter(filePath,
                            false,
                            System.Text.Encoding.GetEncoding("us-ascii"));

                    // ファイルに書き込む
                    sw.WriteLine(dataLine);
                    sw.Close();
                }
                // A null dataLine writes nothing and still returns true.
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
              *  引数:フォルダ名とファイル名を指定し
              * "C:\GaltenexProducts\フォルダ名\ファイル名" 
              * のフルパスファイル名を返す
              */
            protected string GetFilePathName(string folderName, string EntryFileName)
            {
                // Example: "C:\GaltenexProducts" with folder "Fw" and file "a.ini" gives
                // "C:\GaltenexProducts\Fw\a.ini".
                return string.Format("{0}\\{1}\\{2}",
                        i_GaltenexProductsPath, folderName, EntryFileName);
            }
            
            /*
              *  引数:フォルダ名
              * "C:\GaltenexProducts\フォルダ名"
              * のフルパスファイル名を返す
              */
            protected string GetFolderPathName(string folderName)
            {
                return string.Format("{0}\\{1}",
                        i_GaltenexProductsPath, folderName);
            }

            // ファイル有無チェック
            protected bool IsFileExist(string fileName)
            {
                bool rc = false;

                if (File.Exists(fileName))
                {
                    rc = true;
                }
                else
                {
                    rc = false;
                }
                return rc;
            }

            /// 
            /// モードごとに変化する制御を行うファンクションを駆動するためのメソッド
            ///
            public abstract bool BasicCheck(UpdateSettingCtrl settingCtrl, out int Status);
            /// <summary>
            /// Returns the caption text for the concrete mode.
            /// </summary>
            public abstract string GetCaptionStr();
            /// <summary>
            /// Receives the status by reference, so the subclass can change it.
            /// </summary>
            public abstract void finalize(ref int Status);

           /// 
           /// ランチャーランパスを取得する
           ///
            public string GetMIWSLaunchNameByMode(string mode)
            {
                // Any mode not listed below returns null. The comparisons use string value
                // equality.
                string MIWSLaunchName = null;

                try
                {
                    //モードごとに起動パスを判別する

                    if (mode == DataArgument.MODE_LICENSE)
                    {
                        // The license, program download, profile download, profile manager and
                        // license page modes all map to the U launcher name.
                        MIWSLaunchName = DataArgument.NAME_LANCH_U_MIWS;
                    }
                    else if (mode == DataArgument.MODE_PROGRAMDL)
                    {
                        MIWSLaunchName = DataArgument.NAME_LANCH_U_MIWS;
                    }
                    else if (mode == DataArgument.MODE_PROFILEDL)
                    {
                        MIWSLaunchName = DataArgument.NAME_LANCH_U_MIWS;
                    }
                    else if (mode == DataArgument.MODE_RIPEXE)
                    {
                        // Only the RIP execution mode uses the H launcher name.
                        MIWSLaunchName = DataArgument.NAME_LANCH_H_MIWS;
                    }
                    else if (mode == DataArgument.MODE_PRINTERMANAGER)
                    {
                        // Only the printer manager mode uses the A launcher name.
                        MIWSLaunchName = DataArgument.NAME_LANCH_A_MIWS;
                    }
                    else if (mode == DataArgument.MODE_PROFILEMANAGER)
                    {
                        MIWSLaunchName = DataArgument.NAME_LANCH_U_MIWS;
                    }
                    else if (mode == DataArgument.MODE_AGLICENSEPAGE)
                    {
                        MIWSLaunchName = DataArgument.NAME_LANCH_U_MIWS;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Message:[" + ex.Message +
                        "] StackTrace:[" + ex.StackTrace + "]");
                }

                return MIWSLaunchName;

            }


        /*
         * ランチャー実行メソッド
         */
            public abstract void LauncherRun();

            /// 
            /// バックアップフォルダの削除する処理
            ///
            public abstract void BackUpDataDelete();

            /// 
            /// 前処理として実行する処理
            ///
            public abstract void runExeForBeforeProc();

            public abstract void runExeForEndProc();

            /// <summary>
            /// Set once in the constructor and used by GetFilePathName and GetFolderPathName.
            /// </summary>
            private string i_GaltenexProductsPath;

            public AbModeAction()
            {
                //コンストラクタ。GaltenexProductsフォルダのフルパスを作る。
                string tmpFolderArea = null;

                // Uses the drive root of the Windows folder, e.g. "C:\Windows" gives "C:\", so the
                // products folder becomes "C:\GaltenexProducts". If windir is unset, GetPathRoot
                // returns null and Path.Combine throws, so construction fails.
                tmpFolderArea = System.IO.Path.GetPathRoot(
                    System.Environment.GetEnvironmentVariable("windir"));

                i_GaltenexProductsPath = Path.Combine(tmpFolderArea,"GaltenexProducts");
            }
    }
}
