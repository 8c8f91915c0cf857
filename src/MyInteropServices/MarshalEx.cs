using System;
using System.Runtime.InteropServices;

namespace MyInteropServices
{
	/// <summary>
	/// Unmanaged memory for strings handed to native code.
	/// </summary>
	public class MarshalEx
	{
		/// <summary>
		/// Copies the string as zero-terminated UTF-16 into unmanaged memory; free it with
		/// FreeHGlobal.
		/// </summary>
		public static IntPtr StringToHGlobalUni(string s)
		{
			return Marshal.StringToHGlobalUni(s);
		}

		public static void FreeHGlobal(IntPtr hglobal)
		{
			Marshal.FreeHGlobal(hglobal);
		}
	}
}
