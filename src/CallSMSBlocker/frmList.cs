/*
 * Edits a list of name-and-number pairs kept in a text file, one CSV row per entry. sListPath must
 * be set before the form loads: frmList_Load titles the form with its file name, LoadList fills
 * the two-column ListView from it, and OK rewrites it through SaveList while Cancel writes
 * nothing. SwitchView flips between the list and an entry editor, and changeitem tells
 * btnSave_Click whether to update the focused row or append one. Both text boxes share a clipboard
 * menu that acts on tmpTxtBox, the focused box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using CallSMSBlocker.Utility;

namespace CallSMSBlocker
{
	public class frmList : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblListName;
		private System.Windows.Forms.ListView lstContacts;
		private System.Windows.Forms.ContextMenu ctxLstContacts;
		private System.Windows.Forms.ColumnHeader name;
		private System.Windows.Forms.ColumnHeader number;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnContacts;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.MenuItem ctxDelete;
		private System.Windows.Forms.MenuItem ctxChange;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancelNew;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtNumber;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblNumber;

		/// <summary>
		/// Full path of the list file, read by frmList_Load, LoadList and SaveList; the form never
		/// sets it itself.
		/// </summary>
		public string sListPath;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private Microsoft.WindowsCE.Forms.InputPanel SIP;
		private System.Windows.Forms.ContextMenu mnuPop;
		private System.Windows.Forms.MenuItem mnuPopCopy;
		private System.Windows.Forms.MenuItem mnuPopCut;
		private System.Windows.Forms.MenuItem mnuPopPaste;
		private System.Windows.Forms.MenuItem mnuPopSelectAll;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// False while adding and true while changing an existing row; set by btnNew_Click and
		/// ctxChange_Click, read by btnSave_Click.
		/// </summary>
		private bool changeitem = false;
		public frmList()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// One menu serves both boxes, and its handlers act on tmpTxtBox rather than on the
			// control the menu opened from.
			this.txtName.ContextMenu = this.mnuPop;
			this.txtNumber.ContextMenu = this.mnuPop;
			// Runs after InitializeComponent, so the localized strings replace the designer texts.
			LoadResources();
		}

		/// <summary>
		/// The text box that has focus, or null. Set in TextBox_GotFocus and cleared in
		/// TextBox_LostFocus; each clipboard item handler returns early while it is null.
		/// </summary>
		private System.Windows.Forms.TextBox tmpTxtBox = null; 

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lstContacts = new System.Windows.Forms.ListView();
			this.name = new System.Windows.Forms.ColumnHeader();
			this.number = new System.Windows.Forms.ColumnHeader();
			this.ctxLstContacts = new System.Windows.Forms.ContextMenu();
			this.ctxChange = new System.Windows.Forms.MenuItem();
			this.ctxDelete = new System.Windows.Forms.MenuItem();
			this.lblListName = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnContacts = new System.Windows.Forms.Button();
			this.btnNew = new System.Windows.Forms.Button();
			this.lblName = new System.Windows.Forms.Label();
			this.lblNumber = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtNumber = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancelNew = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mnuPop = new System.Windows.Forms.ContextMenu();
			this.mnuPopCopy = new System.Windows.Forms.MenuItem();
			this.mnuPopCut = new System.Windows.Forms.MenuItem();
			this.mnuPopPaste = new System.Windows.Forms.MenuItem();
			this.mnuPopSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			// 
			// lstContacts
			// 
			this.lstContacts.Columns.Add(this.name);
			this.lstContacts.Columns.Add(this.number);
			this.lstContacts.ContextMenu = this.ctxLstContacts;
			this.lstContacts.FullRowSelect = true;
			this.lstContacts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lstContacts.Location = new System.Drawing.Point(8, 40);
			this.lstContacts.Size = new System.Drawing.Size(224, 160);
			this.lstContacts.View = System.Windows.Forms.View.Details;
			// 
			// name
			// 
			this.name.Text = "Nome";
			this.name.Width = 111;
			// 
			// number
			// 
			this.number.Text = "numero";
			this.number.Width = 111;
			// 
			// ctxLstContacts
			// 
			this.ctxLstContacts.MenuItems.Add(this.ctxChange);
			this.ctxLstContacts.MenuItems.Add(this.ctxDelete);
			// 
			// ctxChange
			// 
			this.ctxChange.Text = "Modifica";
			this.ctxChange.Click += new System.EventHandler(this.ctxChange_Click);
			// 
			// ctxDelete
			// 
			this.ctxDelete.Text = "Elimina";
			this.ctxDelete.Click += new System.EventHandler(this.ctxDelete_Click);
			// 
			// lblListName
			// 
			this.lblListName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lblListName.Location = new System.Drawing.Point(8, 8);
			this.lblListName.Size = new System.Drawing.Size(224, 24);
			this.lblListName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(158, 240);
			this.btnOk.Size = new System.Drawing.Size(74, 24);
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(78, 240);
			this.btnCancel.Size = new System.Drawing.Size(74, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnContacts
			// 
			this.btnContacts.Location = new System.Drawing.Point(8, 208);
			this.btnContacts.Size = new System.Drawing.Size(64, 24);
			this.btnContacts.Text = "Contacts";
			this.btnContacts.Click += new System.EventHandler(this.btnContacts_Click);
			// 
			// btnNew
			// 
			this.btnNew.Location = new System.Drawing.Point(80, 208);
			this.btnNew.Size = new System.Drawing.Size(64, 24);
			this.btnNew.Text = "New";
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.lblName.Location = new System.Drawing.Point(8, 144);
			this.lblName.Size = new System.Drawing.Size(72, 24);
			this.lblName.Text = "Name";
			this.lblName.Visible = false;
			// 
			// lblNumber
			// 
			this.lblNumber.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.lblNumber.Location = new System.Drawing.Point(8, 176);
			this.lblNumber.Size = new System.Drawing.Size(72, 24);
			this.lblNumber.Text = "Number";
			this.lblNumber.Visible = false;
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(88, 144);
			this.txtName.Size = new System.Drawing.Size(144, 21);
			this.txtName.Text = "txtName";
			this.txtName.Visible = false;
			this.txtName.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
			this.txtName.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
			// 
			// txtNumber
			// 
			this.txtNumber.Location = new System.Drawing.Point(88, 176);
			this.txtNumber.Size = new System.Drawing.Size(144, 21);
			this.txtNumber.Text = "txtNumber";
			this.txtNumber.Visible = false;
			this.txtNumber.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
			this.txtNumber.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(158, 240);
			this.btnSave.Size = new System.Drawing.Size(74, 24);
			this.btnSave.Text = "Save";
			this.btnSave.Visible = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancelNew
			// 
			this.btnCancelNew.Location = new System.Drawing.Point(78, 240);
			this.btnCancelNew.Size = new System.Drawing.Size(74, 24);
			this.btnCancelNew.Text = "Cancel";
			this.btnCancelNew.Visible = false;
			this.btnCancelNew.Click += new System.EventHandler(this.btnCancelNew_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "";
			// 
			// SIP
			// 
			this.SIP.EnabledChanged += new System.EventHandler(this.SIP_EnabledChanged);
			// 
			// mnuPop
			// 
			this.mnuPop.MenuItems.Add(this.mnuPopCopy);
			this.mnuPop.MenuItems.Add(this.mnuPopCut);
			this.mnuPop.MenuItems.Add(this.mnuPopPaste);
			this.mnuPop.MenuItems.Add(this.menuItem2);
			this.mnuPop.MenuItems.Add(this.mnuPopSelectAll);
			this.mnuPop.Popup += new System.EventHandler(this.mnuPop_Popup);
			// 
			// mnuPopCopy
			// 
			this.mnuPopCopy.Text = "Copy";
			this.mnuPopCopy.Click += new System.EventHandler(this.mnuPopCopy_Click);
			// 
			// mnuPopCut
			// 
			this.mnuPopCut.Text = "Cut";
			this.mnuPopCut.Click += new System.EventHandler(this.mnuPopCut_Click);
			// 
			// mnuPopPaste
			// 
			this.mnuPopPaste.Text = "Paste";
			this.mnuPopPaste.Click += new System.EventHandler(this.mnuPopPaste_Click);
			// 
			// mnuPopSelectAll
			// 
			this.mnuPopSelectAll.Text = "Select All";
			this.mnuPopSelectAll.Click += new System.EventHandler(this.mnuPopSelectAll_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// frmList
			// 
			this.ClientSize = new System.Drawing.Size(234, 270);
			this.Controls.Add(this.btnCancelNew);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.txtNumber);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblNumber);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.btnContacts);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.lblListName);
			this.Controls.Add(this.lstContacts);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Menu = this.mainMenu1;
			this.Text = "Call SMS Blocker";
			this.Load += new System.EventHandler(this.frmList_Load);

		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Closes without calling SaveList, so row changes made in this session never reach the
			// file.
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnContacts_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			using(frmContacts oContact = new frmContacts()){
				// frmContacts gets a reference to this same ListView, so any rows it changes there
				// show here and are written by OK.
				oContact.lstView = this.lstContacts;
				Components.Dialogs.ShowDialog(oContact,this);
			}
		}

		private void btnNew_Click(object sender, System.EventArgs e)
		{
			this.changeitem = false;
			this.txtName.Text = "";
			this.txtNumber.Text = "";
			SwitchView(true);
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// The file is written before closing. If writing fails, SaveList only shows an alert,
			// and the dialog still returns OK.
			SaveList();
			this.DialogResult = DialogResult.OK;
		}

		private void frmList_Load(object sender, System.EventArgs e)
		{
			this.lblListName.Text = Path.GetFileNameWithoutExtension(this.sListPath);
		}

		//////////////////////////////////////////////////
		//  Load the list of items from list file       //
		//////////////////////////////////////////////////
		public void LoadList()
		{
			// Any read error ends loading quietly, so rows read before the error are kept and a
			// missing file gives an empty list.
			try{
				StreamReader objSR = new StreamReader(this.sListPath);
				string strContact = objSR.ReadLine();

				while(strContact != null){					
					string[] item = CSV.SplitRow(strContact);
					System.Windows.Forms.ListViewItem LV;
					// Each row needs at least two fields: field 0 is the name and field 1 is the
					// number; a row with fewer is skipped and loading goes on.
					if (item.Length > 1){
						LV = new System.Windows.Forms.ListViewItem(item[0]);
						this.lstContacts.Items.Add(LV);
						// The item text is column 0, and this subitem becomes SubItems[1], the
						// index that SaveList, ctxChange_Click and btnSave_Click read the number
						// from.
						LV.SubItems.Add(item[1]);
					}
					strContact = objSR.ReadLine();
				}
				objSR.Close();
				objSR = null;

			}catch{}
			// Reached whether or not reading failed, since the catch above swallows every error.
			Cursor.Current = Cursors.Default;
		}

		//////////////////////////////////////////////////
		//  Save the list of items to list file  
		//////////////////////////////////////////////////
		private void SaveList()
		{
			//INIT###############
			try{
				// The false argument overwrites rather than appends, so the file ends up holding
				// only the rows now in the ListView.
				StreamWriter objSW = new StreamWriter(this.sListPath,false);
				//WRITE############
				for(int i=0; i< this.lstContacts.Items.Count; i++){
					objSW.WriteLine(CSV.BuildRow(new string[] { this.lstContacts.Items[i].Text, this.lstContacts.Items[i].SubItems[1].Text }));
				}
				//FINISH###########
				objSW.Close();
				objSW = null;
			}catch{
				MessageBox.Show(Resources.LoadResource.GetString("frmList.AlertList"));
			}
		}

		private void ctxDelete_Click(object sender, System.EventArgs e)
		{
			// The focused row, not the selection, is the target; with no row focused the click
			// does nothing.
			System.Windows.Forms.ListViewItem item = this.lstContacts.FocusedItem;
			if(item == null){ return; }
			this.lstContacts.Items.Remove(item);
		}

		private void ctxChange_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListViewItem item = this.lstContacts.FocusedItem;
			if(item == null){ return; }
			this.changeitem = true;
			this.txtName.Text = item.Text;
			this.txtNumber.Text = item.SubItems[1].Text;
			SwitchView(true);
		}

		//////////////////////////////////////////////////
		// Switch between short view/long view
		//////////////////////////////////////////////////
		private void SwitchView(bool bShortView)
		{
			// A true argument shows the entry editor and hides the list with its buttons; false
			// does the reverse. btnSave and btnCancelNew sit where btnOk and btnCancel are.
			this.lstContacts.Visible = !bShortView;
			this.btnContacts.Visible = !bShortView;
			this.btnNew.Visible = !bShortView;
			this.btnOk.Visible = !bShortView;
			
			this.btnSave.Visible = bShortView;
			this.btnCancelNew.Visible = bShortView;
			this.txtNumber.Visible = bShortView;
			this.txtName.Visible = bShortView;
			this.lblNumber.Visible = bShortView;
			this.lblName.Visible = bShortView;
		}

		//////////////////////////////////////////////////
		// Reset input data
		//////////////////////////////////////////////////
		private void btnCancelNew_Click(object sender, System.EventArgs e)
		{
			this.txtName.Text = "";
			this.txtNumber.Text = "";
			SwitchView(false);
		}

		//////////////////////////////////////////////////
		// Save input data
		//////////////////////////////////////////////////
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// Whitespace-only input counts as empty; the alert keeps the editor open and nothing
			// is stored.
			if((this.txtName.Text.Trim().Length == 0) ||
			(this.txtNumber.Text.Trim().Length == 0)){
				MessageBox.Show(Resources.LoadResource.GetString("frmList.AlertFill"));
				return;
			}
			if(this.changeitem){
				System.Windows.Forms.ListViewItem item = this.lstContacts.FocusedItem;
				// Edit mode overwrites the focused row in place, and both values are stored
				// trimmed.
				item.Text = this.txtName.Text.Trim();
				item.SubItems[1].Text = this.txtNumber.Text.Trim();
			}else{
				System.Windows.Forms.ListViewItem LV;
				// Add mode appends at the end, with no check for duplicate names or numbers.
				LV = new System.Windows.Forms.ListViewItem(this.txtName.Text.Trim());
				this.lstContacts.Items.Add(LV);
				LV.SubItems.Add(this.txtNumber.Text.Trim());
			}
			
			this.lstContacts.Refresh();
			SwitchView(false);
		}

		//////////////////////////////////////////////////
		// Load application resources
		//////////////////////////////////////////////////
		private void LoadResources()
		{
			lblName.Text = Resources.LoadResource.GetString("frmList.lblName");
			lblNumber.Text = Resources.LoadResource.GetString("frmList.lblNumber");
			btnContacts.Text = Resources.LoadResource.GetString("frmList.btnContacts");
			btnNew.Text = Resources.LoadResource.GetString("frmList.btnNew");
			btnCancelNew.Text = Resources.LoadResource.GetString("frmList.btnCancelNew");
			btnSave.Text = Resources.LoadResource.GetString("frmList.btnSave");
			btnCancel.Text = Resources.LoadResource.GetString("frmList.btnCancel");
			btnOk.Text = Resources.LoadResource.GetString("frmList.btnOk");
			this.ctxDelete.Text = Resources.LoadResource.GetString("frmList.ctxDelete");
			this.ctxChange.Text = Resources.LoadResource.GetString("frmList.ctxChange");

			mnuPopCopy.Text = Resources.LoadResource.GetString("Copy");
			mnuPopCut.Text = Resources.LoadResource.GetString("Cut");
			mnuPopPaste.Text = Resources.LoadResource.GetString("Paste");
			mnuPopSelectAll.Text = Resources.LoadResource.GetString("SelectAll");
		}
		private void SIP_EnabledChanged(object sender, System.EventArgs e)
		{ 
			int lblName_topOld = this.lblName.Top;
			int lblNumber_topOld = this.lblNumber.Top;
			// Only opening the panel moves the rows; closing it leaves them at the moved position.
			if (SIP.Enabled)
			{
                try
                {
                    // Puts the Number row 5 pixels above the bottom of the visible desktop and
                    // keeps the Name row's gap above it. Example: a visible height of 180 and a
                    // label height of 24 give a Number top of 151; with designer tops 144 and 176
                    // the gap is 32, so the Name top is 119.
                    int lblNumber_topNew = SIP.VisibleDesktop.Height - this.lblNumber.Height - 5;
                    int lblName_topNew = lblNumber_topNew - (this.lblNumber.Top - this.lblName.Top);
                    lblName_topOld = lblName_topNew;
                    lblNumber_topOld = lblNumber_topNew;
                }
                catch {
                    // If reading the visible desktop size throws, the rows keep their current
                    // tops.
                    lblName_topOld = this.lblName.Top;
                    lblNumber_topOld = this.lblNumber.Top;
                }
                finally
                {
                    // Each text box takes its label's top, which keeps label and box level.
                    this.lblName.Top = lblName_topOld;
                    this.lblNumber.Top = lblNumber_topOld;
                    this.txtName.Top = lblName_topOld;
                    this.txtNumber.Top = lblNumber_topOld;
                }
            }
		}

		private void TextBox_GotFocus(object sender, System.EventArgs e)
		{
			tmpTxtBox = sender as System.Windows.Forms.TextBox;
			SIP.Enabled = true;
		}

		private void TextBox_LostFocus(object sender, System.EventArgs e)
		{
			tmpTxtBox = null;
			SIP.Enabled = false;		
		}

		private void mnuPopCopy_Click(object sender, System.EventArgs e)
		{
			if(tmpTxtBox==null){ return; }
			CallSMSBlocker.Utility.ClipBoard.SetClipboardText(tmpTxtBox.SelectedText);
		}

		private void mnuPopCut_Click(object sender, System.EventArgs e)
		{
			if(tmpTxtBox==null){ return; }
			CallSMSBlocker.Utility.ClipBoard.SetClipboardText( tmpTxtBox.SelectedText );
			tmpTxtBox.SelectedText = "";
		}

		private void mnuPopPaste_Click(object sender, System.EventArgs e)
		{
			if(tmpTxtBox==null){ return; }
			// With no selection, Paste replaces the whole text rather than inserting at the caret;
			// with a selection, only the selected part is replaced.
			if(tmpTxtBox.SelectionLength==0){
				tmpTxtBox.Text = CallSMSBlocker.Utility.ClipBoard.GetClipboardText();
				return;
			}
			tmpTxtBox.SelectedText = CallSMSBlocker.Utility.ClipBoard.GetClipboardText();
		}

		private void mnuPopSelectAll_Click(object sender, System.EventArgs e)
		{
			if(tmpTxtBox==null){ return; }
			tmpTxtBox.SelectAll();
		}

		private void mnuPop_Popup(object sender, System.EventArgs e)
		{
			if(tmpTxtBox==null){
				mnuPopCopy.Enabled = false;
				mnuPopCut.Enabled = false;
				mnuPopPaste.Enabled = false;
				return;
			}
			mnuPopCopy.Enabled = tmpTxtBox.SelectionLength > 0;
			mnuPopCut.Enabled = tmpTxtBox.SelectionLength > 0;
			mnuPopPaste.Enabled = CallSMSBlocker.Utility.ClipBoard.IsClipboardTextAvailable();
		}

	}
}
