/*
 * Describes one registry operation and carries it out through RegistryCtrl. The create flag picks
 * the action: CreateRegistry acts only on create records and DeleteRegistry only on delete
 * records, so a caller can run both over a whole list and each record responds once. An empty
 * entry name targets the key itself, otherwise a named value, written as a string when the type is
 * 0 and as a 32-bit number otherwise. Outcomes are recorded as Form1 result codes in the status
 * field.
 */
using System;

namespace AppWebcUpdate
{
    /// <summary>
    /// レジストリXML情報　情報クラス
    /// </summary>
    public class DataRegistry
    {
        /// <summary>
        /// レジストリ作成（true：作成、false：削除）
        /// </summary>
        private bool i_Create;

        /// <summary>
        /// HKEY_LOCAL_MACHINE指定（false:HKEY_CURRENT_USER指定）
        /// </summary>
        private bool i_rootlocal;

        /// <summary>
        /// キー名
        /// </summary>
        private string i_keyname;

        /// <summary>
        /// エントリ名
        /// </summary>
        private string i_entryname;

        /// <summary>
        /// 値
        /// </summary>
        private string i_value;

        /// <summary>
        /// タイプ
        /// </summary>
        private int i_type;

        /// <summary>
        /// 情報取得時のアトリビュート情報（<see cref="Form1.RESULT_CODE_NORMAL"/>：正常）
        /// </summary>
        private int i_Status;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataRegistry()
        {
            // Defaults describe creating a string value under HKEY_LOCAL_MACHINE; i_Status is not
            // set here and stays at the int default 0 until an operation runs or propStatus is
            // assigned.
            i_Create = true;
            i_rootlocal = true;
            i_keyname = null;
            i_entryname = null;
            i_value = null;
            i_type = 0; // 文字列

        }
        /// <summary>
        /// 値作成
        /// </summary>
        /// <returns>正常：true、異常：false</returns>
        public bool CreateRegistry()
        {
            bool ret = true;

            // For a delete record this returns true without touching the registry, so skipped
            // records never count as failures.
            if (i_Create)
            {
                ret = _CreateRegistry();
            }
            return ret;
        }

        /// <summary>
        /// 値削除
        /// </summary>
        public void DeleteRegistry()
        {
            // Acts on delete records only; the method returns nothing, so a failure is visible
            // solely through propStatus.
            if (!i_Create)
            {
                _DeleteRegistry();
            }
            return;
        }

        /// <summary>
        /// レジストリ作成（true：作成、false：削除）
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
        /// HKEY_LOCAL_MACHINE指定（false:HKEY_CURRENT_USER指定）
        /// </summary>
        /// <returns>取得値</returns>
        public bool propIsLocalMachine
        {
            get
            {
                return i_rootlocal;
            }
            set
            {
                i_rootlocal = value;
            }
        }
        /// <summary>
        /// キー名
        /// </summary>
        /// <returns>取得値</returns>
        public string propKeyname
        {
            get
            {
                return i_keyname;
            }
            set
            {
                i_keyname = value;
            }
        }
        /// <summary>
        /// エントリ名
        /// </summary>
        /// <returns>取得値</returns>
        public string propEntryname
        {
            get
            {
                return i_entryname;
            }
            set
            {
                i_entryname = value;
            }
        }
        /// <summary>
        /// 値
        /// </summary>
        /// <returns>取得値</returns>
        public string propRegValue
        {
            get
            {
                return i_value;
            }
            set
            {
                i_value = value;
            }
        }
        /// <summary>
        /// タイプ
        /// </summary>
        /// <returns>取得値</returns>
        public int propRegType
        {
            // Any nonzero value is treated as REG_DWORD by _CreateRegistry, not just one specific
            // code.
            get
            {
                return i_type;
            }
            set
            {
                i_type = value;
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
        //---<private routine>-------------------------------------------------------------------------

        /// <summary>
        /// レジストリ作成
        /// </summary>
        /// <returns>正常：true、異常：false</returns>
        private bool _CreateRegistry()
        {
            bool ret = false;

            try
            {
                // A null or empty entry name creates only the key; any other name writes a value
                // under i_keyname.
                if ((i_entryname == null) || (i_entryname == ""))
                {
                    if (RegistryCtrl.CreateRegKey(i_rootlocal, i_keyname) == false)
                    {
                        // Throwing sends every RegistryCtrl failure to the single catch, which
                        // sets RESULT_CODE_ERR_REG_CREATE and leaves ret false.
                        throw (new Exception(""));
                    }
                }
                else
                {
                    if (i_type == 0) // REG_SZ	文字列
                    {
                        if (RegistryCtrl.SetKeyString(i_rootlocal, i_keyname, i_entryname, i_value) == false)
                        {
                            throw (new Exception(""));
                        }
                    }
                    else   // REG_DWORD	32ビットの数
                    {
                        // Convert.ToInt32 turns the stored text into the DWORD, e.g. "256" becomes
                        // 256; a null value becomes 0, while non-numeric or out-of-range text
                        // throws and ends in the create-error status.
                        int value = Convert.ToInt32(i_value);
                        if (RegistryCtrl.SetKeyDword(i_rootlocal, i_keyname, i_entryname, value) == false)
                        {
                            throw (new Exception(""));
                        }
                    }
                }
                ret = true;
                // The normal status is written only after the write succeeded, so an earlier error
                // code is replaced on a successful retry.
                i_Status = Form1.RESULT_CODE_NORMAL;
            }
            catch (Exception exp)
            {
                Console.WriteLine("Message:[" + exp.Message + "] StackTrace:[" + exp.StackTrace + "]");
                i_Status = Form1.RESULT_CODE_ERR_REG_CREATE;
            }
            return ret;
        }
        /// <summary>
        /// レジストリ削除
        /// </summary>
        private void _DeleteRegistry()
        {
            try
            {
                // As with creation, an empty entry name removes the whole key, otherwise only the
                // named value.
                if ((i_entryname == null) || (i_entryname == ""))
                {
                    RegistryCtrl.DeleteRegKey(i_rootlocal, i_keyname);
                }
                else
                {
                    RegistryCtrl.DeleteRegEntry(i_rootlocal, i_keyname, i_entryname);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Message:[" + exp.Message + "] StackTrace:[" + exp.StackTrace + "]");
                // Only an exception sets the delete error; a successful delete leaves i_Status
                // unchanged from whatever it held before.
                i_Status = Form1.RESULT_CODE_ERR_REG_DELETE;
            }
            return;
        }
    }
}
