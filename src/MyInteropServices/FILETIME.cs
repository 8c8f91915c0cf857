/*
 * Mirrors the native FILETIME layout and converts it to a UTC DateTime by joining the high and low
 * 32-bit halves. The low half is cast to uint so its sign bit does not spread over the high half.
 */
using System;
using System.Runtime.InteropServices;


namespace MyInteropServices
{
	[StructLayout(LayoutKind.Sequential)]
	public struct FILETIME
	{
		public int dwLowDateTime;
		public int dwHighDateTime;

		public DateTime ToDateTime()
		{
			return DateTime.FromFileTimeUtc(((long)dwHighDateTime << 32) | (uint)dwLowDateTime);
		}
	}
}
