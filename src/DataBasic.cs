/*
 * Shared, lazily created store for values used during a run: three version numbers, a language, a
 * product count and list, two root paths, a product number, a current folder and eight counters.
 * Each value is exposed through a get/set property with no checks. The constructor zeroes the
 * counters and version numbers and sets the strings and array to null. getLangID reports "ja" when
 * the installed UI culture is Japanese and "en" for everything else.
 */
using System;
using System.Globalization;

namespace AppWebcUpdate
{
    public class DataBasic
    {
        private int ver_rip;
        private int ver_rip_min;
        private int ver_rip_max;
        private string lang;
        /// <summary>
        /// product_count and productNumArray are set on their own, and nothing here keeps the count
        /// equal to the array length.
        /// </summary>
        private int product_count;
        private string[] productNumArray;
        private string root_rip;
        private string root_web;

        private string productNum;
        private static DataBasic instance = null;
        private string i_CurrentFolder;

        // カウント
        private int ficp_rip_count;
        private int ficp_web_count;
        private int fide_rip_count;
        private int fide_web_count;
        private int shortcut_count;
        private int registry_count;
        private int runexe_before_count;
        private int runexe_count;


        /// <summary>
        /// Private, so the only way to get an object is through Instance. i_CurrentFolder is not
        /// assigned here and starts as null.
        /// </summary>
        private DataBasic()
        {
            ver_rip = 0;
            ver_rip_min = 0;
            ver_rip_max = 0;
            lang = null;
            product_count = 0;
            productNumArray = null;
            root_rip = null;
            root_web = null;
            productNum = null;

            // カウント初期化
            ficp_rip_count = 0;
            ficp_web_count = 0;
            fide_rip_count = 0;
            fide_web_count = 0;
            shortcut_count = 0;
            registry_count = 0;
            runexe_before_count = 0;
            runexe_count = 0;
        }


        /// <summary>
        /// Computed again on each call from the operating system culture. It is not taken from
        /// propLang.
        /// </summary>
        public string getLangID()
        {
            return _getLangID();
        }


        /// <summary>
        /// Creates the object on first access and returns that same object afterwards, so every
        /// caller shares one set of values.
        /// </summary>
        public static   DataBasic Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataBasic();
                }
                return instance;
            }
        }


        public int propVerRip
        {
            get
            {
                return ver_rip;
            }
            set
            {
                ver_rip = value;
            }
        }

        public int propVerRipMin
        {
            get
            {
                return ver_rip_min;
            }
            set
            {
                ver_rip_min = value;
            }
        }

        public int propVerRipMax
        {
            get
            {
                return ver_rip_max;
            }
            set
            {
                ver_rip_max = value;
            }
        }

        public string propLang
        {
            get
            {
                return lang;
            }
            set
            {
                lang = value;
            }
        }

        /// <summary>
        /// Setting this does not resize or check propProductNumArray.
        /// </summary>
        public int propProductCnt
        {
            get
            {
                return product_count;
            }
            set
            {
                product_count = value;
            }
        }

        public string[] propProductNumArray
        {
            get
            {
                return productNumArray;
            }
            set
            {
                productNumArray = value;
            }
        }

        public string propRootRip
        {
            get
            {
                return root_rip;
            }
            set
            {
                root_rip = value;
            }
        }
        public string propRootWeb
        {
            get
            {
                return root_web;
            }
            set
            {
                root_web = value;
            }
        }
        public string propProductNum
        {
            get { return productNum; }
            set { productNum = value; }
        }
        /// <summary>
        /// Stays null until a caller sets it, because the constructor skips it.
        /// </summary>
        public string propCurrentFolder
        {
            get { return i_CurrentFolder; }
            set { i_CurrentFolder = value; }
        }

        #region Count
        public int propFicpRipCnt
        {
            get { return ficp_rip_count ; }
            set { ficp_rip_count = value; }
        }
        public int propFicpWebCnt
        {
            get { return ficp_web_count; }
            set { ficp_web_count = value; }
        }
        public int propFideRipCnt
        {
            get { return fide_rip_count; }
            set { fide_rip_count = value; }
        }
        public int propFideWebCnt
        {
            get { return fide_web_count; }
            set { fide_web_count = value; }
        }
        public int propShortCutCnt
        {
            get { return shortcut_count; }
            set { shortcut_count = value; }
        }
        public int propRegistryCnt
        {
            get { return registry_count; }
            set { registry_count = value; }
        }
        public int propRunexeBeforeCnt
        {
            get { return runexe_before_count; }
            set { runexe_before_count = value; }
        }
        public int propRunexeCnt
        {
            get { return runexe_count; }
            set { runexe_count = value; }
        }
        #endregion

        /// <summary>
        /// Uses InstalledUICulture, the language the operating system was installed with, not the
        /// current user's UI culture. Examples: ja-JP gives "ja" and is kept, de-DE gives "de" and
        /// becomes "en". If anything throws, the initial "en" is returned after the error is
        /// logged.
        /// </summary>
        private string _getLangID()
        {
            string strLangId = "en";
            try
            {
                CultureInfo ci = CultureInfo.InstalledUICulture;
                strLangId = ci.TwoLetterISOLanguageName;

                if (!strLangId.Equals("ja"))
                {
                    strLangId = "en";
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Message:[" + ex.Message + "] StackTrace:[" + ex.StackTrace + "]");
            }
            return strLangId;
        }
    }
}
