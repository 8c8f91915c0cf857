// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the device's on-screen keyboard (SIP).
// The device's screen is 240x320, with the taskbar above and the menu bar below the working
// area; the panel covers the bottom of the working area while it is enabled.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		const int PanelHeight = 80;
		static readonly Rectangle WorkingArea = new Rectangle(0, 26, 240, 268);

		bool m_Enabled;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (EnabledChanged != null)
				{
					EnabledChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The working area above the panel while it is up, the whole working area while it is
		/// down.
		/// </summary>
		public Rectangle VisibleDesktop
		{
			get
			{
				Rectangle area = WorkingArea;
				if (m_Enabled)
				{
					area.Height -= PanelHeight;
				}
				return area;
			}
		}
	}
}
