/*
 * Manages a startup shortcut for an executable in the Windows CE startup folder, whose path comes
 * from SHGetSpecialFolderPath. Creating the shortcut names the .lnk after the exe's file name
 * without its extension, while removal and the existence check take that name directly, so callers
 * must pass the same base name to both.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace CallSMSBlocker.Utility
{
	public class clsAutoStart
	{
		const int MAX_PATH = 255;

		[DllImport("coredll.dll")]
		private static extern bool SHGetSpecialFolderPath(int hwndOwner,
			System.Text.StringBuilder lpszPath, eCSIDL nFolder, bool fCreate);

		[DllImport("coredll.dll")]
		private static extern bool SHCreateShortcut(string szShortcut,
			string szTarget);


		public clsAutoStart()
		{
		}

		public bool CreateStartUpSC(string pathappexe)
		{
			string startupfolder=GetSpecialFolder(eCSIDL.CSIDL_STARTUP);
			// For \Program Files\X\App.exe the shortcut is <startup>\App.lnk, and its target is
			// that path wrapped in quotes.
			return SHCreateShortcut(startupfolder + "\\" + System.IO.Path.GetFileNameWithoutExtension(pathappexe) + ".lnk", "\"" + pathappexe + "\"" );
		}

		public bool RemoveStartUpSC(string appname)
		{
			string startupfolder =  GetSpecialFolder(eCSIDL.CSIDL_STARTUP) + "\\" + appname + ".lnk";
			if (File.Exists(startupfolder))
			{
				File.Delete(startupfolder);
				return true;
			}
			return false;
		}

		public bool ExistStartUpSC(string appname)
		{
			string startupfolder = GetSpecialFolder(eCSIDL.CSIDL_STARTUP) + "\\" + appname + ".lnk";
			return File.Exists(startupfolder);
		}

		private string GetSpecialFolder(eCSIDL pfolder)
		{
			// The buffer is sized to hold up to MAX_PATH characters of the folder path.
			System.Text.StringBuilder strb = new System.Text.StringBuilder(MAX_PATH);
			SHGetSpecialFolderPath(0, strb, pfolder, false); 
			
			return strb.ToString();
		}
	}
}
