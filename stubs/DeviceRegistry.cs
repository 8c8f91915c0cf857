// Stand-in for the device's own registry values that the program reads: when the device starts
// (the program's first use of one of its parts), the ring volume that the phone keeps under
// HKEY_CURRENT_USER\ControlPanel\SoundCategories\Ring (InitVol) is written with a default if it
// is missing.
using System;
using Microsoft.Win32;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace DeviceStubs
{
	static class DeviceRegistry
	{
		const int DefaultRingVolume = 5;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Start()
		{
			using (RegistryKey ring = Registry.CurrentUser.CreateSubKey(@"ControlPanel\SoundCategories\Ring"))
			{
				if (ring.GetValue("InitVol") == null)
				{
					ring.SetValue("InitVol", DefaultRingVolume);
				}
			}
		}
	}
}
