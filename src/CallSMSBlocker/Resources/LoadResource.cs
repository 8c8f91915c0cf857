using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;

namespace CallSMSBlocker.Resources
{
	/// <summary>
	/// The program's texts in the chosen language. Each language is a "key=value" text file
	/// (Strings/&lt;culture&gt;.txt) embedded in the program; English until a language is set.
	/// </summary>
	public class LoadResource
	{
		static string m_Language;
		static Hashtable m_Strings;

		/// <summary>
		/// Setting a culture name loads its texts; a language that is not there throws and leaves
		/// the current one in place.
		/// </summary>
		public static string Language
		{
			get { return m_Language; }
			set
			{
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CallSMSBlocker.Resources.Strings." + value + ".txt");
				if (stream == null)
				{
					throw new ArgumentException("No texts for language " + value);
				}
				Hashtable strings = new Hashtable();
				using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
				{
					string line;
					while ((line = sr.ReadLine()) != null)
					{
						int i = line.IndexOf('=');
						if (i > 0)
						{
							strings[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\n", "\n");
						}
					}
				}
				m_Strings = strings;
				m_Language = value;
			}
		}

		/// <summary>
		/// Throws when the language has no text for the key.
		/// </summary>
		public static string GetString(string key)
		{
			if (m_Strings == null)
			{
				Language = "en";
			}
			string text = m_Strings[key] as string;
			if (text == null)
			{
				throw new ArgumentException("No text for " + key + " in language " + m_Language);
			}
			return text;
		}
	}
}
