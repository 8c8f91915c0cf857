// Stand-in for NotifyIconClient.NotifyIcon, the device's tray icon; hands on to
// System.Windows.Forms.NotifyIcon with the program's icon.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NotifyIconClient
{
	public class NotifyIcon
	{
		System.Windows.Forms.NotifyIcon m_Icon = new System.Windows.Forms.NotifyIcon();

		public NotifyIcon()
		{
			Icon icon = null;
			try
			{
				icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
			}
			catch
			{
			}
			m_Icon.Icon = icon != null ? icon : SystemIcons.Application;
			m_Icon.Text = "Call SMS Blocker";
		}

		public bool Visible
		{
			get { return m_Icon.Visible; }
			set { m_Icon.Visible = value; }
		}

		public ContextMenu ContextMenu
		{
			get { return m_Icon.ContextMenu; }
			set { m_Icon.ContextMenu = value; }
		}

		public event MouseEventHandler MouseDown
		{
			add { m_Icon.MouseDown += value; }
			remove { m_Icon.MouseDown -= value; }
		}
	}
}
