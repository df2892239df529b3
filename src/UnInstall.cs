/*
 * Copies the running module, the uninstall parameter file and Localize.xml from the module's
 * folder into a given temporary folder, and creates that folder if it is absent. UnInstallReady
 * only forwards to _UnInstallReady. That method returns true on success; on any exception it
 * writes the message to the console and returns false. Before each copy, an existing target file
 * is passed to AbDataFileCopy.AttribReadDelete and is then overwritten.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace AppWebcUpdate
{
	/// <summary>
	/// Summary description for UnInstall.
	/// </summary>
	public class UnInstall
	{
		public UnInstall()
		{
		}

		/// <summary>
		/// クライアントアンインストール
		/// </summary>
		/// <param name="tmpfolder">一時フォルダ</param>
		/// <returns></returns>
		public bool UnInstallReady(string tmpfolder)
		{
			return _UnInstallReady(tmpfolder);
		}

		/// <summary>
		/// _UnInstallReady()
		/// </summary>
		/// <param name="tmpfolder">一時フォルダ</param>
		/// <returns></returns>
		private bool _UnInstallReady(string tmpfolder)
		{
			bool	uRtn = false;

			try
			{

				//	情報取得
				Module[] 		modulelist	    = System.Reflection. Assembly.GetExecutingAssembly().GetModules(false);
				// The first module of the executing assembly is taken as the program file. Its
				// full path is both the copy source and the base for the application folder.
				Module 			module 			= modulelist[0];

				string 			tmpPath 		= "";

				//	カレントパス取得
				string 			appPath 		= Path.GetDirectoryName(module.FullyQualifiedName);

				// Set file paths.
				string 			modulePath		= module.FullyQualifiedName;

				string 			paramPath     	= $"{appPath}\\{UpdateSettingCtrl.UNINSTALL_PARAM_FILE}";

				string 			localizePath    = $"{appPath}\\Localize.xml";

				//	一時フォルダを用意する
				tmpPath = $"{tmpfolder}\\{module.Name}";
				string 			tmpparamPath    = $"{tmpfolder}\\{UpdateSettingCtrl.UNINSTALL_PARAM_FILE}";

				string 			tmplocalizePath = $"{tmpfolder}\\Localize.xml";

				//	一時フォルダ作成
				if (Directory.Exists(tmpfolder) == false)
				{
					Directory.CreateDirectory(tmpfolder);
				}

				//	実行ファイルをコピー
				if (File.Exists(tmpPath) == true)
					AbDataFileCopy.AttribReadDelete(tmpPath);

				// The copies stop at the first exception. Files already copied stay in the
				// temporary folder, and the method returns false.
				File.Copy(modulePath, tmpPath, true);

				//	paramファイルをコピー
				if (File.Exists(tmpparamPath) == true)
					AbDataFileCopy.AttribReadDelete(tmpparamPath);

				File.Copy(paramPath, tmpparamPath, true);

				//	localizeファイルをコピー
				if (File.Exists(tmplocalizePath) == true)
					AbDataFileCopy.AttribReadDelete(tmplocalizePath);

				File.Copy(localizePath, tmplocalizePath, true);

				uRtn = true;
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}

			return uRtn;
		}

	}

}
