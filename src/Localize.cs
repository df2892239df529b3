/*
 * Holds the UI strings for one language in a lazily created singleton. Init loads the XML file
 * next to the executable and keeps, for each String element, the text of its child element named
 * after the current language ID. GetLocalizeString then looks up keys, so Init must run first,
 * because until then every lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace AppWebcUpdate
{
    /// <summary>
    /// ローカライズ文字列クラス。Reads Localize.xml beside the exe for the current language
    /// (<see cref="DataBasic.getLangID"/>).
    /// </summary>
    public class Localize
    {
        public static string LOCALIZE_FILE = "Localize.xml";

        private static Localize instance = null;
        private Dictionary<string, string> i_Strings;

        private Localize()
        {
            i_Strings = new Dictionary<string, string>();
        }

        public static Localize Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Localize();
                }
                return instance;
            }
        }

        /// <summary>
        /// false when the file is missing or can't be read.
        /// </summary>
        public bool Init()
        {
            bool ret = false;
            try
            {
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LOCALIZE_FILE);
                string langID = DataBasic.Instance.getLangID();
                XmlDocument doc = new XmlDocument();
                // No external resources such as DTDs are fetched while the file loads.
                doc.XmlResolver = null;
                doc.Load(path);

                // Cleared only after Load succeeds, so a missing or malformed file keeps any
                // strings that were already loaded.
                i_Strings.Clear();
                foreach (XmlElement node in doc.DocumentElement.SelectNodes("String"))
                {
                    XmlNode text = node.SelectSingleNode(langID);
                    // An entry with no text for this language is left out and later looks up as
                    // null; a repeated ID keeps the last text read.
                    if (text != null)
                    {
                        i_Strings[node.GetAttribute("ID")] = text.InnerText;
                    }
                }
                ret = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
            return ret;
        }

        /// <summary>
        /// The text for the key, or null for an unknown key.
        /// </summary>
        public string GetLocalizeString(string key)
        {
            string value = null;
            if (key != null)
            {
                i_Strings.TryGetValue(key, out value);
            }
            return value;
        }
    }
}
