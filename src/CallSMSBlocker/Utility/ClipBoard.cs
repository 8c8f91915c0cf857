using System;
using System.Runtime.InteropServices;

namespace CallSMSBlocker.Utility
{
	public class ClipBoard
	{
		#region DLL Imports

		[DllImport("Coredll.dll")]
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);

		[DllImport("Coredll.dll")]
		private static extern bool CloseClipboard();

		[DllImport("Coredll.dll")]
		private static extern bool EmptyClipboard();

		[DllImport("Coredll.dll")]
		private static extern bool IsClipboardFormatAvailable(uint uFormat);

		[DllImport("Coredll.dll")]
		private static extern IntPtr GetClipboardData(uint uFormat);

		[DllImport("Coredll.dll")]
		private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

		#endregion DLL Imports

		private enum ClipboardFormats : uint
		{
			Text = 1,       // 0x0001
			Bitmap = 2,     // 0x0002
			SymbolicLink = 4,    // 0x0004
			Dif = 5,        // 0x0005
			Tiff = 6,       // 0x0006
			OemText = 7,    // 0x0007
			Dib = 8,       // 0x0008
			Palette = 9,    // 0x0009
			PenData = 10,   // 0x000A
			Riff = 11,      // 0X000B
			WaveAudio = 12, // 0x000C
			UnicodeText = 13, // 0x000D
		}

		#region public functions

		public static void SetClipboardText(string text)
		{
			IntPtr hGlobal = IntPtr.Zero;
			IntPtr hOldOwner = IntPtr.Zero;

			OpenClipboard(hOldOwner);
			hGlobal = LocalAlloc(MemoryAllocFlags.ZeroInit, (text.Length + 1) * Marshal.SystemDefaultCharSize);
			// This replaces the handle from the line above, so the block placed on the clipboard
			// is the one built by StringToPointer.
			hGlobal = StringToPointer(text);
			// EmptyClipboard is called only after OpenClipboard, so this window-less session owns
			// the clipboard.
			EmptyClipboard();
			SetClipboardData((uint)ClipboardFormats.UnicodeText, hGlobal);
			CloseClipboard();
		}

		/// <summary>
		/// Reads Unicode text; the returned handle belongs to the clipboard and is left alone here.
		/// </summary>
		public static string GetClipboardText()
		{
			//data will not to be freed (by document says to do. rather causes application crash)
			IntPtr hOldOwner = IntPtr.Zero;

			OpenClipboard(hOldOwner);
			IntPtr data = GetClipboardData((uint)ClipboardFormats.UnicodeText);
			// Marshal reads up to the terminating zero character.
			string returnText = Marshal.PtrToStringUni(data);
			CloseClipboard();

			return returnText;
		}

		public static bool IsClipboardTextAvailable()
		{
			// Tests only UnicodeText, the one format the getter reads.
			return IsClipboardFormatAvailable((uint)ClipboardFormats.UnicodeText);
		}

		#endregion public functions



		#region LocalAlloc

		[DllImport("coredll", EntryPoint = "LocalAlloc", SetLastError = true)]
		private static extern IntPtr LocalAllocCE(int uFlags, int uBytes);

		public enum MemoryAllocFlags : uint
		{
			Fixed = 0x0000,
			ZeroInit = 0x0040,
			LPtr = (ZeroInit | Fixed)
		}

		/// <summary>
		/// Allocates the specified number of bytes from the heap.
		/// </summary>
		/// <param name="uFlags">
		/// <para>A combination of one or more of the following values:</para>
		/// <para>Fixed (0) = Allocate fixed memory.</para>
		/// <para>ZeroInit (0x0040) = Initializes memory contents to zero.</para>
		/// <para>LPtr (Zero | Fixed) = Combines Zero and Fixed into one flag.</para>
		/// </param>
		/// <param name="uBytes">
		/// Number of bytes to allocate.
		/// </param>
		/// <returns>New Pointer to allocated memory.</returns>
		private static IntPtr LocalAlloc(MemoryAllocFlags uFlags, int uBytes)
		{
			return LocalAllocCE((int)uFlags, uBytes);
		}
		#endregion

		/// <summary>
		/// Copies the text into a zero-initialised local block of (length + 1) * 2 bytes; "abc"
		/// takes 8 bytes, the last two left zero as the terminator.
		/// </summary>
		private static IntPtr StringToPointer(string val)
		{
			if (val == null) return IntPtr.Zero;
			System.IntPtr globalLock;

			globalLock = ClipBoard.LocalAlloc(MemoryAllocFlags.ZeroInit,
						(val.Length + 1) * 2);

			// A zero handle from LocalAlloc means the allocation failed.
			if (globalLock == IntPtr.Zero) throw new OutOfMemoryException();

			// Copies Length characters only; the terminator comes from ZeroInit.
			System.Runtime.InteropServices.Marshal.Copy(val.ToCharArray(), 0, globalLock, val.Length);
			return globalLock;

		}
	}
}
