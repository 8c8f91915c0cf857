/*
 * Tests that feed rings and SMS through Device.Command and check the files the device writes
 * (calls/log.txt, sms/sent.txt, sms/inbox.txt) as well as the window's logs and counters. Each
 * test starts with Spam.lst holding John's number, ticked as the active list, and operating mode
 * index 3, under which that number is blocked. Filter results can land after the command returns,
 * so most checks poll with Device.WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CallSMSBlocker.Tests
{
	/// <summary>
	/// Calls and SMS that reach the stand-in device while the window runs.
	/// </summary>
	public class FilterTests : IDisposable
	{
		Form1 form;

		public FilterTests()
		{
			Device.Reset();
			Directory.CreateDirectory(Device.Lists);
			File.WriteAllLines(Path.Combine(Device.Lists, "Spam.lst"), new[] { "John,+12125551234" });
			form = Device.OpenWindow();
			Field<ListView>("lstLists").Items[0].Checked = true;
			Field<ComboBox>("cboActiveMode").SelectedIndex = 3;
		}

		public void Dispose()
		{
			Device.Exit(form);
		}

		T Field<T>(string name) { return Device.Get<T>(form, name); }

		static string Read(string relative)
		{
			string path = Device.File(relative);
			// A file not yet written reads as empty, so a Contains poll keeps waiting instead of
			// throwing.
			return File.Exists(path) ? File.ReadAllText(path) : "";
		}

		static void WaitForCallLog(string text)
		{
			// Fails after 20 seconds, with the log's current text in the failure message.
			Assert.True(Device.WaitFor(() => Read("calls/log.txt").Contains(text), 20), "call log: " + Read("calls/log.txt"));
		}

		[Fact]
		public void CallFromAListedNumberIsDroppedAndLoggedOthersAreHandedOn()
		{
			Device.Command("ring", "+12125551234", "John");
			// Each call log line holds the number, the caller name and the outcome, separated by
			// tabs.
			WaitForCallLog("+12125551234\tJohn\tdropped");
			ListView log = Field<ListView>("lstCallLog");
			Assert.True(Device.WaitFor(() => log.Items.Count == 1, 5));
			// The window shows the caller as the name, then the number in angle brackets.
			Assert.Equal("John <+12125551234>", log.Items[0].SubItems[1].Text);
			Assert.Equal("1", Field<Label>("lblCounterCall").Text);

			// Three seconds after a call ends the filter opens the line anew.
			Device.WaitFor(() => false, 4);
			Device.Command("ring", "+13105551234", "Ann");
			WaitForCallLog("+13105551234\tAnn\thanded to the phone application");
			// A handed-on call is not added to the window's call log.
			Assert.Equal(1, log.Items.Count);
		}

		[Fact]
		public void ReplyWithSmsDropsTheCallAndSendsTheReplyText()
		{
			// Response index 2 drops the call and texts the reply, here "Don't disturb", to the
			// caller; sent.txt holds the number and text separated by a tab.
			Field<ComboBox>("cboResponseCall").SelectedIndex = 2;
			Device.Command("ring", "+12125551234", "John");
			WaitForCallLog("dropped");
			Assert.Contains("+12125551234\tDon't disturb", Read("sms/sent.txt"));
		}

		/// <summary>
		/// The device's ring volume.
		/// </summary>
		static int RingVolume
		{
			// CreateSubKey opens the key or creates it; reading needs InitVol to exist, because
			// casting a missing value to int throws, so the test writes it first.
			get { using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"ControlPanel\SoundCategories\Ring")) return (int)key.GetValue("InitVol"); }
			set { using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"ControlPanel\SoundCategories\Ring")) key.SetValue("InitVol", value); }
		}

		[Fact]
		public void MuteSilencesTheRingingCallUntilItEndsAndListsIt()
		{
			RingVolume = 4;
			// Response index 1 sets the ring volume to 0 while the call rings and restores the
			// saved 4 once the caller gives up.
			Field<ComboBox>("cboResponseCall").SelectedIndex = 1;
			Device.Command("ring", "+12125551234", "John");
			Assert.True(Device.WaitFor(() => Field<ListView>("lstCallLog").Items.Count == 1, 10));
			Assert.Equal(0, RingVolume);
			WaitForCallLog("rang until the caller gave up");
			Assert.True(Device.WaitFor(() => RingVolume == 4, 10));
		}

		[Fact]
		public void HiddenNumbersAreRejectedByBothFilters()
		{
			Field<CheckBox>("chkUnknowCaller").Checked = true;
			// A ring with no arguments comes from a hidden number, logged with an empty name.
			Device.Command("ring");
			WaitForCallLog("(hidden)\t\tdropped");
			// With a single argument the SMS has no sender; it is logged as blocked and never
			// reaches the inbox.
			Device.Command("deliver-sms", "who am I");
			Assert.True(Device.WaitFor(() => Field<ListView>("lstSMSLog").Items.Count == 1, 10));
			Assert.Equal("", Read("sms/inbox.txt"));
		}

		[Fact]
		public void SmsFromAListedNumberIsBlockedLoggedAndAnswered()
		{
			// SMS response index 3 logs the blocked message, counts it and sends the reply text to
			// the sender.
			Field<ComboBox>("cboResponseSMS").SelectedIndex = 3;
			Device.Command("deliver-sms", "+12125551234", "Buy now");
			ListView log = Field<ListView>("lstSMSLog");
			Assert.True(Device.WaitFor(() => log.Items.Count == 1, 10));
			Assert.Equal("+12125551234", log.Items[0].SubItems[1].Text);
			Assert.Equal("1", Field<Label>("lblCounterSMS").Text);
			Assert.True(Device.WaitFor(() => Read("sms/sent.txt").Contains("+12125551234\tDon't disturb"), 5));

			Device.Command("deliver-sms", "+13105551234", "Hello");
			// There is no wait here: a message from an unlisted number is expected in the inbox as
			// soon as the command returns.
			Assert.Contains("+13105551234\tHello", Read("sms/inbox.txt"));
			Assert.DoesNotContain("Buy now", Read("sms/inbox.txt"));
		}
	}
}
