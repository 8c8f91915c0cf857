using System;
using System.Reflection;
using System.Text;

namespace TapiInterface.Tapi
{
	/// <summary>
	/// A TAPI structure of variable size, kept in a byte buffer. Its fixed part is the public
	/// 32-bit fields of the derived class, in declaration order; Store writes them into the buffer
	/// before a TAPI call and Load reads them back after it. The variable parts (strings) follow
	/// the fixed part and are found by their offset and size fields.
	/// </summary>
	public abstract class TapiStruct
	{
		byte[] m_Data;

		protected TapiStruct(int size)
		{
			m_Data = new byte[size];
		}

		public byte[] Data
		{
			get { return m_Data; }
		}

		FieldInfo[] Fields()
		{
			FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			Array.Sort(fields, delegate(FieldInfo a, FieldInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
			return fields;
		}

		public void Store()
		{
			FieldInfo[] fields = Fields();
			for (int i = 0; i < fields.Length; i++)
			{
				BitConverter.GetBytes(Convert.ToInt32(fields[i].GetValue(this))).CopyTo(m_Data, i * 4);
			}
		}

		public void Load()
		{
			FieldInfo[] fields = Fields();
			for (int i = 0; i < fields.Length; i++)
			{
				int value = BitConverter.ToInt32(m_Data, i * 4);
				if (fields[i].FieldType.IsEnum)
				{
					fields[i].SetValue(this, Enum.ToObject(fields[i].FieldType, value));
				}
				else
				{
					fields[i].SetValue(this, value);
				}
			}
		}

		/// <summary>
		/// The UTF-16 string of size bytes at offset; empty when absent or outside the buffer.
		/// </summary>
		protected string GetString(int offset, int size)
		{
			if (size <= 0 || offset <= 0 || offset + size > m_Data.Length)
			{
				return "";
			}
			return Encoding.Unicode.GetString(m_Data, offset, size).TrimEnd('\0');
		}
	}
}
