// Stand-in for PocketOutlook, the device's contacts. They come from contacts.txt in the device's
// folder: a tab-separated text file, one contact a line under a header line that names the
// columns (FileAs, Categories and the Contact number properties). The device's folder is
// CSB_DEVICE_DIR, by default "device" beside the program.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace PocketOutlook
{
	public class POApplication : IDisposable
	{
		const int olFolderContacts = 10;
		ItemCollection m_Contacts;

		public static string DeviceFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("CSB_DEVICE_DIR");
				if (folder == null || folder.Length == 0)
				{
					folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device");
				}
				return folder;
			}
		}

		/// <summary>
		/// Reads the contacts file; a missing file is an empty address book.
		/// </summary>
		public void Logon()
		{
			ArrayList contacts = new ArrayList();
			string file = Path.Combine(DeviceFolder, "contacts.txt");
			if (File.Exists(file))
			{
				string[] lines = File.ReadAllLines(file, Encoding.UTF8);
				string[] columns = lines.Length > 0 ? lines[0].Split('\t') : new string[0];
				for (int i = 1; i < lines.Length; i++)
				{
					if (lines[i].Trim().Length == 0)
					{
						continue;
					}
					string[] values = lines[i].Split('\t');
					Hashtable fields = new Hashtable();
					for (int c = 0; c < columns.Length && c < values.Length; c++)
					{
						fields[columns[c].Trim()] = values[c].Trim();
					}
					contacts.Add(new Contact(fields));
				}
			}
			m_Contacts = new ItemCollection(contacts);
		}

		public void Logoff()
		{
			m_Contacts = null;
		}

		public void Dispose()
		{
			Logoff();
		}

		public Folder GetDefaultFolder(int folder)
		{
			// Any folder number but the contacts folder (10) throws in this stub, unlike Pocket
			// Outlook, which also opens other default folders such as the calendar and the tasks.
			if (folder != olFolderContacts)
			{
				throw new ArgumentException("Only the contacts folder is on the device");
			}
			if (m_Contacts == null)
			{
				throw new InvalidOperationException("Not logged on");
			}
			return new Folder(m_Contacts);
		}
	}

	public class Folder
	{
		ItemCollection m_Items;

		internal Folder(ItemCollection items)
		{
			m_Items = items;
		}

		public ItemCollection Items
		{
			get { return m_Items; }
		}
	}

	public class ItemCollection
	{
		ArrayList m_Items;

		internal ItemCollection(ArrayList items)
		{
			m_Items = items;
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		/// <summary>
		/// Items are counted from 1.
		/// </summary>
		public object Item(int index)
		{
			return m_Items[index - 1];
		}
	}

	public class Contact
	{
		Hashtable m_Fields;

		internal Contact(Hashtable fields)
		{
			m_Fields = fields;
		}

		string Field(string name)
		{
			string value = m_Fields[name] as string;
			return value == null ? "" : value;
		}

		public string FileAs { get { return Field("FileAs"); } }
		public string Categories { get { return Field("Categories"); } }
		public string HomeTelephoneNumber { get { return Field("HomeTelephoneNumber"); } }
		public string Home2TelephoneNumber { get { return Field("Home2TelephoneNumber"); } }
		public string HomeFaxNumber { get { return Field("HomeFaxNumber"); } }
		public string MobileTelephoneNumber { get { return Field("MobileTelephoneNumber"); } }
		public string RadioTelephoneNumber { get { return Field("RadioTelephoneNumber"); } }
		public string BusinessTelephoneNumber { get { return Field("BusinessTelephoneNumber"); } }
		public string Business2TelephoneNumber { get { return Field("Business2TelephoneNumber"); } }
		public string BusinessFaxNumber { get { return Field("BusinessFaxNumber"); } }
		public string CarTelephoneNumber { get { return Field("CarTelephoneNumber"); } }
		public string PagerNumber { get { return Field("PagerNumber"); } }
	}
}
