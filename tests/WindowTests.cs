using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CallSMSBlocker.Tests
{
	public class WindowTests : IDisposable
	{
		Form1 form;

		public WindowTests()
		{
			Device.Reset();
		}

		public void Dispose()
		{
			if (form != null && !form.IsDisposed) Device.Exit(form);
		}

		T Field<T>(string name) { return Device.Get<T>(form, name); }

		void Click(string handler) { Device.Invoke(form, handler, null, EventArgs.Empty); }

		[Fact]
		public void StartOpensTheWindowWithSettingsListsAndDeviceInfo()
		{
			Directory.CreateDirectory(Device.Lists);
			File.WriteAllText(Path.Combine(Device.Lists, "Friends.lst"), "Bob,555\n");
			Utility.RegSetting.SaveSetting(@"Ralbevan\CSB", "Options", "ActionMode", 3);
			Utility.RegSetting.SaveSetting(@"Ralbevan\CSB", "Lists", "Count", 1);
			Utility.RegSetting.SaveSetting(@"Ralbevan\CSB", "Lists", "Active1", "Friends");
			form = Device.OpenWindow();

			Assert.Equal(new[] { "Main", "Log", "Lists", "Info" }, Field<TabControl>("tabctrl").TabPages.Cast<TabPage>().Select(p => p.Text));
			Assert.Equal(new[] { "CSB", "Options", "?" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.Equal(3, Field<ComboBox>("cboActiveMode").SelectedIndex);
			Assert.True(Field<ListView>("lstLists").Items[0].Checked);
			Assert.Equal("1", Field<Label>("lblCounterActiveNumbers").Text);
			Assert.True(Device.Get<NotifyIconClient.NotifyIcon>(form, "notifyicon").Visible);
		}
	}
}
