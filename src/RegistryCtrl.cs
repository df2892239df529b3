using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace AppWebcUpdate
{
	/// <summary>
	/// Summary description for RegistryCtrl.
	/// </summary>
	public class RegistryCtrl
	{
		/// <summary>
		/// Returns zero on success and a Windows error code otherwise; the opened handle comes back
		/// in phkResult.
		/// </summary>
		[DllImport("advapi32.dll",SetLastError=true, CharSet=CharSet.Unicode) ]
		public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options,[param:MarshalAs(UnmanagedType.I4)]int sam, out UIntPtr phkResult);
		[DllImport("advapi32.dll",SetLastError=true, CharSet=CharSet.Unicode) ]
		public static extern int RegQueryValueEx(UIntPtr hKey,string lpValueName,Int32 lpReserved,out uint lpType,StringBuilder lpData,ref Int32 lpcbData);
		[DllImport("advapi32.dll",SetLastError=true) ]
		public static extern int RegCloseKey(UIntPtr hKey);

		//レジストリのキー
		public static UIntPtr HKEY_CURRENT_USER  = (UIntPtr)0x80000001;
		public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002;

		//サブキーの値を処理するための権限
		public static int KEY_QUERY_VALUE		 = 0x0001;		// Required to query the values of a registry key.
		public static int KEY_SET_VALUE			 = 0x0002;		// Required to create, delete, or set a registry value.
		public static int KEY_CREATE_SUB_KEY     = 0x0004;		// Required to create a subkey of a registry key.
		public static int KEY_ENUMERATE_SUB_KEYS = 0x0008;		// Required to enumerate the subkeys of a registry key.
		/// <summary>
		/// Combined with KEY_QUERY_VALUE, this lets a 32-bit process under WOW64 read the 64-bit
		/// view instead of the redirected 32-bit one.
		/// </summary>
		public static int KEY_WOW64_64KEY        = 0x0100;		// Indicates that an application on 64-bit Windows should operate on the 64-bit registry view.
		public static int KEY_WOW64_32KEY        = 0x0200;		// Indicates that an application on 64-bit Windows should operate on the 32-bit registry view.


		[DllImport( "kernel32.dll" )]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWow64Process([In]IntPtr hProcess,[Out] out bool Wow64Process);


		public static string REG_ENTRY_INSTALL_DIR		= "InstallDir";
		public static string REG_ENTRY_VERSION			= "ProductVersion";
		public static string REG_ENTRY_PRODUCTNUM		= "ProductCode";
		public static string REG_ENTRY_WEBINSTALL_MODE	= "InstallMode";

		public static string ALLUSER_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
		public static string REG_ENTRY_CMM_DESKTOP = @"Common Desktop";	//全ユーザー共通デスクトップフォルダ(AllUsers)
		public static string REG_ENTRY_CMM_PROGRAM = @"Common Programs";	//全ユーザー共通スタートメニュー登録フォルダ(AllUsers)
		public static string REG_ENTRY_CRT_DESKTOP = @"Desktop";			//デスクトップフォルダ(CurrentUsers)
		public static string REG_ENTRY_CRT_PROGRAM = @"Programs";			//スタートメニュー登録フォルダ(CurrentUsers)

		/// <summary>
		/// キーの値取得(string)
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <param name="EntryName">エントリー名</param>
		/// <param name="value">値</param>
		/// <returns>取得の成功/失敗</returns>
		public static bool GetKeyString(bool local,string SubKey,string EntryName,out string value)
		{
			bool retStatus=false;
			value = null;
        
			try
			{
				//ローカルマシンかカレントユーザーかでキーのオープンの仕方を変更する
				RegistryKey key;
				if (local)
					key = Registry.LocalMachine.OpenSubKey(SubKey,false);
				else
					key = Registry.CurrentUser.OpenSubKey(SubKey,false);

				//オープンが失敗したら例外を返す	
				if (key == null)
					throw new Exception("");

				//キーから値を取る
				using (key)
					value = (string)key.GetValue(EntryName);

				retStatus=true;
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
        
			return retStatus;
		}

		/// <summary>
		/// キーの値取得(Dword)
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <param name="EntryName">エントリー名</param>
		/// <param name="value">値</param>
		/// <returns>取得の成功/失敗</returns>
		public static bool GetKeyDword(bool local,string SubKey,string EntryName,out int value)
		{
			bool retStatus=false;
			value = 0;
        
			try
			{
				//ローカルマシンかカレントユーザーかでキーのオープンの仕方を変更する
				RegistryKey key;
				if (local)
					key = Registry.LocalMachine.OpenSubKey(SubKey,false);
				else
					key = Registry.CurrentUser.OpenSubKey(SubKey,false);

				//オープンが失敗したら例外を返す	
				if (key == null)
					throw new Exception("");

				//キーから値を取る
				using (key)
					value = (int)key.GetValue(EntryName);

				retStatus=true;
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
        
			return retStatus;
		}

		/// <summary>
		/// キーの値が存在するか
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <param name="EntryName">エントリー名</param>
		/// <returns>取得の成功/失敗=存在/存在しない</returns>
		public static bool ExistDwordEntly(bool local,string SubKey,string EntryName)
		{
			bool retStatus=false;
			RegistryKey key;
			int val=0;
        
			try
			{
				//ローカルマシンかカレントユーザーかでキーのオープンの仕方を変更する
				if (local)
					key = Registry.LocalMachine.OpenSubKey(SubKey,false);
				else
					key = Registry.CurrentUser.OpenSubKey(SubKey,false);
			
				//オープンが失敗したら例外を返す	
				if (key == null)
				{
					retStatus=false;
					throw new Exception("");
				}
				//キーから値を取る
				using (key)
					val = (int)key.GetValue(EntryName,999999);
				// Throwing here only sends control to the shared logging catch; retStatus is
				// already false.
				if(val == 999999)
				{
					retStatus=false;
					throw new Exception("");
				}
				else
				{
					retStatus=true;
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
        
			return retStatus;
		}

        /// <summary>
        /// キーの存在チェック
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <returns>存在する/しない</returns>
		public static bool CheckRegKey(bool local,string SubKey)
		{
			bool retStatus=false;
			UIntPtr key;
			bool	IsWow64 = false;

			try
			{
				Process thisproc = Process.GetCurrentProcess( );
				IntPtr h = thisproc .Handle;
				// The return value is ignored, so if the call fails IsWow64 stays false and the
				// managed path is used.
				RegistryCtrl.IsWow64Process(h, out IsWow64);
				if( IsWow64 == true )
				{
					if (local)
					{
						// Only the zero result is used; the handle returned in key is closed again.
						if (RegOpenKeyEx(HKEY_LOCAL_MACHINE,SubKey,0,KEY_QUERY_VALUE|KEY_WOW64_64KEY,out key) == 0)
						{
							retStatus=true;
							RegCloseKey(key);
						}
					}
					else
					{
						if (RegOpenKeyEx(HKEY_CURRENT_USER,SubKey,0,KEY_QUERY_VALUE|KEY_WOW64_64KEY,out key) == 0)
						{
							retStatus=true;
							RegCloseKey(key);
						}
					}
				}
				else
				{
					//ローカルマシンかカレントユーザーかでキーのオープンの仕方を変更する
					if (local)
					{
						// The managed API opens keys in this process's own registry view.
						using (RegistryKey openKey = Registry.LocalMachine.OpenSubKey(SubKey))
							if (openKey!=null)
								retStatus=true;
					}
					else
					{
						using (RegistryKey openKey = Registry.CurrentUser.OpenSubKey(SubKey))
							if (openKey!=null)
								retStatus=true;
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
        
			return retStatus;
		}
	
		/// <summary>
		/// キーに値を設定(string)
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <param name="EntryName">エントリー名</param>
		/// <param name="value">値</param>
		/// <returns>設定の成功/失敗</returns>
		public static bool SetKeyString(bool local,string SubKey,string EntryName,string value)
		{
			bool retStatus=false;
			try
			{
				//ローカルマシンかカレントユーザーかでキーを作成する
				RegistryKey key;
				if (local)
					key = Registry.LocalMachine.CreateSubKey(SubKey);
				else
					key = Registry.CurrentUser.CreateSubKey(SubKey);

				//作成が失敗したら例外を返す	
				if (key == null)
					throw new Exception("");

				//キーに値を設定
				using (key)
					key.SetValue(EntryName,value);
				retStatus = true;
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}

			return retStatus;
		}

		/// <summary>
		/// キーに値を設定(Dword)
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <param name="EntryName">エントリー名</param>
		/// <param name="value">値</param>
		/// <returns>設定の成功/失敗</returns>
		public static bool SetKeyDword(bool local,string SubKey,string EntryName,int value)
		{
			bool retStatus=false;
			try
			{
				//ローカルマシンかカレントユーザーかでキーを作成する
				RegistryKey key;
				if (local)
					key = Registry.LocalMachine.CreateSubKey(SubKey);
				else
					key = Registry.CurrentUser.CreateSubKey(SubKey);

				//作成が失敗したら例外を返す	
				if (key == null)
					throw new Exception("");

				//キーに値を設定
				using (key)
					key.SetValue(EntryName,value);
				retStatus = true;
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}

			return retStatus;
		}

		/// <summary>
		/// キーの削除
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <param name="EntryName">エントリー名</param>
		public static void DeleteRegEntry(bool local,string SubKey,string EntryName)
		{
			try
			{
				//ローカルマシンかカレントユーザーかでキーをオープンする
				RegistryKey key;
				if (local)
					key = Registry.LocalMachine.OpenSubKey(SubKey,true);
				else
					key = Registry.CurrentUser.OpenSubKey(SubKey,true);

				//削除
				using (key)
					if (key!= null)
						key.DeleteValue(EntryName,false);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
		}

		/// <summary>
		/// キーの削除(削除するキー配下は全て削除される)
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		public static void DeleteRegKey(bool local,string SubKey)
		{
			try
			{
				//ローカルマシンかカレントユーザーかでキーをオープンする
				if (local)
					Registry.LocalMachine.DeleteSubKeyTree(SubKey);
				else
					Registry.CurrentUser.DeleteSubKeyTree(SubKey);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
		}

		/// <summary>
		/// キーの作成
		/// </summary>
		/// <param name="local">HKEY_CURRENT_USER/HKEY_LOCAL_MACHINE</param>
		/// <param name="SubKey">サブキー名</param>
		/// <returns>成功/失敗</returns>
		public static bool CreateRegKey(bool local,string SubKey)
		{
			bool retStatus=false;
			try
			{
				RegistryKey key;
				//ローカルマシンかカレントユーザーかでキーを作成する
				if (local)
					key = Registry.LocalMachine.CreateSubKey(SubKey);
				else
					key = Registry.CurrentUser.CreateSubKey(SubKey);

				//作成が失敗したら例外を返す	
				if (key == null)
					throw new Exception("");
				key.Close();

				retStatus = true;
			}
			catch(Exception ex)
			{
				Console.WriteLine("Message:["+ex.Message+"] StackTrace:["+ex.StackTrace+"]");
			}
			return retStatus;
		}
	}
}
