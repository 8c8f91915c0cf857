/*
 * Reads and writes application settings as values under \Software\AppName\Section of the
 * LocalMachine registry root. The int and bool readers call the string reader and parse the text
 * it returns, so a stored value must be text that Int32.Parse or Boolean.Parse accepts.
 */
using System;

namespace CallSMSBlocker.Utility
{
    public class RegSetting
    {
        public static int GetSetting(string AppName, string Section, string Key, int Default)
        {
            // The default is passed in as text, so when the key is absent the text "42" for a
            // default of 42 comes back and is parsed into the same number.
            String Setting = GetSetting(AppName, Section, Key, Default.ToString().ToLower());
            if (Setting == null) return Default;
            else return Int32.Parse(Setting);
        }
        public static bool GetSetting(string AppName, string Section, string Key, bool Default)
        {
            // For Default = true this passes "true"; if the key is absent that text comes back and
            // Boolean.Parse turns it back into true.
            String Setting = GetSetting(AppName, Section, Key, Default.ToString().ToLower());
            if (Setting == null) return Default;
            else return Boolean.Parse(Setting);
        }
        public static string GetSetting(string AppName, string Section, string Key, string Default)
        {
            Registry.RegistryKey rk;
            String regpath = @"\Software\";

            // For AppName "A" and Section "S" the key path becomes \Software\A\S.
            regpath += AppName + "\\" + Section;
            rk = Registry.Registry.LocalMachine.CreateSubKey(regpath);
            object Value = rk.GetValue(Key);
            rk.Close();
            if (Value == null)
                return Default;
            else return Value.ToString();
        }
        public static void SaveSetting(string AppName, string Section, string Key, Object Value)
        {
            Registry.RegistryKey rk;
            String regpath = @"\Software\";

            regpath += AppName + "\\" + Section;
            rk = Registry.Registry.LocalMachine.CreateSubKey(regpath);
            rk.SetValue(Key, Value);
            rk.Close();
        }
    }
}
