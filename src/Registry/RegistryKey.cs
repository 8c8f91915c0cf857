using System;
using Win32 = Microsoft.Win32;

namespace Registry
{
	/// <summary>
	/// A registry key, handed on to Microsoft.Win32. Key paths may start with a backslash, as the
	/// device writes them ("\Software\..."); the platform registry takes them without it.
	/// </summary>
	public class RegistryKey
	{
		Win32.RegistryKey m_Key;

		internal RegistryKey(RootKeys root)
		{
			m_Key = Win32.RegistryKey.OpenBaseKey((Win32.RegistryHive)(int)root, Win32.RegistryView.Default);
		}

		RegistryKey(Win32.RegistryKey key)
		{
			m_Key = key;
		}

		/// <summary>
		/// Opens the subkey, creating it if absent.
		/// </summary>
		public RegistryKey CreateSubKey(string subkey)
		{
			return new RegistryKey(m_Key.CreateSubKey(subkey.TrimStart('\\')));
		}

		/// <summary>
		/// Returns null when the value is missing.
		/// </summary>
		public object GetValue(string name)
		{
			return m_Key.GetValue(name);
		}

		public void SetValue(string name, object value)
		{
			m_Key.SetValue(name, value);
		}

		public void Close()
		{
			m_Key.Close();
		}
	}
}
