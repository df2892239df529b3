/*
 * Reads one XML parameter file, chosen by the run mode, and loads its sections into shared data
 * holders: DataBasic.Instance for the basic values, and the arrays exposed by DataManager for
 * registry, shortcut, file copy, file delete and run-program entries. The constructor fixes the
 * file path from the executing module's folder, and AnalyzeParam then streams the file once with a
 * single XmlTextReader. The top loop hands that reader to a section parser whenever it meets a
 * known section element. The parser consumes nodes up to the section's end tag before control
 * returns, so every parser shares one read position. A parser reports failure as false, and any
 * false aborts the whole analysis.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using System.Xml;

namespace AppWebcUpdate
{
	/// <summary>
	/// An instance is bound to one parameter file at construction. The public static file names are
	/// read only in the constructor, so changing them affects only instances created afterwards.
	/// </summary>
	public class UpdateSettingCtrl
	{
		/// <summary> アップデートパラメータファイル名称 </summary>
		public static string UPDATE_PARAM_FILE = "UpdateSetting.xml";

		/// <summary> インストールパラメータファイル名称 </summary>
		public static string INSTALL_PARAM_FILE = "InstallSetting.xml";

		/// <summary> アンインストールパラメータファイル名称 </summary>
		public static string UNINSTALL_PARAM_FILE = "UninstallSetting.xml";

		// 実行ファイルのあるフォルダパス
		private string i_CurrentFolder;

		// パラメータファイルパス
		private string i_ParamFile;

		/// <summary>
		/// Fills the DataManager.propShortCut entries from the children of sc_mode, mapping element
		/// idN to index N. Child values go to the entry whose id element is currently open, matched
		/// by local name alone. It returns true only when the number of closed id elements equals
		/// the array length. For example, with three entries, closing id2 moves id to 3, and
		/// because id2 is also elementNameEnd the check 3 == 3 succeeds.
		/// </summary>
		private bool _AnalyzeShortCut(XmlTextReader reader)
		{
			bool result = false;

			try
			{
                int id = 0;
				string elementName = String.Format("id{0}", id);
				string elementNameEnd;
				// The array is used as found. An id beyond its length, or a null slot, makes an
				// assignment throw, which the catch turns into false.
				DataShortCut[] us_ScArray = DataManager.propShortCut;

                // The desktop and program folders from the all-users registry entries are the
                // defaults every entry starts with. A failed lookup throws and ends the parse with
                // false.
                string desktop;
                if (!RegistryCtrl.GetKeyString(true, RegistryCtrl.ALLUSER_KEY, RegistryCtrl.REG_ENTRY_CMM_DESKTOP, out desktop)) throw new Exception("");

                string programs;
                if (!RegistryCtrl.GetKeyString(true, RegistryCtrl.ALLUSER_KEY, RegistryCtrl.REG_ENTRY_CMM_PROGRAM, out programs)) throw new Exception("");

                // These hold the folders for the current entry only: an allusers element replaces
                // them, and closing an id element restores the defaults.
                string desktopCmm = desktop;
                string programsCmm = programs;

				// With an empty array this becomes id-1, which no element matches. Only the
				// closing sc_mode tag can then end the loop, and 0 == 0 yields true.
				elementNameEnd = String.Format("id{0}", us_ScArray.Length - 1);


				while (reader.Read())
				{
					// Only start tags carry data, and ReadString reads the element's text. The
					// open id element itself is passed over, and unknown names are ignored. Empty
					// or non-numeric text in a numeric field makes Convert.ToInt32 throw
					// FormatException.
					if (reader.NodeType == XmlNodeType.Element)
					{
                        //Id検索
						if (!(reader.LocalName.Equals(elementName)))
						{
							//create
							if (reader.LocalName.Equals("create"))
							{
								int flag = Convert.ToInt32(reader.ReadString());
								// Any number other than 1, including 0 and 2, means false.
								if (flag == 1)
								{
									us_ScArray[id].propIsCreate = true;
								}
								else
								{
									us_ScArray[id].propIsCreate = false;
								}
							}

							//desktop
							else if (reader.LocalName.Equals("desktop"))
							{
								int flag = Convert.ToInt32(reader.ReadString());
								if (flag == 1)
								{
									// The folder used is whatever desktopCmm holds at this moment.
									// An allusers element therefore affects desktop only when it
									// comes earlier within the same id element.
									us_ScArray[id].propRootFolder = desktopCmm;
								}
								else
								{
									us_ScArray[id].propRootFolder = programsCmm;
								}
							}

							//dirname_en
							else if (reader.LocalName.Equals("dirname_en"))
							{
								us_ScArray[id].propDirNameEn = reader.ReadString();
							}

							//dirname_ja
							else if (reader.LocalName.Equals("dirname_ja"))
							{
								us_ScArray[id].propDirNameJa = reader.ReadString();
							}

							//linkFileSrc
							else if (reader.LocalName.Equals("linkFileSrc"))
							{
								// linkFileSrc is stored as a number, so its text must parse as an
								// integer.
								us_ScArray[id].propLinkFileSrc =  Convert.ToInt32(reader.ReadString());
							}

							//name_en
							else if (reader.LocalName.Equals("name_en"))
							{
								us_ScArray[id].propShortcutNameEn  = reader.ReadString();
							}

							//name_ja
							else if (reader.LocalName.Equals("name_ja"))
							{
								us_ScArray[id].propShortcutNameJa = reader.ReadString();
							}

							//linkPath
							else if (reader.LocalName.Equals("linkPath"))
							{
								us_ScArray[id].propLinkPath  = reader.ReadString();
							}

							//argument
							else if (reader.LocalName.Equals("argument"))
							{
								us_ScArray[id].propArgument  = reader.ReadString();
							}

							//workdir
							else if (reader.LocalName.Equals("workdir"))
							{
								us_ScArray[id].propWorkdir  = reader.ReadString();
							}

							//explanation
							else if (reader.LocalName.Equals("explanation"))
							{
								us_ScArray[id].propExplanation  = reader.ReadString();
							}

							//iconidx
							else if (reader.LocalName.Equals("iconidx"))
							{
								// iconidx must also be numeric text, or the whole shortcut parse
								// returns false.
								us_ScArray[id].propIconIndex = Convert.ToInt32(reader.ReadString());
							}

							//iconFile
							else if (reader.LocalName.Equals("iconFile"))
							{
								us_ScArray[id].propIconFile = reader.ReadString();
							}

							//全ユーザかどうか
							else if (reader.LocalName.Equals("allusers"))
							{
                                // The folders are cleared first and then assigned through the out
                                // parameters. A failed lookup throws before the entry uses them.
                                desktopCmm = "";
                                programsCmm = "";

								int flag = Convert.ToInt32(reader.ReadString());

								// A value of 1 reads the same all-users entries as the defaults.
								// Any other value calls GetKeyString with false and the CRT entry
								// names instead.
								if (flag == 1)
								{
                                    if (!RegistryCtrl.GetKeyString(true, RegistryCtrl.ALLUSER_KEY, RegistryCtrl.REG_ENTRY_CMM_DESKTOP, out desktopCmm)) throw new Exception("");
                                    if (!RegistryCtrl.GetKeyString(true, RegistryCtrl.ALLUSER_KEY, RegistryCtrl.REG_ENTRY_CMM_PROGRAM, out programsCmm)) throw new Exception("");
								}
								else
								{
                                    if (!RegistryCtrl.GetKeyString(false, RegistryCtrl.ALLUSER_KEY, RegistryCtrl.REG_ENTRY_CRT_DESKTOP, out desktopCmm)) throw new Exception("");
                                    if (!RegistryCtrl.GetKeyString(false, RegistryCtrl.ALLUSER_KEY, RegistryCtrl.REG_ENTRY_CRT_PROGRAM, out programsCmm)) throw new Exception("");
								}
							}
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
                        //次のIdへ移動
						if (reader.LocalName.Equals(elementName))
						{
							// Advancing happens before the end check below, so closing the last id
							// element already counts that element.
							id++;
							elementName = String.Format("id{0}", id);

                            // The folders are reset so the next entry starts from the all-users
                            // folders, whatever allusers value the previous entry had.
                            desktopCmm = desktop;
                            programsCmm = programs;
						}

						//id配列数 または NODE_TYPE完了ならば処理完了
						if (reader.LocalName.Equals(elementNameEnd) || reader.LocalName.Equals("sc_mode"))
						{
							// Ending on sc_mode with fewer id elements than array slots returns
							// false without an exception. For example, two ids for three slots
							// leaves id at 2.
							if (id != us_ScArray.Length)
							{
								break;
							}
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                // Any exception ends here, including index, null and format errors. Entries filled
                // before the failure keep the values already set.
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

        /// <summary>
        /// Uses the same id-driven scheme as the shortcut parser to fill DataManager.propRegistry.
        /// It stops at the closing tag of the last slot's id element or at the closing registry
        /// tag.
        /// </summary>
        private bool _AnalyzeRegistry(XmlTextReader reader)
		{
			bool result = false;

			try
			{
                int id = 0;
				string elementName = String.Format("id{0}", id);
                string elementNameEnd;
				// Slots must already exist in the array: an index past the end or a null slot
				// throws and yields false.
				DataRegistry[] us_RegArray = DataManager.propRegistry;

				elementNameEnd = String.Format("id{0}", us_RegArray.Length - 1);


				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
                        //Id検索
						if (!(reader.LocalName.Equals(elementName)))
						{
							//create
							if (reader.LocalName.Equals("create"))
							{
								int flag = Convert.ToInt32(reader.ReadString());
								if (flag == 1)
								{
									us_RegArray[id].propIsCreate = true;
								}
								else
								{
									us_RegArray[id].propIsCreate = false;
								}
							}
							else if (reader.LocalName.Equals("rootkey"))
							{
								// A rootkey of 1 sets propIsLocalMachine, and any other number
								// clears it.
								int flag = Convert.ToInt32(reader.ReadString());
								if (flag == 1)
								{
									us_RegArray[id].propIsLocalMachine = true;
								}
								else
								{
									us_RegArray[id].propIsLocalMachine = false;
								}
							}
							else if (reader.LocalName.Equals("keyname"))
							{
								us_RegArray[id].propKeyname = reader.ReadString();
							}
							else if (reader.LocalName.Equals("entryname"))
							{
								us_RegArray[id].propEntryname = reader.ReadString();
							}
							else if (reader.LocalName.Equals("value"))
							{
								us_RegArray[id].propRegValue = reader.ReadString();
							}
							else if (reader.LocalName.Equals("type"))
							{
								// type is kept as a raw integer, and non-numeric text throws.
								us_RegArray[id].propRegType = Convert.ToInt32(reader.ReadString());
							}
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
                        //次のIdへ移動
						if (reader.LocalName.Equals(elementName))
						{
							id++;
							elementName = String.Format("id{0}", id);
						}
                        //id配列数 または NODE_TYPE完了ならば処理完了
						if (reader.LocalName.Equals(elementNameEnd) || reader.LocalName.Equals("registry"))
						{
							// As with shortcuts, true requires exactly one closed id element per
							// array slot.
							if (id != us_RegArray.Length)
							{
								break;
							}
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

        /// <summary>
        /// Fills DataManager.propDataRunExe_Before from the ProcKind, exename and arg children of
        /// each idN. It ends at the closing tag of the last slot's id or at the closing
        /// runexe_before tag. Apart from the array and that tag it matches _AnalyzeRunExe, so a new
        /// field has to be handled in both methods to be read in both sections.
        /// </summary>
        private bool _AnalyzeRunExe_Before(XmlTextReader reader)
		{
			bool result = false;

			try
			{
                int id = 0;
				string elementName = String.Format("id{0}", id);
                string elementNameEnd;
                DataRunExe[] dataRunExe = DataManager.propDataRunExe_Before;

                elementNameEnd = String.Format("id{0}", dataRunExe.Length - 1);


				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
                        //Id検索
						if (!(reader.LocalName.Equals(elementName)))
						{
							//ProcKind
							if (reader.LocalName.Equals("ProcKind"))
							{
                                // ProcKind must be numeric text. Otherwise Convert throws and the
                                // method returns false.
                                dataRunExe[id].propProcKind = Convert.ToInt32(reader.ReadString());
							}
                            //exename
                            else if (reader.LocalName.Equals("exename"))
							{
                                dataRunExe[id].propExename = reader.ReadString();
							}
                            //arg
                            else if (reader.LocalName.Equals("arg"))
							{
                                dataRunExe[id].propArg = reader.ReadString();
							}
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
                        //次のIdへ移動
						if (reader.LocalName.Equals(elementName))
						{
							id++;
							elementName = String.Format("id{0}", id);
						}

                        //id配列数 または NODE_TYPE完了ならば処理完了
                        if (reader.LocalName.Equals(elementNameEnd) || reader.LocalName.Equals("runexe_before"))
						{
							// Example: with two slots, closing id1 makes id 2 and matches
							// elementNameEnd id1, so the result is true.
							if (id != dataRunExe.Length)
							{
								break;
							}
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

        /// <summary>
        /// Same parse as the before-variant, but it fills DataManager.propDataRunExe and uses the
        /// closing runexe tag as the section end.
        /// </summary>
        private bool _AnalyzeRunExe(XmlTextReader reader)
        {
            bool result = false;

            try
            {
                int id = 0;
                string elementName = String.Format("id{0}", id);
                string elementNameEnd;
                DataRunExe[] dataRunExe = DataManager.propDataRunExe;

                elementNameEnd = String.Format("id{0}", dataRunExe.Length - 1);


                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        //Id検索
                        if (!(reader.LocalName.Equals(elementName)))
                        {
                            //ProcKind
                            if (reader.LocalName.Equals("ProcKind"))
                            {
                                dataRunExe[id].propProcKind = Convert.ToInt32(reader.ReadString());
                            }
                            //exename
                            else if (reader.LocalName.Equals("exename"))
                            {
                                dataRunExe[id].propExename = reader.ReadString();
                            }
                            //arg
                            else if (reader.LocalName.Equals("arg"))
                            {
                                dataRunExe[id].propArg = reader.ReadString();
                            }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        //次のIdへ移動
                        if (reader.LocalName.Equals(elementName))
                        {
                            id++;
                            elementName = String.Format("id{0}", id);
                        }

                        //id配列数 または NODE_TYPE完了ならば処理完了
                        if (reader.LocalName.Equals(elementNameEnd) || reader.LocalName.Equals("runexe"))
                        {
                            // An empty array can only finish at the closing runexe tag, where id 0
                            // gives true.
                            if (id != dataRunExe.Length)
                            {
                                break;
                            }
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }

            return result;
        }

		/// <summary>
		/// Reads fileCnt file names into a new array by jumping forward to filename_0, filename_1
		/// and so on, in that order. The ref array is replaced, not appended to. Because
		/// _GotoElement skips anything in between, the names must appear in ascending order. A
		/// missing name runs the reader to the end of the input and the method returns false.
		/// </summary>
		private bool _ReadFileName(int fileCnt, XmlTextReader reader, ref string[] deleteFileArray)
		{
			bool result = false;
			string fncElement = null;

			try
			{
				// A count of 0 gives an empty array and true. A negative count makes the
				// allocation throw, which is caught as false.
				deleteFileArray = new string[fileCnt];

				for (int i = 0; i < fileCnt; i++)
				{
                    //id番号の文字列を作成
					fncElement = "filename_" + i.ToString();
					// After a match the reader sits on the filename start tag, so the ReadString
					// that follows returns that element's text.
					if (!_GotoElement(fncElement, reader)) throw new Exception("");
                    //ファイル名を格納
                    deleteFileArray[i] = reader.ReadString();
				}
				result = true;

			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

		/// <summary>
		/// Advances the shared reader until a start tag with the given local name, ignoring depth
		/// and end tags, so it can move past the enclosing element. Reaching the end of the input
		/// returns false and leaves the reader exhausted.
		/// </summary>
		private bool _GotoElement(string elementName, XmlTextReader reader)
		{
			bool result = false;

			try
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
                        //object Id検索
						if (reader.LocalName.Equals(elementName))
						{
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

        /// <summary>
        /// Copies the basic section's scalar values straight into DataBasic.Instance as they are
        /// read. It collects the product_N texts into a local array that is stored only when the
        /// closing basic tag is reached. A failure in between leaves the earlier scalar values
        /// written but does not assign the product list.
        /// </summary>
        private bool _AnalyzeBasic(XmlTextReader reader)
        {
            int idNum;
            bool result = false;
            int product = 0;
            string[] tmpProductNumArray = null;

            try
            {
                // nodeType を読み込む（読み込むノードが無い場合は戻り値 false  ）
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {

                        //ver_rip
                        if (reader.LocalName.Equals("ver_rip"))
                        {
                            DataBasic.Instance.propVerRip = Convert.ToInt32(reader.ReadString());
                        }

                        //ver_rip_min
                        else if (reader.LocalName.Equals("ver_rip_min"))
                        {
                            DataBasic.Instance.propVerRipMin = Convert.ToInt32(reader.ReadString());
                        }

                        //ver_rip_max
                        else if (reader.LocalName.Equals("ver_rip_max"))
                        {
                            DataBasic.Instance.propVerRipMax = Convert.ToInt32(reader.ReadString());
                        }

                        //lang
                        else if (reader.LocalName.Equals("lang"))
                        {
                            DataBasic.Instance.propLang = reader.ReadString();
                        }

                        //product_count
                        else if (reader.LocalName.Equals("product_count"))
                        {
                            // product_count must come before any product_N element, because it
                            // sizes the array those entries are written into. A second
                            // product_count starts a fresh array and drops names already
                            // collected.
                            product = Convert.ToInt32(reader.ReadString());
                            DataBasic.Instance.propProductCnt = product;
                            tmpProductNumArray = new string[product];
                        }

                        //ficp_rip_count
                        else if (reader.LocalName.Equals("ficp_rip_count"))
                        {
                            DataBasic.Instance.propFicpRipCnt = Convert.ToInt32(reader.ReadString());
                        }
                        //ficp_web_count
                        else if (reader.LocalName.Equals("ficp_web_count"))
                        {
                            DataBasic.Instance.propFicpWebCnt= Convert.ToInt32(reader.ReadString());
                        }

                        //fide_rip_count
                        else if (reader.LocalName.Equals("fide_rip_count"))
                        {
                            DataBasic.Instance.propFideRipCnt= Convert.ToInt32(reader.ReadString());
                        }
                        //fide_web_count
                        else if (reader.LocalName.Equals("fide_web_count"))
                        {
                            DataBasic.Instance.propFideWebCnt= Convert.ToInt32(reader.ReadString());
                        }

                        //shortcut_count
                        else if (reader.LocalName.Equals("shortcut_count"))
                        {
                            DataBasic.Instance.propShortCutCnt= Convert.ToInt32(reader.ReadString());
                        }

                        //registry_count
                        else if (reader.LocalName.Equals("registry_count"))
                        {
                            DataBasic.Instance.propRegistryCnt= Convert.ToInt32(reader.ReadString());
                        }

                        //runexe_before_count
                        else if (reader.LocalName.Equals("runexe_before_count"))
                        {
                            DataBasic.Instance.propRunexeBeforeCnt= Convert.ToInt32(reader.ReadString());
                        }
                        //runexe_count
                        else if (reader.LocalName.Equals("runexe_count"))
                        {
                            DataBasic.Instance.propRunexeCnt= Convert.ToInt32(reader.ReadString());
                        }

                        else
                        {
                            // 製品数だけ格納する
                            string elementName = reader.LocalName;
                            // Any other element whose name starts with product_ is treated as
                            // product_N. The exact name product_count never reaches this branch
                            // because it matched above.
                            if (elementName.IndexOf("product_") == 0)
                            {
                                string[] separator = elementName.Split('_');
                                // The index is the text after the first underscore, so product_1
                                // gives 1. A non-numeric part, such as product_x, is ignored.
                                if (int.TryParse(separator[1], out idNum))
                                {
                                    // Indexes at or above the count are dropped silently. With
                                    // product_count 2, product_0 and product_1 are kept and
                                    // product_5 is skipped.
                                    if (DataBasic.Instance.propProductCnt > idNum)
                                    {
                                        tmpProductNumArray[idNum] = reader.ReadString();
                                    }
                                }
                            }
                        }
                    }
                    //制限回数格納
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Only here is the collected array published and true returned. Running
                        // out of input first returns false.
                        if (reader.LocalName.Equals("basic"))
                        {
                            DataBasic.Instance.propProductNumArray = tmpProductNumArray;
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message:[" + ex.Message + "] StackTrace:[" + ex.StackTrace + "]");
            }

            return result;
        }

        /// <summary>
        /// Walks the fi_copy section and, for each rip or web child, hands the reader to
        /// _AnalyzeFiCpDetails with the matching DataManager array. Either sub-parse failing
        /// throws, so the method returns false.
        /// </summary>
        private bool _AnalyzeFiCp(XmlTextReader reader)
		{
			bool result = false;
			string ripTag = "rip";
			string webTag = "web";
			AbDataFileCopy[] dataFileCp = null;

			try
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						//rip
						if (reader.LocalName.Equals(ripTag))
						{
							// The tag name passed along doubles as the end tag the details parser
							// stops at.
							dataFileCp = DataManager.propFileCpRip;

							//rip
							if (!(_AnalyzeFiCpDetails(ripTag, reader, ref dataFileCp))) throw new Exception("");
						}
						//web
						else if (reader.LocalName.Equals(webTag))
						{
							dataFileCp = DataManager.propFileCpWeb;

							//web
							if (!(_AnalyzeFiCpDetails(webTag, reader, ref dataFileCp))) throw new Exception("");
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
                        //次のセキョンへ以降の場合、処理完了
						if (reader.LocalName.Equals("fi_copy"))
						{
							// Reaching the closing fi_copy tag counts as success even if rip or
							// web never appeared.
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

		/// <summary>
		/// Fills dataFileCp from the dirname, instname, lang and product children of each idN until
		/// the closing fncElement tag. It then succeeds only if the number of closed id elements
		/// equals the array length.
		/// </summary>
		private bool _AnalyzeFiCpDetails(string fncElement, XmlTextReader reader, ref AbDataFileCopy[] dataFileCp)
		{
			bool result = false;
			int id = 0;
			string elementName = String.Format("id{0}", id);

			try
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						//Id検索
						if (!(reader.LocalName.Equals(elementName)))
						{
							//dirname
							if (reader.LocalName.Equals("dirname"))
							{
								dataFileCp[id].propDirName = reader.ReadString();
							}
							//instname
							else if (reader.LocalName.Equals("instname"))
							{
								dataFileCp[id].propInstName = reader.ReadString();
							}
							//lang
							else if (reader.LocalName.Equals("lang"))
							{
								dataFileCp[id].propLang = reader.ReadString();
							}
							//product
							else if (reader.LocalName.Equals("product"))
							{
								dataFileCp[id].propProduct = reader.ReadString();
							}
						}
					}
					//ローカルパラメタ読込完了
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						//次のIdへ移動
						if (reader.LocalName.Equals(elementName))
						{
							// Unlike the single-array parsers, there is no end check on the last
							// id name: the section's own closing tag is the only exit. With three
							// slots and ids id0 to id2, the check is 3 == 3 at the closing rip or
							// web tag.
							id = id + 1;
							elementName = String.Format("id{0}", id);
						}
						//終了タグ確認
						else if (reader.LocalName.Equals(fncElement))
						{
							//id配列数 または NODE_TYPE完了ならば処理完了
							if (id != dataFileCp.Length)
							{
								break;
							}
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

		/// <summary>
		/// Handles the fi_delete section the same way the copy parser handles fi_copy. Each rip or
		/// web child is parsed into DataManager.propFileDeRip or propFileDeWeb, and success is the
		/// closing fi_delete tag.
		/// </summary>
		private bool _AnalyzeFiDe(XmlTextReader reader)
		{
			bool result = false;
			string ripTag = "rip";
			string webTag = "web";
			AbDataFileDelete[] us_FileDeArray = null;

			try
			{
				while (reader.Read())
				{

					if (reader.NodeType == XmlNodeType.Element)
					{
						//rip
						if (reader.LocalName.Equals(ripTag))
						{
							us_FileDeArray = DataManager.propFileDeRip;

							//rip
							if (!(_AnalyzeFiDeDetails(ripTag, reader, ref us_FileDeArray))) throw new Exception("");
						}
						//web
						else if (reader.LocalName.Equals(webTag))
						{
							us_FileDeArray = DataManager.propFileDeWeb;

							//web
							if (!(_AnalyzeFiDeDetails(webTag, reader, ref us_FileDeArray))) throw new Exception("");
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
                        //次のセキョンへ以降の場合、処理完了
						if (reader.LocalName.Equals("fi_delete"))
						{
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}

        /// <summary>
        /// Fills dataFileDe for each idN from dirname, batch, lang, product and a file list. It
        /// stops at the closing fncElement tag, with the same count check as the copy parser.
        /// </summary>
        private bool _AnalyzeFiDeDetails(string fncElement, XmlTextReader reader, ref AbDataFileDelete[] dataFileDe)
		{
			bool result = false;
			int i;
			string elementName;
			string[] deleteFileArray = null;

			i = 0;
			elementName = String.Format("id{0}", i);

			try
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						//Id検索
						if (!(reader.LocalName.Equals(elementName)))
						{
							//dirname
							if (reader.LocalName.Equals("dirname"))
							{
								dataFileDe[i].propDirName = reader.ReadString();
							}
							//batch
							else if (reader.LocalName.Equals("batch"))
							{
								// A batch of 1 sets propFolderDelete, and any other number clears
								// it.
								int flag = Convert.ToInt32(reader.ReadString());
								if (flag == 1)
								{
									dataFileDe[i].propFolderDelete = true;
								}
								else
								{
									dataFileDe[i].propFolderDelete = false;
								}
							}
							//lang
							else if (reader.LocalName.Equals("lang"))
							{
								dataFileDe[i].propLang = reader.ReadString();
							}
							//product
							else if (reader.LocalName.Equals("product"))
							{
								dataFileDe[i].propProduct = reader.ReadString();
							}
								//file_count
							else if (reader.LocalName.Equals("file_count"))
							{
								// file_count is followed by that many filename_N elements, which
								// _ReadFileName reads at once. The reader then sits after the last
								// one, so this loop continues with whatever follows.
								int fileCnt = Convert.ToInt32(reader.ReadString());
								if (!(_ReadFileName(fileCnt, reader, ref deleteFileArray))) throw new Exception("");
                                // Each call to _ReadFileName allocates a new array, so entries
                                // never share a file list even though the local variable is
                                // reused.
                                dataFileDe[i].propDelFile = deleteFileArray;
							}
						}
					}
					//削除ファイル/フォルダ情報読込完了
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						//次のIdへ移動
						if (reader.LocalName.Equals(elementName))
						{
							i = i + 1;
							elementName = String.Format("id{0}", i);
						}
						//終了タグ確認
						else if (reader.LocalName.Equals(fncElement))
						{
							//id配列数 または NODE_TYPE完了ならば処理完了
							if (i != dataFileDe.Length)
							{
								break;
							}
							result = true;
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}

			return result;
		}


		/// <summary>
		/// コンストラクタ
		/// </summary>
        public UpdateSettingCtrl()
		{
			// exe配置フォルダを取得する（Main実行ファイルが配置されるフォルダに、アップデートパラメータファイルがあることを前提とする）
            System.Reflection.Module[] currentModules = System.Reflection.Assembly.GetExecutingAssembly().GetModules(false);
            // GetDirectoryName drops the module's file name, leaving the folder that is then
            // joined with a backslash and the parameter file name.
            System.Reflection.Module currentModule = currentModules[0];
            i_CurrentFolder = Path.GetDirectoryName(currentModule.FullyQualifiedName);

            // アプリの動作モード （アップデート or インストール or アンインストール）
            if (DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE ||
                DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE_FWUP ||
                DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_UPDATE_PRM)
            {
                // アップデートパラメータファイルパス
                i_ParamFile = String.Format("{0}\\{1}", i_CurrentFolder, UPDATE_PARAM_FILE);
            }
            else if (DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_INSTALL ||
                DataArgument.Instance.propRunMode == DataArgument.RUN_MODE_INSTALL_FWUP)
            {
                // インストールパラメータファイルパス
                i_ParamFile = String.Format("{0}\\{1}", i_CurrentFolder, INSTALL_PARAM_FILE);
            }
            else
            {
                // アンインストールパラメータファイルパス
                i_ParamFile = String.Format("{0}\\{1}", i_CurrentFolder, UNINSTALL_PARAM_FILE);
            }
		}

		/// <summary>
		/// パラメータを解析する処理
		/// </summary>
		public bool AnalyzeParam()
		{
			// Runs the whole parse. False means the file could not be read or a section failed,
			// and the reason is printed to the console.
			return _AnalyzeParam();
		}

		/// <summary>
		/// 実行ファイルのあるフォルダパスのプロパティ
		/// </summary>
		public string propCurrentFolder
		{
			get
			{
				return i_CurrentFolder;
			}
			// Setting this after construction does not change the parameter file path built in the
			// constructor. It only changes the folder handed to DataBasic when the analysis runs.
			set
			{
				i_CurrentFolder = value;
			}
		}

		/// <summary>
		/// パラメータを解析する処理
		/// </summary>
		/// <returns>処理結果</returns>
		private bool _AnalyzeParam()
		{
			bool result = false;
			XmlTextReader reader = null;

			// 該当フォルダパスの情報を取得しておく（パラメータファイルパスの解析処理の際に必要になるため）
			DataBasic.Instance.propCurrentFolder = i_CurrentFolder;
			
			try
			{
				// A missing, unreadable or malformed file surfaces as an exception, which is
				// caught below as false.
				reader = new XmlTextReader(i_ParamFile);
				// Clearing XmlResolver keeps the reader from fetching external resources, such as
				// a referenced DTD.
				reader.XmlResolver = null;

				// nodeType を読み込む（読み込むノードが無い場合は戻り値 false  ）
				while (reader.Read())
				{
					// Section parsers advance this same reader to their closing tag, so this loop
					// resumes after the section. Elements outside the known sections are read over
					// and ignored.
					if (reader.NodeType == XmlNodeType.Element)
					{
						//basic
						if (reader.LocalName.Equals("basic"))
						{
							// Each failure throws with the section name as its message, so the
							// console line shows which section stopped the analysis. Sections
							// already parsed stay in the shared data.
							if (!_AnalyzeBasic(reader))
                                throw new Exception("basic");
						}

						//registry
						else if (reader.LocalName.Equals("registry"))
						{
							if (!_AnalyzeRegistry(reader))
                                throw new Exception("registry");
						}

						//shortcut
						else if (reader.LocalName.Equals("sc_mode"))
						{
							if (!_AnalyzeShortCut(reader))
                                throw new Exception("sc_mode");
						}

						//ファイルコピー
						else if (reader.LocalName.Equals("fi_copy"))
						{
							if (!_AnalyzeFiCp(reader))
                                throw new Exception("fi_copy");
						}

						//ファイル削除
						else if (reader.LocalName.Equals("fi_delete"))
						{
							if (!_AnalyzeFiDe(reader))
                                throw new Exception("fi_delete");
						}

						//コード実行（実行前）
						else if (reader.LocalName.Equals("runexe_before"))
						{
							if (!_AnalyzeRunExe_Before(reader))
                                throw new Exception("runexe_before");
						}

                        //コード実行
                        else if (reader.LocalName.Equals("runexe"))
                        {
                            if (!_AnalyzeRunExe(reader))
                                throw new Exception("runexe");
                        }
					}
				}
				// Reached when the input ends. Sections absent from the file are simply not loaded
				// and still count as success.
				result = true;
			}
			catch(Exception e)
			{
				Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
			}
			finally
			{
				// Closing in finally releases the file on success and on every failure path.
				if (reader != null) reader.Close();
			}

			return result;
		}
	}
}
