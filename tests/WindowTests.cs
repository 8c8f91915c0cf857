/*
 * Tests that open Form1 on the test device and drive it through its handlers, fields and menus.
 * They check what the window shows, what it stores under the Ralbevan\CSB settings and which
 * device files it writes. Device.Reset in the constructor clears state left by earlier tests, and
 * Restart exits and reopens the window to show what is kept across runs. Parallel runs are turned
 * off for the whole assembly because all test classes share Device state, stored settings and the
 * static language.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CallSMSBlocker.Tests
{
	public class WindowTests : IDisposable
	{
		const string App = @"Ralbevan\CSB";
		Form1 form;

		public WindowTests()
		{
			Device.Reset();
		}

		public void Dispose()
		{
			// form is still null in tests that open no window, and is already disposed after the
			// tray's Exit item, so both cases are skipped.
			if (form != null && !form.IsDisposed) Device.Exit(form);
		}

		T Field<T>(string name) { return Device.Get<T>(form, name); }

		void Click(string handler) { Device.Invoke(form, handler, null, EventArgs.Empty); }

		void Restart()
		{
			Device.Exit(form);
			form = Device.OpenWindow();
		}

		static void WriteList(string name, params string[] rows)
		{
			Directory.CreateDirectory(Device.Lists);
			// A list is a file named after it with the .lst extension, holding one CSV row per
			// line.
			File.WriteAllLines(Path.Combine(Device.Lists, name + ".lst"), rows);
		}

		[Fact]
		public void StartOpensTheWindowWithSettingsListsAndTrayIcon()
		{
			WriteList("Friends", "Bob,555");
			// These settings are saved before opening; they should return as mode index 3 with
			// Friends ticked, one active number, and hidden numbers rejected by the call filter.
			Utility.RegSetting.SaveSetting(App, "Options", "ActionMode", 3);
			Utility.RegSetting.SaveSetting(App, "Lists", "Count", 1);
			Utility.RegSetting.SaveSetting(App, "Lists", "Active1", "Friends");
			Utility.RegSetting.SaveSetting(App, "Options", "HiddenNumbers", true);
			form = Device.OpenWindow();

			Assert.Equal(new[] { "Main", "Log", "Lists", "Info" }, Field<TabControl>("tabctrl").TabPages.Cast<TabPage>().Select(p => p.Text));
			Assert.Equal(new[] { "CSB", "Options", "?" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.Equal(3, Field<ComboBox>("cboActiveMode").SelectedIndex);
			Assert.True(Field<ListView>("lstLists").Items[0].Checked);
			Assert.Equal("1", Field<Label>("lblCounterActiveNumbers").Text);
			Assert.True(Field<CheckBox>("chkUnknowCaller").Checked);
			Assert.True(Device.Get<Filter.CallFilter>(form, "cCallMgr").RejectUnknowCaller);
			Assert.True(Device.Get<NotifyIconClient.NotifyIcon>(form, "notifyicon").Visible);

			Field<ComboBox>("cboActiveMode").SelectedIndex = 1;
			// Mode index 1 hides the hidden-numbers box and clears its tick.
			Assert.False(Field<CheckBox>("chkUnknowCaller").Visible);
			Assert.False(Field<CheckBox>("chkUnknowCaller").Checked);
		}

		[Fact]
		public void OperatingModeTakesActiveNumbersFromTickedListsOrContacts()
		{
			// In list A, "+39 333-1234567" strips to 3331234567, "0611" strips to 611 and the
			// comma-less "Broken" row is skipped, so ticking A counts 2.
			WriteList("A", "Ann,+39 333-1234567", "Broken", "Al,0611");
			WriteList("B", "Bo,777");
			File.WriteAllText(Device.File("contacts.txt"), "FileAs\tMobileTelephoneNumber\tHomeTelephoneNumber\nRossi\t111\t222\nVerdi\t\t333\n");
			form = Device.OpenWindow();
			ListView lists = Field<ListView>("lstLists");
			ListViewItem a = lists.Items.Cast<ListViewItem>().Single(i => i.Text == "A");
			ListViewItem b = lists.Items.Cast<ListViewItem>().Single(i => i.Text == "B");
			Label count = Field<Label>("lblCounterActiveNumbers");
			Field<ComboBox>("cboActiveMode").SelectedIndex = 3;

			a.Checked = true;
			Assert.Equal("2", count.Text);
			Assert.Equal(new[] { "3331234567", "611" }, Device.Get<Filter.CallFilter>(form, "cCallMgr").ListNumbers);
			b.Checked = true;
			Assert.Equal("3", count.Text);
			a.Checked = false;
			// After A is unticked, the SMS filter also holds only B's single number.
			Assert.Equal(new[] { "777" }, Device.Get<Filter.SMSFilter>(form, "cSMSMgr").ListNumbers);

			// Mode index 4 takes numbers from contacts.txt instead: Rossi gives 222 then 111, and
			// Verdi gives 333. List ticks are cleared and the filters switch to
			// AcceptOnlyContacts.
			Field<ComboBox>("cboActiveMode").SelectedIndex = 4;
			Assert.Equal("3", count.Text);
			Assert.Equal(new[] { "222", "111", "333" }, Device.Get<Filter.CallFilter>(form, "cCallMgr").ListNumbers);
			Assert.False(b.Checked);
			Assert.Equal(Filter.eActionMode.AcceptOnlyContacts, Device.Get<Filter.SMSFilter>(form, "cSMSMgr").ActionMode);
		}

		[Fact]
		public void MoreThanTenActiveNumbersWarnAndTenAreKept()
		{
			WriteList("Many", Enumerable.Range(1, 12).Select(i => "N" + i + "," + (100 + i)).ToArray());
			form = Device.OpenWindow();
			Field<ComboBox>("cboActiveMode").SelectedIndex = 2;

			// Ticking the twelve-number list in mode 2 shows one warning and keeps only ten
			// numbers.
			var messages = Device.Modal(() => Field<ListView>("lstLists").Items[0].Checked = true);

			Assert.Contains(Resources.LoadResource.GetString("Form1.AlertActiveNumbers"), messages.Single());
			Assert.Equal("10", Field<Label>("lblCounterActiveNumbers").Text);
			Assert.Equal(10, Device.Get<Filter.CallFilter>(form, "cCallMgr").ListNumbers.Length);
		}

		[Fact]
		public void NumbersAreStrippedOfCountryCodeLeadingZerosAndPunctuation()
		{
			// GetUninitializedObject makes a Form1 without running its constructor, so
			// AddStripNumber is checked with no window open.
			object window = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Form1));
			var numbers = new System.Collections.ArrayList();
			foreach (string n in new[] { "+393331234567", "+12125551234", "0 12-34", "--" })
			{
				Device.Invoke(window, "AddStripNumber", numbers, n);
			}
			// The +39 and +1 prefixes are removed, "0 12-34" loses its punctuation and leading
			// zero to give 1234, and "--", which has no digits, adds nothing.
			Assert.Equal(new object[] { "3331234567", "2125551234", "1234" }, numbers.ToArray());
		}

		[Fact]
		public void ListsTabAddsListsUpToTwoAndDeletesThem()
		{
			form = Device.OpenWindow();
			TextBox name = Field<TextBox>("txtNumber");
			ListView lists = Field<ListView>("lstLists");

			// On the Lists tab, txtNumber holds the new list's name; a blank name adds nothing.
			name.Text = "  ";
			Click("btnAdd_Click");
			name.Text = "Work";
			Click("btnAdd_Click");
			File.WriteAllText(Path.Combine(Device.Lists, "Work.lst"), "Bob,555\n");
			name.Text = "Work";
			// Adding Work a second time leaves its existing file content untouched.
			Click("btnAdd_Click");
			Assert.Equal("Bob,555\n", File.ReadAllText(Path.Combine(Device.Lists, "Work.lst")));
			name.Text = "Home";
			Click("btnAdd_Click");
			name.Text = "Third";
			// A third list is refused with AlertAddList, and no file is created for it.
			var messages = Device.Modal(() => Click("btnAdd_Click"));

			Assert.Equal(new[] { "Work", "Home" }, lists.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal(Resources.LoadResource.GetString("Form1.AlertAddList"), messages.Single());
			Assert.True(File.Exists(Path.Combine(Device.Lists, "Work.lst")));
			Assert.False(File.Exists(Path.Combine(Device.Lists, "Third.lst")));

			Field<TabControl>("tabctrl").SelectedIndex = 2;
			lists.Focus();
			Application.DoEvents();
			ListViewItem focused = lists.FocusedItem;
			// Delete acts on the focused list and removes both its row and its .lst file.
			Click("ctxLstDelete_Click");
			Assert.Equal(new[] { "Work", "Home" }.Where(n => n != focused.Text), lists.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.False(File.Exists(Path.Combine(Device.Lists, focused.Text + ".lst")));
		}

		[Fact]
		public void LanguageChangesEveryTextAndIsKeptAcrossRestarts()
		{
			form = Device.OpenWindow();
			// mnuLang_Click takes the language from the menu item passed as sender, retranslates
			// tabs, combo items and the tray menu, and moves the check mark.
			Device.Invoke(form, "mnuLang_Click", Field<MenuItem>("mnuLangde"), EventArgs.Empty);

			Assert.Equal("de", Resources.LoadResource.Language);
			Assert.Equal(Resources.LoadResource.GetString("Form1.tabctrl.tabMain"), Field<TabControl>("tabctrl").TabPages[0].Text);
			Assert.NotEqual("Main", Field<TabControl>("tabctrl").TabPages[0].Text);
			Assert.Equal(Resources.LoadResource.GetString("Mode3"), Field<ComboBox>("cboActiveMode").Items[3]);
			Assert.Equal(Resources.LoadResource.GetString("Form1.ctxTrayExit"), Field<MenuItem>("ctxTrayExit").Text);
			Assert.True(Field<MenuItem>("mnuLangde").Checked);
			Assert.False(Field<MenuItem>("mnuLangen").Checked);

			Device.Invoke(form, "mnuLang_Click", Field<MenuItem>("mnuLangCHS"), EventArgs.Empty);
			// The choice is stored, so after the restart zh-CHS is active and its item is checked.
			Restart();

			Assert.Equal("zh-CHS", Resources.LoadResource.Language);
			Assert.True(Field<MenuItem>("mnuLangCHS").Checked);
			Assert.Equal(Resources.LoadResource.GetString("Form1.tabctrl.tabLog"), Field<TabControl>("tabctrl").TabPages[1].Text);
		}

		[Fact]
		public void StartMinimizedIsKeptAndSendsTheWindowBack()
		{
			form = Device.OpenWindow();
			Click("mnuOptionMin_Click");
			Restart();

			Assert.True(Field<MenuItem>("mnuOptionMin").Checked);
			// foreground.txt reading Desktop shows the window was sent back at start.
			Assert.Equal("Desktop", File.ReadAllText(Device.File("foreground.txt")).Trim());
		}

		[Fact]
		public void AutoStartupCreatesAndRemovesTheStartupShortcut()
		{
			string shortcut = Device.File("Windows/StartUp/CallSMSBlocker.lnk");
			form = Device.OpenWindow();
			Assert.False(Field<MenuItem>("mnuOptionSR").Checked);

			Click("mnuOptionSR_Click");
			Assert.True(File.Exists(shortcut));
			// The shortcut's text ends with the quoted path of CallSMSBlocker.exe.
			Assert.EndsWith("CallSMSBlocker.exe\"", File.ReadAllText(shortcut));
			Restart();
			Assert.True(Field<MenuItem>("mnuOptionSR").Checked);

			Click("mnuOptionSR_Click");
			Assert.False(File.Exists(shortcut));
		}

		[Fact]
		public void ClearLogsEmptiesBothLogsAndCounters()
		{
			form = Device.OpenWindow();
			// Invoking the blocked-SMS handler adds one SMS log row, as the filter's event would.
			Device.Invoke(form, "cSMSMgr_SMSBlocked", "hello", "555");
			Field<ListView>("lstCallLog").Items.Add("call");
			Field<Label>("lblCounterCall").Text = "1";

			Click("mnuOptionLogClear_Click");

			Assert.Equal(0, Field<ListView>("lstSMSLog").Items.Count);
			Assert.Equal(0, Field<ListView>("lstCallLog").Items.Count);
			Assert.Equal("0", Field<Label>("lblCounterSMS").Text);
			Assert.Equal("0", Field<Label>("lblCounterCall").Text);
		}

		[Fact]
		public void CloseBoxKeepsTheProgramAndExitSavesAndStopsTheFilters()
		{
			form = Device.OpenWindow();
			Assert.True(File.Exists(Device.File("sms/rule/registered")));
			Field<ComboBox>("cboActiveMode").SelectedIndex = 1;
			Field<ComboBox>("cboResponseCall").SelectedIndex = 2;

			// The close box does not end the program; only the later Exit removes the SMS rule
			// file.
			form.Close();
			Assert.False(form.IsDisposed);

			Click("mnuFileMinimize_Click");
			// Minimize from the menu already saves the mode, before any exit.
			Assert.Equal(1, Utility.RegSetting.GetSetting(App, "Options", "ActionMode", 0));
			Assert.Equal("Desktop", File.ReadAllText(Device.File("foreground.txt")).Trim());

			Field<ComboBox>("cboResponseSMS").SelectedIndex = 3;
			Field<CheckBox>("chkEnabledCallFilter").Checked = false;
			Device.Exit(form);

			// Exit removes the SMS rule registration and saves the SMS action and the call filter
			// switch; the reopened window restores both and leaves its call filter stopped.
			Assert.False(File.Exists(Device.File("sms/rule/registered")));
			Assert.Equal(3, Utility.RegSetting.GetSetting(App, "SMSFilter", "Action", 0));
			Assert.False(Utility.RegSetting.GetSetting(App, "CallFilter", "Enable", true));
			form = Device.OpenWindow();
			Assert.Equal(2, Field<ComboBox>("cboResponseCall").SelectedIndex);
			Assert.False(Field<CheckBox>("chkEnabledCallFilter").Checked);
			Assert.False(Device.Get<Filter.CallFilter>(form, "cCallMgr").Status);
		}

		[Fact]
		public void AboutShowsNameVersionAndDeveloper()
		{
			form = Device.OpenWindow();
			// About shows a single message holding the product name, "v." plus the assembly
			// version, and the developer line.
			string about = Device.Modal(() => Click("mnuAbout_Click")).Single();
			Assert.StartsWith("Call SMS Blocker", about);
			Assert.Contains("v." + typeof(Form1).Assembly.GetName().Version, about);
			Assert.Contains(Resources.LoadResource.GetString("Form1.DevelopedBy"), about);
		}

		[Fact]
		public void InfoTabShowsTheDeviceDescription()
		{
			// device.txt holds Key=Value lines, and each value appears in its own Info label.
			File.WriteAllText(Device.File("device.txt"), "Manufacturer=Acme\nModel=P1\nRevision=2.1\nIMEI=350001\nSubscriberNumber=+39555\nOperator=TestNet\nSystemType=UMTS\n");
			form = Device.OpenWindow();

			Assert.Equal(new[] { "TestNet", "Acme", "P1", "2.1", "350001", "+39555", "UMTS" },
				new[] { "txtOperator", "txtManufacturer", "txtModel", "txtRevision", "txtSerNo", "txtSubNo", "txtSysType" }.Select(n => Field<Label>(n).Text));
		}

		[Fact]
		public void TrayIconCarriesTheModesShowAndExitAndATapBringsTheWindowFront()
		{
			form = Device.OpenWindow();
			// The inner WinForms icon is read through the private m_Icon field, since only that
			// object carries the tray menu.
			var tray = Device.Get<System.Windows.Forms.NotifyIcon>(Device.Get<NotifyIconClient.NotifyIcon>(form, "notifyicon"), "m_Icon");
			Assert.Same(Field<ContextMenu>("ctxTray"), tray.ContextMenu);

			// Tray item 3 sets operating mode index 3.
			tray.ContextMenu.MenuItems[3].PerformClick();
			Assert.Equal(3, Field<ComboBox>("cboActiveMode").SelectedIndex);

			Field<TabControl>("tabctrl").SelectedIndex = 2;
			// NotifyIcon has no public way to raise MouseDown, so its non-public OnMouseDown is
			// invoked with a left-button tap.
			typeof(System.Windows.Forms.NotifyIcon).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
			// The tap brings the window to the front, recorded by its title in foreground.txt, and
			// returns to tab 0.
			Assert.Equal(form.Text, File.ReadAllText(Device.File("foreground.txt")).Trim());
			Assert.Equal(0, Field<TabControl>("tabctrl").SelectedIndex);

			// Tray item 7 exits: the window ends up disposed or flagged with m_ExitToApp, and the
			// SMS rule file is removed.
			tray.ContextMenu.MenuItems[7].PerformClick();
			Assert.True(form.IsDisposed || Field<bool>("m_ExitToApp"));
			Assert.False(File.Exists(Device.File("sms/rule/registered")));
		}

		[Fact]
		public void ClipboardMenuCopiesFromTheListNameToTheEditorsNumber()
		{
			form = Device.OpenWindow();
			TextBox name = Field<TextBox>("txtNumber");
			ContextMenu menu = name.ContextMenu;
			name.Text = "+39 06 1234";
			// TextBox_GotFocus ties the shared clipboard menu to the focused text box.
			Device.Invoke(form, "TextBox_GotFocus", name, EventArgs.Empty);
			menu.MenuItems[4].PerformClick();
			// OnPopup is invoked directly because the menu is never shown; it sets which items are
			// enabled.
			Device.Invoke(menu, "OnPopup", EventArgs.Empty);
			Assert.True(menu.MenuItems[0].Enabled);
			// After item 4, the popup enables item 0, and clicking item 0 puts the name on the
			// clipboard that the editor pastes below.
			menu.MenuItems[0].PerformClick();

			using (var editor = new frmList())
			{
				TextBox number = Device.Get<TextBox>(editor, "txtNumber");
				Device.Invoke(editor, "TextBox_GotFocus", number, EventArgs.Empty);
				Device.Invoke(number.ContextMenu, "OnPopup", EventArgs.Empty);
				// In the editor's empty number box, item 0 is disabled while item 2 is enabled,
				// and item 2 pastes the copied name.
				Assert.False(number.ContextMenu.MenuItems[0].Enabled);
				Assert.True(number.ContextMenu.MenuItems[2].Enabled);
				number.ContextMenu.MenuItems[2].PerformClick();
				Assert.Equal("+39 06 1234", number.Text);
			}
		}

		[Fact]
		public void InputPanelKeepsTheListsViewAndTheEditorRowsAboveIt()
		{
			form = Device.OpenWindow();
			var panel = Field<Microsoft.WindowsCE.Forms.InputPanel>("SIP");
			ListView lists = Field<ListView>("lstLists");
			Field<TabControl>("tabctrl").SelectedIndex = 2;

			Device.Invoke(form, "TextBox_GotFocus", Field<TextBox>("txtNumber"), EventArgs.Empty);
			// While the input panel is up, the lists view ends 5 pixels above the visible desktop;
			// losing focus restores its height to 192.
			Assert.Equal(panel.VisibleDesktop.Height - 5, lists.Bottom);
			Device.Invoke(form, "TextBox_LostFocus", Field<TextBox>("txtNumber"), EventArgs.Empty);
			Assert.Equal(192, lists.Height);

			using (var editor = new frmList())
			{
				var editorPanel = Device.Get<Microsoft.WindowsCE.Forms.InputPanel>(editor, "SIP");
				Device.Invoke(editor, "TextBox_GotFocus", Device.Get<TextBox>(editor, "txtName"), EventArgs.Empty);
				// The editor moves its rows up so that lblNumber ends 5 pixels above the panel and
				// txtName takes lblName's place.
				Assert.Equal(editorPanel.VisibleDesktop.Height - 5, Device.Get<Label>(editor, "lblNumber").Bottom);
				Assert.Equal(Device.Get<Label>(editor, "lblName").Top, Device.Get<TextBox>(editor, "txtName").Top);
			}
		}
	}
}
