/*
 * Tests that drive the window's three dialogs through their click handlers, with Device.Modal
 * answering each modal form through the given callbacks in turn. Every test starts from a reset
 * device holding one list file, Spam.lst. That file's second row has no comma, and its third row
 * quotes a name that contains one. Values that can only be read inside a dialog are copied into
 * locals in the callback and asserted after Modal returns. Dispose exits the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CallSMSBlocker.Tests
{
	/// <summary>
	/// The list editor, the contacts picker and the reply text, opened from the window.
	/// </summary>
	public class DialogTests : IDisposable
	{
		Form1 form;
		string listFile;
		System.Collections.Generic.List<string> messages;

		public DialogTests()
		{
			Device.Reset();
			Directory.CreateDirectory(Device.Lists);
			listFile = Path.Combine(Device.Lists, "Spam.lst");
			// The comma-less "Broken" row is skipped on load, so the editor opens with two rows.
			File.WriteAllLines(listFile, new[] { "Ann,111", "Broken", "\"Rossi, Mario\",222" });
			form = Device.OpenWindow();
		}

		public void Dispose()
		{
			Device.Exit(form);
		}

		/// <summary>
		/// Raises a dialog's handler by name with a null sender and empty arguments, as a click
		/// would.
		/// </summary>
		static void Click(Form dialog, string handler) { Device.Invoke(dialog, handler, null, EventArgs.Empty); }

		static string[] Rows(ListView view)
		{
			// Formats each row as name|number, e.g. "Ann|111", taking the number from the first
			// subitem.
			return view.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
		}

		void OpenEditor(params Action<Form>[] answers)
		{
			ListView lists = Device.Get<ListView>(form, "lstLists");
			// Tab 2 is selected and the list focused in a pumped message loop so that the first
			// list, Spam, becomes the focused item that ctxLstChange_Click acts on; the assert
			// guards that precondition.
			Device.Get<TabControl>(form, "tabctrl").SelectedIndex = 2;
			lists.Focus();
			Application.DoEvents();
			Assert.Equal("Spam", lists.FocusedItem.Text);
			// messages keeps the texts Device.Modal returns for this opening, later compared with
			// alert strings.
			messages = Device.Modal(() => Device.Invoke(form, "ctxLstChange_Click", null, EventArgs.Empty), answers);
		}

		[Fact]
		public void ListEditorEditsRowsAndOkWritesTheFileWhileCancelLeavesIt()
		{
			string[] loaded = null;
			OpenEditor(editor =>
			{
				ListView rows = Device.Get<ListView>(editor, "lstContacts");
				loaded = Rows(rows);
				Click(editor, "btnNew_Click");
				Device.Get<TextBox>(editor, "txtName").Text = " ";
				Device.Get<TextBox>(editor, "txtNumber").Text = "333";
				// Saving with a blank name shows AlertFill, the only message recorded; the next
				// save, with "Cid ", keeps number 333 and stores the name trimmed, as the file's
				// "Cid,333" shows.
				Click(editor, "btnSave_Click");
				Device.Get<TextBox>(editor, "txtName").Text = "Cid ";
				Click(editor, "btnSave_Click");
				rows.Focus();
				Application.DoEvents();
				// Row 0 is Ann, so the delete leaves Rossi and the new Cid row.
				rows.FocusedItem = rows.Items[0];
				Click(editor, "ctxDelete_Click");
				Click(editor, "btnOk_Click");
			});

			Assert.Equal(new[] { "Ann|111", "Rossi, Mario|222" }, loaded);
			Assert.Equal(new[] { Resources.LoadResource.GetString("frmList.AlertFill") }, messages);
			// OK writes the name containing a comma in quotes and leaves out both the deleted row
			// and the Broken row.
			Assert.Equal(new[] { "\"Rossi, Mario\",222", "Cid,333" }, File.ReadAllLines(listFile));

			OpenEditor(editor =>
			{
				Click(editor, "btnNew_Click");
				Device.Get<TextBox>(editor, "txtName").Text = "Dan";
				Device.Get<TextBox>(editor, "txtNumber").Text = "444";
				Click(editor, "btnSave_Click");
				// Cancel discards the added Dan row, so the file keeps its two earlier lines.
				Click(editor, "btnCancel_Click");
			});
			Assert.Equal(new[] { "\"Rossi, Mario\",222", "Cid,333" }, File.ReadAllLines(listFile));
		}

		[Fact]
		public void ContactsPickerListsEachNumberFiltersByCategoryAndAddsTheTickedRows()
		{
			// The tab-separated file gives Ann two picker rows, one for her mobile and one for her
			// pager number, and her categories "Friends, Work" are split at the comma.
			File.WriteAllText(Device.File("contacts.txt"),
				"FileAs\tCategories\tMobileTelephoneNumber\tHomeTelephoneNumber\tPagerNumber\n" +
				"Ann\tFriends, Work\t111\t\t999\n" +
				"Bo\tFamily\t555\t\t\n" +
				"Cy\tWork\t\t777\t\n");
			string[] all = null, ticked = null, work = null, stillTicked = null;
			object[] categories = null;
			string[] kept = null;
			OpenEditor(editor =>
			{
				ListView list = Device.Get<ListView>(editor, "lstContacts");
				// Bo,555 is added here, and Spam already has Ann,111; both rows open ticked in the
				// picker, while Ann,999 stays unticked.
				list.Items.Add(new ListViewItem(new[] { "Bo", "555" }));
				Device.Modal(() => Click(editor, "btnContacts_Click"), picker =>
				{
					ListView rows = Device.Get<ListView>(picker, "lstContacts");
					ComboBox category = Device.Get<ComboBox>(picker, "cboCategory");
					all = Rows(rows);
					ticked = rows.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text).ToArray();
					categories = category.Items.Cast<object>().ToArray();
					category.SelectedItem = "Work";
					work = Rows(rows);
					// Select all ticks only the rows Work shows; going back to the empty category
					// shows every row with those ticks kept, plus Bo's.
					Click(picker, "ctxmnuSelectAll_Click");
					category.SelectedItem = "";
					stillTicked = rows.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.SubItems[1].Text).ToArray();
					category.SelectedItem = "Family";
					// OK is pressed while Family filters the view, yet kept gets every ticked row,
					// and rows already in the editor (Ann|111, Bo|555) are not added twice.
					Click(picker, "btnOk_Click");
				});
				kept = Rows(list);
				// Cancel leaves Spam.lst as it was.
				Click(editor, "btnCancel_Click");
			});
			Assert.Equal(new[] { "Ann|111", "Ann|999", "Bo|555", "Cy|777" }, all);
			Assert.Equal(new[] { "Ann", "Bo" }, ticked);
			Assert.Equal(new object[] { "", "Friends", "Work", "Family" }, categories);
			Assert.Equal(new[] { "Ann|111", "Ann|999", "Cy|777" }, work);
			Assert.Equal(new[] { "111", "999", "555", "777" }, stillTicked);
			Assert.Equal(new[] { "Ann|111", "Rossi, Mario|222", "Bo|555", "Ann|999", "Cy|777" }, kept);
		}

		[Fact]
		public void ReplyTextRefusesABlankTextAndIsKeptAcrossRestarts()
		{
			string counted = null;
			var shown = Device.Modal(() => Device.Invoke(form, "mnuOptionReply_Click", null, EventArgs.Empty), dialog =>
			{
				TextBox text = Device.Get<TextBox>(dialog, "txtReply");
				// A text of only spaces is refused with AlertTextReply, and the dialog stays open
				// for the second try.
				text.Text = "   ";
				Click(dialog, "btnOk_Click");
				text.Text = "Call me later";
				// lblChars counts characters: "Call me later" has 13.
				counted = Device.Get<Label>(dialog, "lblChars").Text;
				Click(dialog, "btnOk_Click");
			});

			Assert.Equal(new[] { Resources.LoadResource.GetString("AlertTextReply") }, shown);
			Assert.Equal("13", counted);
			Assert.Equal("Call me later", Filter.SMSHelper.ReplyText);
			Device.Exit(form);
			// The static is cleared before reopening, so the text can only come back from stored
			// settings.
			Filter.SMSHelper.ReplyText = "";
			form = Device.OpenWindow();
			Assert.Equal("Call me later", Filter.SMSHelper.ReplyText);
		}
	}
}
