/*
 * Holds one external program to run, as a name, an argument string and a kind code chosen from the
 * RUN_EXE_KIND constants; it has only fields and properties, no behaviour.
 */
namespace AppWebcUpdate
{
    /// 
    /// RUN_EXEワーク クラス
    ///
    public class AbDataRunExe
    {
        /**
         * 成員変数
         */
        protected string i_Exename;
        protected string i_Arg;
        /// <summary>
        /// Selects one of the RUN_EXE_KIND values.
        /// </summary>
        protected int i_ProcKind;

        // i_ProcKindの設定値
        public static int RUN_EXE_KIND_NORMAL_INSTALL = 0;
        /// <summary>
        /// These are static fields rather than const.
        /// </summary>
        public static int RUN_EXE_KIND_FWUP_INSTALL = 1;
        public static int RUN_EXE_KIND_VC2008R_INSTALL = 2;
        public static int RUN_EXE_KIND_DONGLEDRIVER_INSTALL = 3;
        public static int RUN_EXE_KIND_FOLDERPERMIT_CANGE = 4;
        public static int RUN_EXE_KIND_MIMAKIPRODUCTS_SET = 5;
        public static int RUN_EXE_KIND_PROFILE_INSTALL = 6;

        /**
         * コンストラクタ
         */
        public AbDataRunExe()
        {
            //変数初期化
            i_Exename = null;
            i_Arg = null;
            // -1 matches none of the RUN_EXE_KIND values, so a record whose kind was never set is
            // recognisable.
            i_ProcKind = -1;
        }

        /**
         * プロパティ
         */
        public string propExename
        {
            set
            {
                i_Exename = value;
            }
            get
            {
                return i_Exename;
            }
        }

        public string propArg
        {
            set
            {
                i_Arg = value;
            }
            get
            {
                return i_Arg;
            }
        }

        public int propProcKind
        {
            set
            {
                i_ProcKind = value;
            }
            get
            {
                return i_ProcKind;
            }
        }
    }
}
