/*
 * Main window of a phone tool that filters incoming calls and SMS. It wires a CallFilter and an
 * SMSFilter to the UI, builds the number list they match against, and shows blocked events and
 * device details. Settings and the names of the active lists live in the registry under AppTitle,
 * and each list is a .lst file in the lists folder beside the executable. At startup,
 * SetUpComponent subscribes to filter events, applies defaults, and then calls LoadLists,
 * LoadSettings and LoadResources, each depending on the one before. Mode changes, list check
 * changes and list edits all lead to ActiveLists, which pushes one normalised number array to both
 * filters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace CallSMSBlocker
{

	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Registry key name passed as the first argument to every RegSetting read and write in
		/// LoadSettings and SaveSettings.
		/// </summary>
		const string AppTitle = "Ralbevan\\CSB";
		#region Declaration
		internal System.Windows.Forms.TabControl tabctrl;
		internal System.Windows.Forms.TabPage tabMain;
		internal System.Windows.Forms.ComboBox cboActiveMode;
		internal System.Windows.Forms.CheckBox chkUnknowCaller;
		internal System.Windows.Forms.TabPage tabList;
		internal System.Windows.Forms.Button btnAdd;
		internal System.Windows.Forms.TextBox txtNumber;
		internal System.Windows.Forms.TabPage tabInfo;
		internal System.Windows.Forms.Label txtOperator;
		internal System.Windows.Forms.Label txtManufacturer;
		internal System.Windows.Forms.Label txtModel;
		internal System.Windows.Forms.Label txtRevision;
		internal System.Windows.Forms.Label txtSerNo;
		internal System.Windows.Forms.Label txtSubNo;
		internal System.Windows.Forms.Label txtSysType;
		internal System.Windows.Forms.MainMenu MainMenu1;
		internal System.Windows.Forms.MenuItem mnuFileExit;
		internal System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.Label label10;
		public System.Windows.Forms.ListView lstLists;
		private System.Windows.Forms.ColumnHeader lista;
		private System.Windows.Forms.ContextMenu ctxMenuLists;
		private System.Windows.Forms.MenuItem ctxLstDelete;
		private System.Windows.Forms.ContextMenu ctxTray;
		private System.Windows.Forms.MenuItem ctxLstChange;
		private System.Windows.Forms.MenuItem mnuFileMinimize;
		internal System.Windows.Forms.ListBox lstDebug;
		private System.Windows.Forms.MenuItem mnuOptionMin;
		private System.Windows.Forms.MenuItem mnuOptionSR;
		internal System.Windows.Forms.Label lblOperatingMode;
		internal System.Windows.Forms.Label lblOperator;
		internal System.Windows.Forms.Label lblManufacture;
		internal System.Windows.Forms.Label lblModel;
		internal System.Windows.Forms.Label lblVersion;
		internal System.Windows.Forms.Label lblSerialNumber;
		internal System.Windows.Forms.Label lblSubscribeCode;
		internal System.Windows.Forms.Label lblSystem;
		private System.Windows.Forms.MenuItem mnuOption;
		private System.Windows.Forms.MenuItem mnuOptionLang;
		private System.Windows.Forms.MenuItem mnuLangit;
		private System.Windows.Forms.MenuItem mnuLangen;
		private System.Windows.Forms.MenuItem mnuLangde;
		private System.Windows.Forms.MenuItem mnuLangfr;
		private System.Windows.Forms.MenuItem mnuLanges;
		private System.Windows.Forms.TabPage tabLog;
		private System.Windows.Forms.ComboBox cboResponseCall;
		private System.Windows.Forms.CheckBox chkEnabledCallFilter;
		private System.Windows.Forms.ComboBox cboResponseSMS;
		private System.Windows.Forms.Label lblActionCall;
		private System.Windows.Forms.Label lblActionSMS;
		private System.Windows.Forms.CheckBox chkEnabledSMSFilter;
		private System.Windows.Forms.Label lblCallLog;
		private System.Windows.Forms.Label lblSMSLog;
		private System.Windows.Forms.ListView lstCallLog;
		private System.Windows.Forms.ListView lstSMSLog;
		private System.Windows.Forms.ColumnHeader colTimeSMS;
		private System.Windows.Forms.ColumnHeader colNumberSMS;
		private System.Windows.Forms.ColumnHeader colTimeCall;
		private System.Windows.Forms.ColumnHeader colNumberCall;
		private System.Windows.Forms.Label lblCounterCall;
		private System.Windows.Forms.Label lblCounterSMS;
		internal System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.Label lblActiveNumbers;
		private System.Windows.Forms.Label lblCounterActiveNumbers;
		private InputPanel SIP;
		private System.Windows.Forms.MenuItem mnuOptionLog;
		private System.Windows.Forms.MenuItem mnuOptionLogClear;
		private System.Windows.Forms.ContextMenu mnuPop;
		private System.Windows.Forms.MenuItem mnuPopCopy;
		private System.Windows.Forms.MenuItem mnuPopCut;
		private System.Windows.Forms.MenuItem mnuPopPaste;
		private System.Windows.Forms.MenuItem mnuPopSelectAll;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuOptionReply;
		private System.Windows.Forms.MenuItem mnuLangAsiatic;
		private System.Windows.Forms.MenuItem mnuLangCHS;
		private System.Windows.Forms.MenuItem mnuLangCHT;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem ctxTrayShow;
		private System.Windows.Forms.MenuItem ctxTrayMode1;
		private System.Windows.Forms.MenuItem ctxTrayMode2;
		private System.Windows.Forms.MenuItem ctxTrayMode3;
		private System.Windows.Forms.MenuItem ctxTrayMode4;
		private System.Windows.Forms.MenuItem ctxTrayMode0;
		private System.Windows.Forms.MenuItem ctxTrayExit;
		internal System.Windows.Forms.MenuItem mnuAbout;
		#endregion
		
		/// <summary>
		/// While false, OnClosing cancels every close request. The exit menu items set it to true
		/// before calling Close, so that CleanUp runs and the form really closes.
		/// </summary>
		internal bool m_ExitToApp = false;
		/// <summary>
		/// Call filter owned by the form. SetUpComponent subscribes to its events and initialises
		/// it, the main tab controls set its status, mode and action, and CleanUp shuts it down.
		/// </summary>
		private CallSMSBlocker.Filter.CallFilter cCallMgr= new CallSMSBlocker.Filter.CallFilter();
		/// <summary>
		/// SMS filter that receives the same mode, hidden-number flag and number list as the call
		/// filter; CleanUp turns it off by setting Status to false.
		/// </summary>
		private CallSMSBlocker.Filter.SMSFilter cSMSMgr = new CallSMSBlocker.Filter.SMSFilter();
		/// <summary>
		/// Tray icon: a tap brings the form to the front, and its context menu is ctxTray.
		/// </summary>
		NotifyIconClient.NotifyIcon notifyicon = new NotifyIconClient.NotifyIcon();
		/// <summary>
		/// Manages the startup shortcut behind the auto-startup option. Its state is read in
		/// SetUpComponent and changed in mnuOptionSR_Click.
		/// </summary>
		CallSMSBlocker.Utility.clsAutoStart oStartup= new CallSMSBlocker.Utility.clsAutoStart();
		/// <summary>
		/// When true, SetUpComponent runs the expiry check that can close the form at startup.
		/// </summary>
		bool bBeta = true;
		/// <summary>
		/// Text box that currently has focus, set by TextBox_GotFocus and cleared on LostFocus. The
		/// copy, cut, paste and select-all items act on it and return at once while it is null.
		/// </summary>
		private System.Windows.Forms.TextBox tmpTxtBox= null;
		private string storepath = "";
		/// <summary>
		/// Loaded from the InTray registry value; Form1_Load reads it to push the window behind the
		/// desktop at start.
		/// </summary>
		private bool b_startintray = false;
		#region Constructor
		public Form1()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			// Runs after InitializeComponent because it rebinds the tabs, subscribes to filter
			// events and loads stored state into controls that must already exist.
			SetUpComponent();
		}
		#endregion 

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion
		#region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabctrl = new System.Windows.Forms.TabControl();
			this.tabMain = new System.Windows.Forms.TabPage();
			this.lblCounterActiveNumbers = new System.Windows.Forms.Label();
			this.lblActiveNumbers = new System.Windows.Forms.Label();
			this.cboResponseSMS = new System.Windows.Forms.ComboBox();
			this.lblActionSMS = new System.Windows.Forms.Label();
			this.chkEnabledSMSFilter = new System.Windows.Forms.CheckBox();
			this.chkEnabledCallFilter = new System.Windows.Forms.CheckBox();
			this.cboResponseCall = new System.Windows.Forms.ComboBox();
			this.lblActionCall = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lblOperatingMode = new System.Windows.Forms.Label();
			this.cboActiveMode = new System.Windows.Forms.ComboBox();
			this.chkUnknowCaller = new System.Windows.Forms.CheckBox();
			this.tabLog = new System.Windows.Forms.TabPage();
			this.lblCounterSMS = new System.Windows.Forms.Label();
			this.lblCounterCall = new System.Windows.Forms.Label();
			this.lstSMSLog = new System.Windows.Forms.ListView();
			this.colTimeSMS = new System.Windows.Forms.ColumnHeader();
			this.colNumberSMS = new System.Windows.Forms.ColumnHeader();
			this.lstCallLog = new System.Windows.Forms.ListView();
			this.colTimeCall = new System.Windows.Forms.ColumnHeader();
			this.colNumberCall = new System.Windows.Forms.ColumnHeader();
			this.lblSMSLog = new System.Windows.Forms.Label();
			this.lblCallLog = new System.Windows.Forms.Label();
			this.tabList = new System.Windows.Forms.TabPage();
			this.lstLists = new System.Windows.Forms.ListView();
			this.lista = new System.Windows.Forms.ColumnHeader();
			this.ctxMenuLists = new System.Windows.Forms.ContextMenu();
			this.ctxLstChange = new System.Windows.Forms.MenuItem();
			this.ctxLstDelete = new System.Windows.Forms.MenuItem();
			this.btnAdd = new System.Windows.Forms.Button();
			this.txtNumber = new System.Windows.Forms.TextBox();
			this.tabInfo = new System.Windows.Forms.TabPage();
			this.lstDebug = new System.Windows.Forms.ListBox();
			this.txtOperator = new System.Windows.Forms.Label();
			this.lblOperator = new System.Windows.Forms.Label();
			this.txtManufacturer = new System.Windows.Forms.Label();
			this.lblManufacture = new System.Windows.Forms.Label();
			this.lblModel = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.lblSubscribeCode = new System.Windows.Forms.Label();
			this.txtModel = new System.Windows.Forms.Label();
			this.txtRevision = new System.Windows.Forms.Label();
			this.txtSerNo = new System.Windows.Forms.Label();
			this.txtSubNo = new System.Windows.Forms.Label();
			this.txtSysType = new System.Windows.Forms.Label();
			this.lblSystem = new System.Windows.Forms.Label();
			this.MainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFileExit = new System.Windows.Forms.MenuItem();
			this.mnuFileMinimize = new System.Windows.Forms.MenuItem();
			this.mnuOption = new System.Windows.Forms.MenuItem();
			this.mnuOptionMin = new System.Windows.Forms.MenuItem();
			this.mnuOptionSR = new System.Windows.Forms.MenuItem();
			this.mnuOptionLang = new System.Windows.Forms.MenuItem();
			this.mnuLangit = new System.Windows.Forms.MenuItem();
			this.mnuLangen = new System.Windows.Forms.MenuItem();
			this.mnuLangfr = new System.Windows.Forms.MenuItem();
			this.mnuLangde = new System.Windows.Forms.MenuItem();
			this.mnuLanges = new System.Windows.Forms.MenuItem();
			this.mnuLangAsiatic = new System.Windows.Forms.MenuItem();
			this.mnuLangCHS = new System.Windows.Forms.MenuItem();
			this.mnuLangCHT = new System.Windows.Forms.MenuItem();
			this.mnuOptionLog = new System.Windows.Forms.MenuItem();
			this.mnuOptionLogClear = new System.Windows.Forms.MenuItem();
			this.mnuOptionReply = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.ctxTray = new System.Windows.Forms.ContextMenu();
			this.ctxTrayMode0 = new System.Windows.Forms.MenuItem();
			this.ctxTrayMode1 = new System.Windows.Forms.MenuItem();
			this.ctxTrayMode2 = new System.Windows.Forms.MenuItem();
			this.ctxTrayMode3 = new System.Windows.Forms.MenuItem();
			this.ctxTrayMode4 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.ctxTrayShow = new System.Windows.Forms.MenuItem();
			this.ctxTrayExit = new System.Windows.Forms.MenuItem();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mnuPop = new System.Windows.Forms.ContextMenu();
			this.mnuPopCopy = new System.Windows.Forms.MenuItem();
			this.mnuPopCut = new System.Windows.Forms.MenuItem();
			this.mnuPopPaste = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuPopSelectAll = new System.Windows.Forms.MenuItem();
			// 
			// tabctrl
			// 
			this.tabctrl.Controls.Add(this.tabMain);
			this.tabctrl.Controls.Add(this.tabLog);
			this.tabctrl.Controls.Add(this.tabList);
			this.tabctrl.Controls.Add(this.tabInfo);
			this.tabctrl.SelectedIndex = 0;
			this.tabctrl.Size = new System.Drawing.Size(234, 269);
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.lblCounterActiveNumbers);
			this.tabMain.Controls.Add(this.lblActiveNumbers);
			this.tabMain.Controls.Add(this.cboResponseSMS);
			this.tabMain.Controls.Add(this.lblActionSMS);
			this.tabMain.Controls.Add(this.chkEnabledSMSFilter);
			this.tabMain.Controls.Add(this.chkEnabledCallFilter);
			this.tabMain.Controls.Add(this.cboResponseCall);
			this.tabMain.Controls.Add(this.lblActionCall);
			this.tabMain.Controls.Add(this.label10);
			this.tabMain.Controls.Add(this.lblOperatingMode);
			this.tabMain.Controls.Add(this.cboActiveMode);
			this.tabMain.Controls.Add(this.chkUnknowCaller);
			this.tabMain.Location = new System.Drawing.Point(4, 4);
			this.tabMain.Size = new System.Drawing.Size(226, 243);
			this.tabMain.Text = "Main";
			// 
			// lblCounterActiveNumbers
			// 
			this.lblCounterActiveNumbers.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblCounterActiveNumbers.ForeColor = System.Drawing.Color.Maroon;
			this.lblCounterActiveNumbers.Location = new System.Drawing.Point(168, 112);
			this.lblCounterActiveNumbers.Size = new System.Drawing.Size(40, 16);
			this.lblCounterActiveNumbers.Text = "0";
			// 
			// lblActiveNumbers
			// 
			this.lblActiveNumbers.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblActiveNumbers.Location = new System.Drawing.Point(8, 112);
			this.lblActiveNumbers.Size = new System.Drawing.Size(160, 16);
			this.lblActiveNumbers.Text = "Active Numbers:";
			// 
			// cboResponseSMS
			// 
			this.cboResponseSMS.Enabled = false;
			this.cboResponseSMS.Items.Add("Move to \'Waste Basket\'");
			this.cboResponseSMS.Items.Add("Move to \'Blocked\'");
			this.cboResponseSMS.Items.Add("Reject");
			this.cboResponseSMS.Items.Add("Reply with SMS");
			this.cboResponseSMS.Items.Add("Mute");
			this.cboResponseSMS.Location = new System.Drawing.Point(65, 208);
			this.cboResponseSMS.Size = new System.Drawing.Size(152, 21);
			this.cboResponseSMS.SelectedIndexChanged += new System.EventHandler(this.cboResponseSMS_SelectedIndexChanged);
			// 
			// lblActionSMS
			// 
			this.lblActionSMS.Location = new System.Drawing.Point(9, 211);
			this.lblActionSMS.Size = new System.Drawing.Size(56, 16);
			this.lblActionSMS.Text = "Action:";
			// 
			// chkEnabledSMSFilter
			// 
			this.chkEnabledSMSFilter.Location = new System.Drawing.Point(8, 188);
			this.chkEnabledSMSFilter.Size = new System.Drawing.Size(160, 16);
			this.chkEnabledSMSFilter.Text = "Enable SMS Filter";
			this.chkEnabledSMSFilter.CheckedChanged += new System.EventHandler(this.chkEnabledSMSFilter_CheckStateChanged);
			// 
			// chkEnabledCallFilter
			// 
			this.chkEnabledCallFilter.Location = new System.Drawing.Point(8, 132);
			this.chkEnabledCallFilter.Size = new System.Drawing.Size(160, 16);
			this.chkEnabledCallFilter.Text = "Enable Call Filter";
			this.chkEnabledCallFilter.CheckedChanged += new System.EventHandler(this.chkEnabledCallFilter_CheckStateChanged);
			// 
			// cboResponseCall
			// 
			this.cboResponseCall.Enabled = false;
			this.cboResponseCall.Items.Add("Hang Up");
			this.cboResponseCall.Items.Add("Mute");
			this.cboResponseCall.Items.Add("Reply with SMS");
			this.cboResponseCall.Location = new System.Drawing.Point(64, 152);
			this.cboResponseCall.Size = new System.Drawing.Size(152, 21);
			this.cboResponseCall.SelectedIndexChanged += new System.EventHandler(this.cboResponseCall_SelectedIndexChanged);
			// 
			// lblActionCall
			// 
			this.lblActionCall.Location = new System.Drawing.Point(8, 155);
			this.lblActionCall.Size = new System.Drawing.Size(56, 16);
			this.lblActionCall.Text = "Action:";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.label10.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(192)));
			this.label10.Location = new System.Drawing.Point(16, 8);
			this.label10.Size = new System.Drawing.Size(192, 24);
			this.label10.Text = "Call SMS Blocker";
			this.label10.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblOperatingMode
			// 
			this.lblOperatingMode.Location = new System.Drawing.Point(8, 40);
			this.lblOperatingMode.Size = new System.Drawing.Size(208, 16);
			this.lblOperatingMode.Text = "Operating Mode:";
			// 
			// cboActiveMode
			// 
			this.cboActiveMode.Items.Add("Accept all");
			this.cboActiveMode.Items.Add("Reject all");
			this.cboActiveMode.Items.Add("Accept from list");
			this.cboActiveMode.Items.Add("Reject from list");
			this.cboActiveMode.Items.Add("Accept only from contacts");
			this.cboActiveMode.Location = new System.Drawing.Point(8, 56);
			this.cboActiveMode.Size = new System.Drawing.Size(210, 21);
			this.cboActiveMode.SelectedIndexChanged += new System.EventHandler(this.cboActiveMode_SelectedIndexChanged);
			// 
			// chkUnknowCaller
			// 
			this.chkUnknowCaller.Location = new System.Drawing.Point(8, 88);
			this.chkUnknowCaller.Size = new System.Drawing.Size(208, 16);
			this.chkUnknowCaller.Text = "Block Hidden Numbers";
			this.chkUnknowCaller.CheckedChanged += new System.EventHandler(this.chkUnknowCaller_CheckStateChanged);
			// 
			// tabLog
			// 
			this.tabLog.Controls.Add(this.lblCounterSMS);
			this.tabLog.Controls.Add(this.lblCounterCall);
			this.tabLog.Controls.Add(this.lstSMSLog);
			this.tabLog.Controls.Add(this.lstCallLog);
			this.tabLog.Controls.Add(this.lblSMSLog);
			this.tabLog.Controls.Add(this.lblCallLog);
			this.tabLog.Location = new System.Drawing.Point(4, 4);
			this.tabLog.Size = new System.Drawing.Size(226, 243);
			this.tabLog.Text = "Log";
			// 
			// lblCounterSMS
			// 
			this.lblCounterSMS.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblCounterSMS.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.lblCounterSMS.Location = new System.Drawing.Point(192, 125);
			this.lblCounterSMS.Size = new System.Drawing.Size(32, 16);
			this.lblCounterSMS.Text = "0";
			// 
			// lblCounterCall
			// 
			this.lblCounterCall.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblCounterCall.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.lblCounterCall.Location = new System.Drawing.Point(192, 5);
			this.lblCounterCall.Size = new System.Drawing.Size(32, 16);
			this.lblCounterCall.Text = "0";
			// 
			// lstSMSLog
			// 
			this.lstSMSLog.Columns.Add(this.colTimeSMS);
			this.lstSMSLog.Columns.Add(this.colNumberSMS);
			this.lstSMSLog.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstSMSLog.Location = new System.Drawing.Point(8, 144);
			this.lstSMSLog.Size = new System.Drawing.Size(216, 88);
			this.lstSMSLog.View = System.Windows.Forms.View.Details;
			// 
			// colTimeSMS
			// 
			this.colTimeSMS.Text = "Time";
			this.colTimeSMS.Width = 100;
			// 
			// colNumberSMS
			// 
			this.colNumberSMS.Text = "Number";
			this.colNumberSMS.Width = 116;
			// 
			// lstCallLog
			// 
			this.lstCallLog.Columns.Add(this.colTimeCall);
			this.lstCallLog.Columns.Add(this.colNumberCall);
			this.lstCallLog.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstCallLog.Location = new System.Drawing.Point(8, 24);
			this.lstCallLog.Size = new System.Drawing.Size(216, 88);
			this.lstCallLog.View = System.Windows.Forms.View.Details;
			// 
			// colTimeCall
			// 
			this.colTimeCall.Text = "Time";
			this.colTimeCall.Width = 100;
			// 
			// colNumberCall
			// 
			this.colNumberCall.Text = "Number";
			this.colNumberCall.Width = 116;
			// 
			// lblSMSLog
			// 
			this.lblSMSLog.Location = new System.Drawing.Point(8, 125);
			this.lblSMSLog.Size = new System.Drawing.Size(152, 16);
			this.lblSMSLog.Text = "SMS Blocked";
			// 
			// lblCallLog
			// 
			this.lblCallLog.Location = new System.Drawing.Point(8, 5);
			this.lblCallLog.Size = new System.Drawing.Size(160, 16);
			this.lblCallLog.Text = "Calls Blocked";
			// 
			// tabList
			// 
			this.tabList.Controls.Add(this.lstLists);
			this.tabList.Controls.Add(this.btnAdd);
			this.tabList.Controls.Add(this.txtNumber);
			this.tabList.Location = new System.Drawing.Point(4, 4);
			this.tabList.Size = new System.Drawing.Size(226, 243);
			this.tabList.Text = "Lists";
			// 
			// lstLists
			// 
			this.lstLists.CheckBoxes = true;
			this.lstLists.Columns.Add(this.lista);
			this.lstLists.ContextMenu = this.ctxMenuLists;
			this.lstLists.FullRowSelect = true;
			this.lstLists.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lstLists.Location = new System.Drawing.Point(8, 40);
			this.lstLists.Size = new System.Drawing.Size(225, 192);
			this.lstLists.View = System.Windows.Forms.View.Details;
			this.lstLists.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstLists_ItemCheck);
			// 
			// lista
			// 
			this.lista.Text = "lista";
			this.lista.Width = 212;
			// 
			// ctxMenuLists
			// 
			this.ctxMenuLists.MenuItems.Add(this.ctxLstChange);
			this.ctxMenuLists.MenuItems.Add(this.ctxLstDelete);
			// 
			// ctxLstChange
			// 
			this.ctxLstChange.Text = "Modify";
			this.ctxLstChange.Click += new System.EventHandler(this.ctxLstChange_Click);
			// 
			// ctxLstDelete
			// 
			this.ctxLstDelete.Text = "Delete";
			this.ctxLstDelete.Click += new System.EventHandler(this.ctxLstDelete_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(155, 8);
			this.btnAdd.Size = new System.Drawing.Size(80, 24);
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// txtNumber
			// 
			this.txtNumber.Location = new System.Drawing.Point(8, 9);
			this.txtNumber.Size = new System.Drawing.Size(144, 20);
			this.txtNumber.Text = "";
			this.txtNumber.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
			this.txtNumber.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
			// 
			// tabInfo
			// 
			this.tabInfo.Controls.Add(this.lstDebug);
			this.tabInfo.Controls.Add(this.txtOperator);
			this.tabInfo.Controls.Add(this.lblOperator);
			this.tabInfo.Controls.Add(this.txtManufacturer);
			this.tabInfo.Controls.Add(this.lblManufacture);
			this.tabInfo.Controls.Add(this.lblModel);
			this.tabInfo.Controls.Add(this.lblVersion);
			this.tabInfo.Controls.Add(this.lblSerialNumber);
			this.tabInfo.Controls.Add(this.lblSubscribeCode);
			this.tabInfo.Controls.Add(this.txtModel);
			this.tabInfo.Controls.Add(this.txtRevision);
			this.tabInfo.Controls.Add(this.txtSerNo);
			this.tabInfo.Controls.Add(this.txtSubNo);
			this.tabInfo.Controls.Add(this.txtSysType);
			this.tabInfo.Controls.Add(this.lblSystem);
			this.tabInfo.Location = new System.Drawing.Point(4, 4);
			this.tabInfo.Size = new System.Drawing.Size(226, 243);
			this.tabInfo.Text = "Info";
			// 
			// lstDebug
			// 
			this.lstDebug.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lstDebug.Location = new System.Drawing.Point(6, 152);
			this.lstDebug.Size = new System.Drawing.Size(215, 80);
			this.lstDebug.Visible = false;
			// 
			// txtOperator
			// 
			this.txtOperator.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtOperator.Location = new System.Drawing.Point(120, 6);
			this.txtOperator.Size = new System.Drawing.Size(100, 18);
			// 
			// lblOperator
			// 
			this.lblOperator.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblOperator.Location = new System.Drawing.Point(7, 6);
			this.lblOperator.Size = new System.Drawing.Size(100, 18);
			this.lblOperator.Text = "Operator";
			// 
			// txtManufacturer
			// 
			this.txtManufacturer.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtManufacturer.Location = new System.Drawing.Point(120, 27);
			this.txtManufacturer.Size = new System.Drawing.Size(100, 18);
			// 
			// lblManufacture
			// 
			this.lblManufacture.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblManufacture.Location = new System.Drawing.Point(7, 27);
			this.lblManufacture.Size = new System.Drawing.Size(100, 18);
			this.lblManufacture.Text = "Manufacture";
			// 
			// lblModel
			// 
			this.lblModel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblModel.Location = new System.Drawing.Point(7, 48);
			this.lblModel.Size = new System.Drawing.Size(100, 18);
			this.lblModel.Text = "Model";
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblVersion.Location = new System.Drawing.Point(7, 69);
			this.lblVersion.Size = new System.Drawing.Size(100, 18);
			this.lblVersion.Text = "Version";
			// 
			// lblSerialNumber
			// 
			this.lblSerialNumber.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblSerialNumber.Location = new System.Drawing.Point(8, 89);
			this.lblSerialNumber.Size = new System.Drawing.Size(100, 18);
			this.lblSerialNumber.Text = "IMEI";
			// 
			// lblSubscribeCode
			// 
			this.lblSubscribeCode.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblSubscribeCode.Location = new System.Drawing.Point(7, 110);
			this.lblSubscribeCode.Size = new System.Drawing.Size(105, 18);
			this.lblSubscribeCode.Text = "Subscribe Number";
			// 
			// txtModel
			// 
			this.txtModel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtModel.Location = new System.Drawing.Point(120, 48);
			this.txtModel.Size = new System.Drawing.Size(100, 18);
			// 
			// txtRevision
			// 
			this.txtRevision.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtRevision.Location = new System.Drawing.Point(120, 69);
			this.txtRevision.Size = new System.Drawing.Size(100, 18);
			// 
			// txtSerNo
			// 
			this.txtSerNo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtSerNo.Location = new System.Drawing.Point(119, 89);
			this.txtSerNo.Size = new System.Drawing.Size(100, 18);
			// 
			// txtSubNo
			// 
			this.txtSubNo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtSubNo.Location = new System.Drawing.Point(119, 110);
			this.txtSubNo.Size = new System.Drawing.Size(100, 18);
			// 
			// txtSysType
			// 
			this.txtSysType.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.txtSysType.Location = new System.Drawing.Point(119, 131);
			this.txtSysType.Size = new System.Drawing.Size(100, 18);
			// 
			// lblSystem
			// 
			this.lblSystem.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblSystem.Location = new System.Drawing.Point(7, 131);
			this.lblSystem.Size = new System.Drawing.Size(105, 18);
			this.lblSystem.Text = "System";
			// 
			// MainMenu1
			// 
			this.MainMenu1.MenuItems.Add(this.mnuFile);
			this.MainMenu1.MenuItems.Add(this.mnuOption);
			this.MainMenu1.MenuItems.Add(this.mnuHelp);
			// 
			// mnuFile
			// 
			this.mnuFile.MenuItems.Add(this.mnuFileExit);
			this.mnuFile.MenuItems.Add(this.mnuFileMinimize);
			this.mnuFile.Text = "CSB";
			// 
			// mnuFileExit
			// 
			this.mnuFileExit.Text = "Exit";
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			// 
			// mnuFileMinimize
			// 
			this.mnuFileMinimize.Text = "Minimize";
			this.mnuFileMinimize.Click += new System.EventHandler(this.mnuFileMinimize_Click);
			// 
			// mnuOption
			// 
			this.mnuOption.MenuItems.Add(this.mnuOptionMin);
			this.mnuOption.MenuItems.Add(this.mnuOptionSR);
			this.mnuOption.MenuItems.Add(this.mnuOptionLang);
			this.mnuOption.MenuItems.Add(this.mnuOptionLog);
			this.mnuOption.MenuItems.Add(this.mnuOptionReply);
			this.mnuOption.Text = "Options";
			// 
			// mnuOptionMin
			// 
			this.mnuOptionMin.Text = "Start minimized";
			this.mnuOptionMin.Click += new System.EventHandler(this.mnuOptionMin_Click);
			// 
			// mnuOptionSR
			// 
			this.mnuOptionSR.Text = "Autp Startup after soft-reset";
			this.mnuOptionSR.Click += new System.EventHandler(this.mnuOptionSR_Click);
			// 
			// mnuOptionLang
			// 
			this.mnuOptionLang.MenuItems.Add(this.mnuLangit);
			this.mnuOptionLang.MenuItems.Add(this.mnuLangen);
			this.mnuOptionLang.MenuItems.Add(this.mnuLangfr);
			this.mnuOptionLang.MenuItems.Add(this.mnuLangde);
			this.mnuOptionLang.MenuItems.Add(this.mnuLanges);
			this.mnuOptionLang.MenuItems.Add(this.mnuLangAsiatic);
			this.mnuOptionLang.Text = "Language";
			// 
			// mnuLangit
			// 
			this.mnuLangit.Text = "Italiano";
			this.mnuLangit.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuLangen
			// 
			this.mnuLangen.Text = "English";
			this.mnuLangen.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuLangfr
			// 
			this.mnuLangfr.Text = "Français";
			this.mnuLangfr.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuLangde
			// 
			this.mnuLangde.Text = "Deutsch";
			this.mnuLangde.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuLanges
			// 
			this.mnuLanges.Text = "Español";
			this.mnuLanges.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuLangAsiatic
			// 
			this.mnuLangAsiatic.MenuItems.Add(this.mnuLangCHS);
			this.mnuLangAsiatic.MenuItems.Add(this.mnuLangCHT);
			this.mnuLangAsiatic.Text = "Asiatic";
			// 
			// mnuLangCHS
			// 
			this.mnuLangCHS.Text = "S-Chinese";
			this.mnuLangCHS.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuLangCHT
			// 
			this.mnuLangCHT.Text = "T-Chinese";
			this.mnuLangCHT.Click += new System.EventHandler(this.mnuLang_Click);
			// 
			// mnuOptionLog
			// 
			this.mnuOptionLog.MenuItems.Add(this.mnuOptionLogClear);
			this.mnuOptionLog.Text = "Log";
			// 
			// mnuOptionLogClear
			// 
			this.mnuOptionLogClear.Text = "Clear Logs";
			this.mnuOptionLogClear.Click += new System.EventHandler(this.mnuOptionLogClear_Click);
			// 
			// mnuOptionReply
			// 
			this.mnuOptionReply.Text = "Set Reply Text ";
			this.mnuOptionReply.Click += new System.EventHandler(this.mnuOptionReply_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.MenuItems.Add(this.mnuAbout);
			this.mnuHelp.Text = "?";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Text = "About...";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// ctxTray
			// 
			this.ctxTray.MenuItems.Add(this.ctxTrayMode0);
			this.ctxTray.MenuItems.Add(this.ctxTrayMode1);
			this.ctxTray.MenuItems.Add(this.ctxTrayMode2);
			this.ctxTray.MenuItems.Add(this.ctxTrayMode3);
			this.ctxTray.MenuItems.Add(this.ctxTrayMode4);
			this.ctxTray.MenuItems.Add(this.menuItem2);
			this.ctxTray.MenuItems.Add(this.ctxTrayShow);
			this.ctxTray.MenuItems.Add(this.ctxTrayExit);
			// 
			// ctxTrayMode0
			// 
			this.ctxTrayMode0.Text = "Mode0";
			this.ctxTrayMode0.Click += new System.EventHandler(this.ctxTrayMode0_Click);
			// 
			// ctxTrayMode1
			// 
			this.ctxTrayMode1.Text = "Mode1";
			this.ctxTrayMode1.Click += new System.EventHandler(this.ctxTrayMode1_Click);
			// 
			// ctxTrayMode2
			// 
			this.ctxTrayMode2.Text = "Mode2";
			this.ctxTrayMode2.Click += new System.EventHandler(this.ctxTrayMode2_Click);
			// 
			// ctxTrayMode3
			// 
			this.ctxTrayMode3.Text = "Mode3";
			this.ctxTrayMode3.Click += new System.EventHandler(this.ctxTrayMode3_Click);
			// 
			// ctxTrayMode4
			// 
			this.ctxTrayMode4.Text = "Mode4";
			this.ctxTrayMode4.Click += new System.EventHandler(this.ctxTrayMode4_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// ctxTrayShow
			// 
			this.ctxTrayShow.Text = "Show";
			this.ctxTrayShow.Click += new System.EventHandler(this.ctxTrayShow_Click);
			// 
			// ctxTrayExit
			// 
			this.ctxTrayExit.Text = "Exit";
			this.ctxTrayExit.Click += new System.EventHandler(this.ctxTrayExit_Click);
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
			this.mnuPop.MenuItems.Add(this.menuItem1);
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
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// mnuPopSelectAll
			// 
			this.mnuPopSelectAll.Text = "Select All";
			this.mnuPopSelectAll.Click += new System.EventHandler(this.mnuPopSelectAll_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(234, 265);
			this.Controls.Add(this.tabctrl);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Menu = this.MainMenu1;
			this.Text = "Call SMS Blocker";
			this.Load += new System.EventHandler(this.Form1_Load);

		}
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Load fires after the constructor, so b_startintray already holds the value
			// LoadSettings read from the registry.
			if (this.b_startintray) this.SendBack();
		}
		#endregion
		#region Terminazione
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// A title-bar close, or any Close call made without the flag, is cancelled, so the
			// filters keep running.
			if (this.m_ExitToApp == true)
			{
				// Settings are saved here, before the form goes away, while the controls still
				// hold the current values.
				CleanUp();
				e.Cancel = false;
			}
			else
			{
				e.Cancel = true;
			}
			base.OnClosing(e);
		}
		
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		/// <summary>
		/// Persists state and stops both filters; it runs only from OnClosing when m_ExitToApp is
		/// set.
		/// </summary>
		private void CleanUp()
		{
			this.SaveSettings();
			this.SaveLists();
			notifyicon.Visible = false;
			cCallMgr.Shutdown();
			cSMSMgr.Status = false;
		}
		#endregion
		#region Routine Start
		private void SetUpComponent()
		{
			// The tab pages are re-added in a fixed order because LoadResources and
			// SIP_EnabledChanged address them by index: 0 main, 1 log, 2 lists, 3 info.
			this.tabctrl.Controls.Clear();
			this.tabctrl.Controls.Add(tabMain);
			this.tabctrl.Controls.Add(tabLog);
			this.tabctrl.Controls.Add(tabList);
			this.tabctrl.Controls.Add(tabInfo);
			tabctrl.SelectedIndex = 0;
			// The copy and paste popup is attached only to the list-name box, the one control
			// whose focus events set tmpTxtBox.
			this.txtNumber.ContextMenu = mnuPop;
			DateTime oToday = System.DateTime.Now;
			// When the beta flag is set and the current year and month both reach fixed
			// thresholds, the form shows a message and closes itself.
			if (bBeta==true && oToday.Year>=2005 && oToday.Month>=12)
			{
				MessageBox.Show(Resources.LoadResource.GetString("Form1.BetaMsg"));
				this.m_ExitToApp=true;
				this.Close();
			}
			// AppPath always ends in a backslash, so storepath does too, and list file names can
			// be appended directly.
			this.storepath = this.AppPath() + "lists\\";
			this.notifyicon.Visible=true;

			// Handlers are attached before Initialize so that any event the call filter raises
			// while initialising, such as device details, already has a handler.
			cCallMgr.DeviceInfo += new Filter.CallFilter.DeviceInfoHandler(this.cCallMgr_DevInfo);
			cCallMgr.CallBlocked += new Filter.CallFilter.CallBlockedHandler(this.cCallMgr_CallBlocked);
			cCallMgr.CallPassed += new Filter.CallFilter.CallPassedHandler(this.cCallMgr_CallPassed);
			cCallMgr.Debug += new Filter.CallFilter.DebugHandler(this.call_Debug);
			cCallMgr.Initialize();
			cSMSMgr.Debug += new Filter.SMSFilter.DebugHandler(this.cSMSMgr_Debug);
			cSMSMgr.SMSBlocked += new Filter.SMSFilter.SMSBlockedHandler(this.cSMSMgr_SMSBlocked);
			notifyicon.MouseDown += new System.Windows.Forms.MouseEventHandler(notifyicon_MouseDown);
			notifyicon.ContextMenu = ctxTray;
			this.mnuOptionSR.Checked = this.oStartup.ExistStartUpSC(AppName());
			// Defaults are set first. Each assignment fires its change handler, which pushes a
			// starting mode, action and disabled state into both filters before stored values are
			// applied.
			this.cboActiveMode.SelectedIndex=0;
			this.cboResponseCall.SelectedIndex =0;
			this.cboResponseSMS.SelectedIndex =0;
			this.chkEnabledCallFilter.Checked=false;
			this.chkEnabledSMSFilter.Checked=false;
			// LoadLists must run before LoadSettings, which checks list items by name and would
			// find none otherwise. LoadResources comes last because it keeps the combo selections
			// that LoadSettings has just restored.
			this.LoadLists();
			this.LoadSettings();
			this.LoadResources();
			this.lstDebug.Visible=false;
		}

		private void SendBack()
		{
			// Bringing the window titled "Desktop" to the foreground moves this form behind it;
			// the form itself is not hidden.
			IntPtr hWnd= FindWindow(null,"Desktop");
			if(hWnd!=IntPtr.Zero)
				SetForegroundWindow(hWnd);
		}
		private void BringFront()
		{
			// Finds this form's own top-level window by its title, so it depends on Text staying
			// unchanged. The main tab is selected before the window is activated.
			IntPtr hWnd = FindWindow(null,this.Text);
			if(hWnd!=IntPtr.Zero)
			{
				tabctrl.SelectedIndex=0;
				SetForegroundWindow(hWnd);
			}
		}
		#endregion
		#region Exit&Options
		private void mnuFileExit_Click(object sender, System.EventArgs e)
		{
			// Setting the flag first lets OnClosing accept the close and run CleanUp.
			this.m_ExitToApp=true;
			this.Close();
		}
		
		private void mnuFileMinimize_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			// Settings and lists are saved before the form moves behind the desktop, so the stored
			// state matches the UI while it runs in the background.
			this.SaveSettings();
			this.SaveLists();
            SendBack();
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		
		private void mnuOptionSR_Click(object sender, System.EventArgs e)
		{
			// The check mark is flipped before acting, so it already shows the new state. A
			// checked item creates a shortcut to the full executable path; an unchecked one
			// removes it by application name.
			this.mnuOptionSR.Checked = !this.mnuOptionSR.Checked;
			string ExecName = this.AppPath()+this.AppName()+".exe";
			if(this.mnuOptionSR.Checked)
			{
				this.oStartup.CreateStartUpSC(ExecName);
			}
			else
			{
				this.oStartup.RemoveStartUpSC(this.AppName());
			}
		}

		private void mnuOptionMin_Click(object sender, System.EventArgs e)
		{
			// Only toggles the mark. The value reaches the registry as InTray when SaveSettings
			// runs, and Form1_Load acts on it at the next start.
			this.mnuOptionMin.Checked = !this.mnuOptionMin.Checked;
		}

		private void mnuOptionLogClear_Click(object sender, System.EventArgs e)
		{
			// Clears both log views and resets their counters; nothing in the filters changes.
			this.lstCallLog.Items.Clear();
			this.lblCounterCall.Text="0";
			this.lstSMSLog.Items.Clear();
			this.lblCounterSMS.Text="0";
		}

		private void mnuOptionReply_Click(object sender, System.EventArgs e)
		{ 
			// The dialog is disposed in finally, so it is released even when ShowDialog throws.
			frmTextSMS f=new frmTextSMS(); try { Components.Dialogs.ShowDialog(f,this); } finally { f.Dispose(); } 
		}

		#endregion
		#region Language
		private void mnuLang_Click(object sender, System.EventArgs e)
		{
			// One handler serves every language item. The sender is the clicked item, whose text
			// ChooseLanguage maps to a culture.
			System.Windows.Forms.MenuItem m = (System.Windows.Forms.MenuItem)sender;
			this.ChooseLanguage(m);
		}
		#endregion
		#region Help
		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			string s="Call SMS Blocker Lite";
			// The version comes from the running assembly's metadata.
			s=s+ "\nv." + this.GetType().Assembly.GetName().Version.ToString();
			s=s+"\n\n" + Resources.LoadResource.GetString("Form1.DevelopedBy");
			s=s+"\nAlex Example";
			MessageBox.Show(s);
		}
		#endregion
		#region ContextMenu
		private void ctxTrayExit_Click(object sender, System.EventArgs e)
		{
			// Reuses the menu exit so that the flag is set and CleanUp runs.
			this.mnuFileExit_Click(sender,e);
		}
		private void ctxLstDelete_Click(object sender, System.EventArgs e)
		{
			// The context menu acts on FocusedItem; when no item has focus, nothing is deleted.
			if (lstLists.FocusedItem==null)
			{
				return;
			}
			// The checked state is read before removal because the item is gone afterwards. Only a
			// checked list changes the active number set.
			bool bChecked = lstLists.FocusedItem.Checked;
			string File = this.storepath + lstLists.FocusedItem.Text + ".lst";
			this.lstLists.Items.Remove(lstLists.FocusedItem);
			// A failure to delete the file is ignored; the item has already left the view.
			try 
			{
				System.IO.File.Delete(File);
			}
			catch{}
			if (bChecked==true)
			{
				// Rebuilds the number set from the lists that are still checked.
				this.ActiveLists(false);
			}
		}

		private void ctxLstChange_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListViewItem oItem = this.lstLists.FocusedItem;
			if (oItem==null) 
			{ 
				return; 
			}
			string sName = oItem.Text;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			using (frmList f=new frmList())
			{
				// The dialog edits the list file by its path; LoadList reads it before the dialog
				// is shown.
				f.sListPath = this.storepath+ sName + ".lst";
				f.LoadList();
				// An unchecked list needs no rebuild now, because ActiveLists reads its file again
				// when it is checked later.
				if (Components.Dialogs.ShowDialog(f,this) ==System.Windows.Forms.DialogResult.OK) 
				{
					// se lista attiva aggiorna liste attive
					if (oItem.Checked) {this.ActiveLists(false);}
				}
			}
		}
		#endregion
		#region PopUp Menu
		private void TextBox_GotFocus(object sender, System.EventArgs e)
		{
			this.tmpTxtBox= sender as System.Windows.Forms.TextBox;
			// The soft input panel is shown while a text box has focus and hidden on LostFocus.
			// Each change fires SIP_EnabledChanged, which resizes the list view.
			this.SIP.Enabled=true;
		}

		private void TextBox_LostFocus(object sender, System.EventArgs e)
		{
			this.tmpTxtBox= null;
			this.SIP.Enabled=false;
		}
		private void mnuPopCopy_Click(object sender, System.EventArgs e)
		{
			if (tmpTxtBox== null) {return;}
			// Copies only the selection; mnuPop_Popup disables this item when nothing is selected.
			Utility.ClipBoard.SetClipboardText(tmpTxtBox.SelectedText);
		}

		private void mnuPopCut_Click(object sender, System.EventArgs e)
		{
			if (tmpTxtBox== null) {return;}
			Utility.ClipBoard.SetClipboardText(tmpTxtBox.SelectedText);
			// Assigning an empty SelectedText removes the copied range from the box.
			tmpTxtBox.SelectedText="";
		}

		private void mnuPopPaste_Click(object sender, System.EventArgs e)
		{
			if (tmpTxtBox== null) {return;}
			// With no selection, the clipboard text replaces the whole box content; otherwise it
			// replaces only the selected range.
			if (tmpTxtBox.SelectionLength==0)
			{
				tmpTxtBox.Text= Utility.ClipBoard.GetClipboardText();
			}
			else
			{
				tmpTxtBox.SelectedText= Utility.ClipBoard.GetClipboardText();
			}
		}

		private void mnuPopSelectAll_Click(object sender, System.EventArgs e)
		{
			if (tmpTxtBox== null) {return;}
			tmpTxtBox.SelectAll();
		}

		private void mnuPop_Popup(object sender, System.EventArgs e)
		{
			// Select All keeps its state; only the three clipboard items depend on the focused box
			// and the clipboard.
			if (tmpTxtBox== null)
			{
				mnuPopCopy.Enabled=false;
				mnuPopCut.Enabled=false;
				mnuPopPaste.Enabled=false;
				return;
			}
			// Copy and Cut need a non-empty selection; Paste needs text on the clipboard.
			mnuPopCopy.Enabled = (tmpTxtBox.SelectionLength> 0);
			mnuPopCut.Enabled = (tmpTxtBox.SelectionLength> 0);
			mnuPopPaste.Enabled = Utility.ClipBoard.IsClipboardTextAvailable();
		}
		#endregion
		#region Routine
		private void chkEnabledCallFilter_CheckStateChanged(object sender, System.EventArgs e)
		{
			// The action combo can be used only while its filter is enabled, and the filter's
			// Status follows the check box directly.
			this.cboResponseCall.Enabled = this.chkEnabledCallFilter.Checked;
			this.cCallMgr.Status= this.chkEnabledCallFilter.Checked;
		}

		private void chkEnabledSMSFilter_CheckStateChanged(object sender, System.EventArgs e)
		{
			this.cboResponseSMS.Enabled = this.chkEnabledSMSFilter.Checked;
			this.cSMSMgr.Status = this.chkEnabledSMSFilter.Checked;
		}

		private void cboResponseCall_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The combo index is cast straight to the enum, so the item order that LoadResources
			// gives the combo must match the enum order.
			this.cCallMgr.ResponseAction= (CallSMSBlocker.Filter.eResponseAction)this.cboResponseCall.SelectedIndex;
		}

		private void cboResponseSMS_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Same direct cast as for calls, so the four SMS entries must follow the
			// eResponseActionSMS order.
			this.cSMSMgr.ResponseAction = (CallSMSBlocker.Filter.eResponseActionSMS)this.cboResponseSMS.SelectedIndex;
		}

		private void cboActiveMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// For reject-all, the hidden-number box is hidden and unchecked. The uncheck fires
			// chkUnknowCaller_CheckStateChanged, which clears the flag in both filters.
			this.chkUnknowCaller.Visible = (this.cboActiveMode.SelectedIndex != (int)Filter.eActionMode.RejectAll);
			if (this.cboActiveMode.SelectedIndex == (int)Filter.eActionMode.RejectAll) {this.chkUnknowCaller.Checked=false;}
			// Both list modes rebuild from the checked lists. Accept-all and reject-all keep
			// whatever number set was last pushed.
			switch (this.cboActiveMode.SelectedIndex)
			{
				case (int)Filter.eActionMode.AcceptFromList:
				{
					this.ActiveLists(false);
					break;
				}
				case (int)Filter.eActionMode.RejectFromList:
				{
					this.ActiveLists(false);
					break;
				}
				// Contacts mode ignores user lists: all checks are cleared and the set is rebuilt
				// from the address book. Clearing the checks fires lstLists_ItemCheck, which does
				// nothing here because the mode is neither list mode.
				case (int)Filter.eActionMode.AcceptOnlyContacts:
				{
					for (int i =0;i< this.lstLists.Items.Count;i++)
					{
						this.lstLists.Items[i].Checked= false;
					}
					this.ActiveLists(true);
					break;
				}
			}
			// The same index goes to both filters, so the combo order must match eActionMode. Any
			// number list for the new mode was already pushed by ActiveLists above.
			this.cCallMgr.ActionMode= (CallSMSBlocker.Filter.eActionMode)this.cboActiveMode.SelectedIndex;
			this.cSMSMgr.ActionMode=(CallSMSBlocker.Filter.eActionMode)this.cboActiveMode.SelectedIndex;
		}

		/// <summary>
		/// New lists are refused once two exist. The file name is the trimmed text box content, and
		/// the empty file is created before the item is added, so a failed create leaves the list
		/// view unchanged. A name whose list file exists is ignored like an empty one, so that
		/// list keeps its numbers.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if (this.lstLists.Items.Count>=2)
			{
				System.Windows.Forms.MessageBox.Show(Resources.LoadResource.GetString("Form1.AlertAddList"));
				this.txtNumber.Text="";
				return;
			}
			string sName = this.txtNumber.Text.Trim();
			if (sName.Length==0 || System.IO.File.Exists(this.storepath + sName +".lst")) {return;}
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				// The writer is closed at once, so the new file is empty and not held open.
				System.IO.StreamWriter fs = System.IO.File.CreateText(this.storepath + sName +".lst");
				fs.Close();
				fs=null;
				System.Windows.Forms.ListViewItem oItem = new System.Windows.Forms.ListViewItem();
				oItem.Text = sName;
				this.lstLists.Items.Add(oItem);
			}
			catch
			{
				// This message covers any failure in creating the file or adding the item.
				System.Windows.Forms.MessageBox.Show(Resources.LoadResource.GetString("frmList.AlertList"));
			}
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			// The box is cleared after both success and failure, but not on the early return for
			// an empty or existing name.
			this.txtNumber.Text="";
		}
		#endregion
		private void chkUnknowCaller_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Both filters receive the same flag.
			this.cCallMgr.RejectUnknowCaller= this.chkUnknowCaller.Checked;
			this.cSMSMgr.RejectUnknowCaller = this.chkUnknowCaller.Checked;
		}
		
		/// <summary>
		/// ItemChecked fires after the checked state changes, so ActiveLists sees the new checks
		/// when it reads Checked. The list set is rebuilt only while a list-based mode is selected.
		/// </summary>
		private void lstLists_ItemCheck(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			if ((this.cboActiveMode.SelectedIndex == (int)Filter.eActionMode.AcceptFromList)|| (this.cboActiveMode.SelectedIndex == (int)Filter.eActionMode.RejectFromList))
			{
				this.ActiveLists(false);
			}
		}
		private void SIP_EnabledChanged(object sender, System.EventArgs e)
		{
			// Only the lists tab, index 2, holds a control that the input panel can cover.
			if (this.tabctrl.SelectedIndex== 2)
			{

				int iH = this.lstLists.Height;
				try 
				{ 
					if (this.SIP.Enabled==true)
					{
						// Example: a visible desktop 180 pixels high with the list top at 40 gives
						// 180 - 40 - 5 = 135 pixels.
						iH = this.SIP.VisibleDesktop.Height - this.lstLists.Top-5;
					}
					else
					{
						// 192 is the height the designer gave lstLists.
						iH=192;
					}
				}
				finally 
				{
					// If reading VisibleDesktop throws, iH still holds the current height, so no
					// resize happens and the exception propagates.
					if (this.lstLists.Height!= iH) {this.lstLists.Height = iH;}
				}
			}
		}

		#region Notify Icon
		private void notifyicon_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Any mouse button on the tray icon brings the form forward; the tray menu is attached
			// separately through ContextMenu.
			BringFront();
		}

		#endregion
		#region EventHandler
		protected void cCallMgr_CallBlocked(TapiInterface.Tapi.Call call)
		{

			// Entries are inserted at index 0, so the log reads latest first. The first column is
			// the local time at which the handler ran.
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(System.DateTime.Now.ToString());
			this.lstCallLog.Items.Insert(0, item);
			string stritem="";
			// The caller name is prefixed only when it is non-empty; for name "" and caller ID
			// "12345" the entry reads "<12345>".
			if (call.CallerIDName!="") {stritem = call.CallerIDName+" ";}
			stritem = stritem + "<"+call.CallerID+">";
			item.SubItems.Add(stritem);
			// The counter is the row count, so it stays in step with the list when the logs are
			// cleared.
			this.lblCounterCall.Text= this.lstCallLog.Items.Count.ToString();
		}
		protected void cCallMgr_CallPassed(TapiInterface.Tapi.Call call)
		{
			
		}
		protected void cCallMgr_DevInfo(CallSMSBlocker.Filter.DevInfo devinfo)
		{
			// Copies each device detail into its label on the info tab.
			this.txtManufacturer.Text=devinfo.Manufacture;
			this.txtModel.Text = devinfo.Model;
			this.txtRevision.Text =devinfo.Revision;
			this.txtSerNo.Text = devinfo.SerialNumber ;
			this.txtSubNo.Text = devinfo.SubscriberNumber;
			this.txtOperator.Text = devinfo.OperatorName;
			this.txtSysType.Text = devinfo.SystemType ;
		}
		private void call_Debug(string str)
		{
			// SetUpComponent hides this list box, yet each debug message is still appended and the
			// last one selected, so the box scrolls to the newest entry.
			this.lstDebug.Items.Add(System.DateTime.Now.ToLongTimeString() + ": "+str);
			this.lstDebug.SelectedIndex= this.lstDebug.Items.Count - 1;
		}
		private void cSMSMgr_Debug(string str)
		{
			this.lstDebug.Items.Add(System.DateTime.Now.ToLongTimeString() + ": "+str);
			this.lstDebug.SelectedIndex = this.lstDebug.Items.Count -1 ;
		}

		private void cSMSMgr_SMSBlocked(string SmsBody, string PhoneNr)
		{
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(System.DateTime.Now.ToString());
			this.lstSMSLog.Items.Insert(0, item);
			// Only the time and the sender are logged; the message body is not shown.
			item.SubItems.Add(PhoneNr);
			this.lblCounterSMS.Text= this.lstSMSLog.Items.Count.ToString();
		}
		#endregion
		#region Settings
		private void LoadSettings()
		{
			int iActionMode=0;
			int iActionCall=0;
			int iActionSMS=0;
			bool bRejectHiddenNumber=false;
			bool bSMSFlt=true;
			bool bCallFlt=true;

			// Each GetSetting call passes a default whose type matches the value read; the
			// language and reply text go straight into static state.
			CallSMSBlocker.Resources.LoadResource.Language = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"Options","Language","en");
			CallSMSBlocker.Filter.SMSHelper.ReplyText= CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"Options","ReplyText","Don't disturb");
			iActionMode = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"Options","ActionMode",0);
			bRejectHiddenNumber = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"Options","HiddenNumbers",false);
			b_startintray = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"Options","InTray",false);
			// The language menu item is found by reflection as "mnuLang" plus the culture name,
			// compared without regard to case; "zh-CHS" and "zh-CHT" lose their "zh-" to match
			// mnuLangCHS and mnuLangCHT.
			System.Windows.Forms.MenuItem m_lang = this.GetControlByName("mnuLang" + CallSMSBlocker.Resources.LoadResource.Language.Replace("zh-", "")) as System.Windows.Forms.MenuItem;
			// Ticks the saved language's menu item.
			m_lang.Checked=true;
			bCallFlt = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"CallFilter","Enable",true);
			iActionCall = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"CallFilter","Action",0);

			bSMSFlt = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"SMSFilter","Enable",true);
			iActionSMS = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle,"SMSFilter","Action",0);
			
            // Active list names are stored as Active1 to ActiveN, with N in Count, and reading
            // stops at the first empty name. Checking items here fires lstLists_ItemCheck, but
            // cboActiveMode still holds index 0 from SetUpComponent, so no rebuild happens yet.
            int iCount = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle, "Lists", "Count", 0);
			for (int i=1; i <= iCount; i++)
			{
                string sName = CallSMSBlocker.Utility.RegSetting.GetSetting(AppTitle, "Lists", "Active" + i.ToString(), "");
				if (sName=="") {break;}
				// trova item
				for (int j = 0; j< this.lstLists.Items.Count;j++)
				{
					if (	this.lstLists.Items[j].Text== sName)
					{
						this.lstLists.Items[j].Checked= true;
					}
				}
			}
			// Setting the mode after the checks fires cboActiveMode_SelectedIndexChanged, which
			// builds the active numbers from the lists just checked. A stored index of 0 matches
			// the current one, so no event fires.
			this.cboActiveMode.SelectedIndex=iActionMode;
			this.cboResponseCall.SelectedIndex=iActionCall;
			this.cboResponseSMS.SelectedIndex=iActionSMS;
			this.chkEnabledCallFilter.Checked = bCallFlt;
			this.chkEnabledSMSFilter.Checked = bSMSFlt;
			this.chkUnknowCaller.Checked= bRejectHiddenNumber;
			this.mnuOptionMin.Checked = b_startintray;
		}
		private void SaveSettings()
		{
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Options", "Language", CallSMSBlocker.Resources.LoadResource.Language);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Options", "ActionMode", this.cboActiveMode.SelectedIndex);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Options", "HiddenNumbers", this.chkUnknowCaller.Checked);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Options", "InTray", this.mnuOptionMin.Checked);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Options", "ReplyText", CallSMSBlocker.Filter.SMSHelper.ReplyText);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "CallFilter", "Enable", this.chkEnabledCallFilter.Checked);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "CallFilter", "Action", this.cboResponseCall.SelectedIndex);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "SMSFilter", "Enable", this.chkEnabledSMSFilter.Checked);
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "SMSFilter", "Action", this.cboResponseSMS.SelectedIndex);
			// i counts only checked lists, so names are written without gaps. Example: A checked,
			// B unchecked and C checked give Active1=A, Active2=C and Count=2. Older Active
			// entries above Count stay in the registry, but LoadSettings reads no further than
			// Count.
			int i =0;
			for (int j=0; j < this.lstLists.Items.Count; j++)
			{
				if (this.lstLists.Items[j].Checked==true) 
				{
					i=i+1;
                    CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Lists", "Active" + i.ToString(), this.lstLists.Items[j].Text);
				}
			}
            CallSMSBlocker.Utility.RegSetting.SaveSetting(AppTitle, "Lists", "Count", i);
		}
		
		#endregion
		#region ActiveListManager
		/// <summary>
		/// Builds the number set shared by both filters. True reads every contact in Pocket
		/// Outlook; false reads the checked .lst files.
		/// </summary>
		private void ActiveLists(bool bcontacts)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			ArrayList oArr = new ArrayList();
			if (bcontacts)
			{
				PocketOutlook.POApplication m_App = new PocketOutlook.POApplication();
				m_App.Logon();
                int olFolderContacts = 10;
				PocketOutlook.ItemCollection m_Items = m_App.GetDefaultFolder(olFolderContacts).Items;
				for(int i = 0; i < m_Items.Count; i++)
				{
					// Contact items are indexed from 1, hence Item(i+1).
					PocketOutlook.Contact m_Contact = (PocketOutlook.Contact)m_Items.Item(i+1);
					// Ten phone, fax, radio and pager fields are read for each contact. Each
					// non-empty one is normalised and added until AddStripNumber's cap is reached.
					if (m_Contact.HomeTelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.HomeTelephoneNumber);
					}
					if (m_Contact.Home2TelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.Home2TelephoneNumber);
					}
					if (m_Contact.HomeFaxNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.HomeFaxNumber);
					}
					if (m_Contact.MobileTelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.MobileTelephoneNumber);
					}
					if (m_Contact.RadioTelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.RadioTelephoneNumber);
					}
					if (m_Contact.BusinessTelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.BusinessTelephoneNumber);
					}
					if (m_Contact.Business2TelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.Business2TelephoneNumber);
					}
					if (m_Contact.BusinessFaxNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.BusinessFaxNumber);
					}
					if (m_Contact.CarTelephoneNumber.Length != 0)
					{
						AddStripNumber(ref oArr, m_Contact.CarTelephoneNumber);
					}
					if (m_Contact.PagerNumber.Length!= 0)
					{
						AddStripNumber(ref oArr, m_Contact.PagerNumber);
					}
				}
				m_App.Logoff();
				m_App.Dispose();
				m_App=null;
			}
			else
			{
				for(int i=0;i< this.lstLists.Items.Count;i++)
				{
					if (this.lstLists.Items[i].Checked==true)
					{
						// Any unreadable list file is skipped as a whole, and other checked lists
						// still load. Each line is split as CSV and field 1 is taken as the
						// number. A line with fewer than two fields is skipped, and reading goes
						// on with the next line.
						try
						{
							string sListName = this.storepath + this.lstLists.Items[i].Text + ".lst";
							System.IO.StreamReader sr = new StreamReader(sListName);
                            string stmp = sr.ReadLine();
							while(stmp!=null)
							{
                                string[] sFields = CallSMSBlocker.Utility.CSV.SplitRow(stmp);
								if (sFields.Length > 1) {this.AddStripNumber(ref oArr,sFields[1]);}
								stmp = sr.ReadLine();
							}
							sr.Close();
							sr=null;
						}
						catch{}
					}
				}
			}
			// AddStripNumber adds nothing once the list holds more than ten entries, so the list
			// never exceeds eleven. This branch therefore runs with exactly eleven: the user is
			// warned and the loop removes index 10, leaving ten numbers.
			if (oArr.Count>10) 
			{ 
				System.Windows.Forms.MessageBox.Show(Resources.LoadResource.GetString("Form1.AlertActiveNumbers")+"\n"+Resources.LoadResource.GetString("Form1.AlertActiveNumbers2"));
				for (int i =10;i<oArr.Count;i++)
				{
					oArr.RemoveAt(i);
				}
			}
			// ToArray is called twice, so each filter receives its own array.
			this.cCallMgr.ListNumbers = (string[])oArr.ToArray(typeof(string));
			this.cSMSMgr.ListNumbers = (string[])oArr.ToArray(typeof(string));
			// The main tab shows the count actually sent to the filters.
			this.lblCounterActiveNumbers.Text= oArr.Count.ToString();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		#endregion
		#region PersistFileManager
		private void LoadLists()
		{
			// Creates the folder on first run so that GetFiles has a directory to read.
			if (!System.IO.Directory.Exists(this.storepath))
			{
				this.CreateStoreFile();
			}
			try
			{
				string[] sFiles = System.IO.Directory.GetFiles(this.storepath,"*.lst");
				// The view is cleared only after GetFiles succeeds; if GetFiles throws, the
				// existing items stay.
				this.lstLists.Items.Clear();
				for (int i=0;i<sFiles.Length;i++)
				{
					// Files at indices 0 to 2 are listed, and any later file is deleted from disk.
					// Example: five .lst files give three items and two deleted files. An error
					// anywhere in the loop ends it silently.
					if (i<=2)
					{
						System.Windows.Forms.ListViewItem oItem = new System.Windows.Forms.ListViewItem();
						oItem.Text = System.IO.Path.GetFileNameWithoutExtension(sFiles[i]);
						this.lstLists.Items.Add(oItem);
					}
					else
					{
						System.IO.File.Delete(sFiles[i]);
					}
				}
			}
			catch{}
		}
		private void SaveLists()
		{
		}

		private void CreateStoreFile()
		{
			System.IO.Directory.CreateDirectory(this.storepath);
		}
		#endregion
		#region Ext Routine
		private void ChooseLanguage(System.Windows.Forms.MenuItem menuitem)
		{
			// Clicking the language already in use does nothing.
			if (menuitem.Checked==true) {return;}
			string cultureName="en";
			// Matched against the fixed menu texts, which LoadResources never changes; any other
			// text leaves "en".
			switch (menuitem.Text)
			{
				case "Italiano":
					cultureName="it";
					break;
				case "English":
					cultureName="en";
					break;
				case "Français":
					cultureName="fr";
					break;
				case "Deutsch":
					cultureName="de";
					break;
				case "Español":
					cultureName="es";
					break;
				case "S-Chinese":
					cultureName="zh-CHS";
					break ;
				case "T-Chinese":
					cultureName="zh-CHT";
					break;
			}
			try
			{
                // If setting the language or loading the texts throws, the warning is shown and
                // the check marks stay as they were.
                CallSMSBlocker.Resources.LoadResource.Language = cultureName;
				LoadResources();
				for ( int i =0; i < this.mnuOptionLang.MenuItems.Count; i++)
				{
					// The Asiatic submenu parent is skipped here, and its child items are cleared
					// in the next loop, so afterwards only the chosen item is checked.
					if (this.mnuOptionLang.MenuItems[i].Text != "Asiatic")
					{
						this.mnuOptionLang.MenuItems[i].Checked=false;
					}
				}
				for (int i =0; i< this.mnuLangAsiatic.MenuItems.Count; i++)
				{
					this.mnuLangAsiatic.MenuItems[i].Checked=false;
				}
				menuitem.Checked=true;
			}
			catch
			{
				MessageBox.Show( string.Format(Resources.LoadResource.GetString("LanguageWarning"),menuitem.Text));
			}
		}
		private void LoadResources()
		{
			// Tab pages are addressed by index, relying on the order set in SetUpComponent.
			this.tabctrl.TabPages[0].Text= Resources.LoadResource.GetString("Form1.tabctrl.tabMain");
			this.tabctrl.TabPages[1].Text = Resources.LoadResource.GetString("Form1.tabctrl.tabLog");
			this.tabctrl.TabPages[2].Text =Resources.LoadResource.GetString("Form1.tabctrl.tabList");
			this.tabctrl.TabPages[3].Text =Resources.LoadResource.GetString("Form1.tabctrl.tabInfo");
			this.mnuFileExit.Text =Resources.LoadResource.GetString("Form1.mnuFileExit");
			this.mnuFileMinimize.Text = Resources.LoadResource.GetString("Form1.mnuFileMinimize");
			this.mnuOptionMin.Text= Resources.LoadResource.GetString("Form1.mnuOptionMin");
			this.mnuOptionSR.Text= Resources.LoadResource.GetString("Form1.mnuOptionSR");
			this.mnuOption.Text= Resources.LoadResource.GetString("Form1.mnuOption");
			this.mnuOptionLog.Text= Resources.LoadResource.GetString("Form1.mnuOptionLog");
			this.mnuOptionLogClear.Text= Resources.LoadResource.GetString("Form1.mnuOptionLogClear");
			this.mnuOptionReply.Text= Resources.LoadResource.GetString("Form1.mnuOptionReply");
			this.mnuAbout.Text= Resources.LoadResource.GetString("Form1.mnuAbout");
			this.ctxTrayExit.Text= Resources.LoadResource.GetString("Form1.ctxTrayExit");
			this.ctxTrayShow.Text= Resources.LoadResource.GetString("Form1.ctxTrayShow");
			ctxTrayMode0.Text = Resources.LoadResource.GetString("Mode0");
			ctxTrayMode1.Text = Resources.LoadResource.GetString("Mode1");
			ctxTrayMode2.Text = Resources.LoadResource.GetString("Mode2");
			ctxTrayMode3.Text = Resources.LoadResource.GetString("Mode3");
			ctxTrayMode4.Text = Resources.LoadResource.GetString("Mode4");
			this.ctxLstChange.Text= Resources.LoadResource.GetString("Form1.ctxLstChange");
			this.ctxLstDelete.Text= Resources.LoadResource.GetString("Form1.ctxLstDelete");
			this.mnuPopCopy.Text = Resources.LoadResource.GetString("Copy");
			this.mnuPopCut.Text = Resources.LoadResource.GetString("Cut");
			this.mnuPopPaste.Text = Resources.LoadResource.GetString("Paste");
			this.mnuPopSelectAll.Text = Resources.LoadResource.GetString("SelectAll");
			this.mnuOptionLang.Text = Resources.LoadResource.GetString("Form1.mnuOptionLang");

			// Items.Clear resets the selection, so the three indices are saved first and restored
			// after the items are re-added. Restoring fires the change handlers again, which push
			// the values to the filters and, in list modes, rebuild the active lists.
			int iMode = this.cboActiveMode.SelectedIndex;
			int iCall = this.cboResponseCall.SelectedIndex;
			int iSMS = this.cboResponseSMS.SelectedIndex;

			this.lblOperatingMode.Text = Resources.LoadResource.GetString("Form1.lblOperatingMode");
			this.cboActiveMode.Items.Clear();
			this.cboActiveMode.Items.Add(Resources.LoadResource.GetString("Mode0"));
			this.cboActiveMode.Items.Add(Resources.LoadResource.GetString("Mode1"));
			this.cboActiveMode.Items.Add(Resources.LoadResource.GetString("Mode2"));
			this.cboActiveMode.Items.Add(Resources.LoadResource.GetString("Mode3"));
			this.cboActiveMode.Items.Add(Resources.LoadResource.GetString("Mode4"));
			this.chkUnknowCaller.Text= Resources.LoadResource.GetString("Form1.chkUnknowCaller");
			this.lblActiveNumbers.Text= Resources.LoadResource.GetString("Form1.lblActiveNumbers");
			this.chkEnabledCallFilter.Text = Resources.LoadResource.GetString("Form1.chkEnabledCallFilter");
			this.lblActionCall.Text = Resources.LoadResource.GetString("Form1.lblAction");
			this.chkEnabledSMSFilter.Text = Resources.LoadResource.GetString("Form1.chkEnabledSMSFilter");
			this.lblActionSMS.Text = Resources.LoadResource.GetString("Form1.lblAction");
			this.cboResponseCall.Items.Clear();
			this.cboResponseCall.Items.Add(Resources.LoadResource.GetString("ActionCall0"));
			this.cboResponseCall.Items.Add(Resources.LoadResource.GetString("ActionCall1"));
			this.cboResponseCall.Items.Add(Resources.LoadResource.GetString("ActionCall2"));
			// The SMS combo gets four entries here, so a stored SMS action index must be 0 to 3
			// when it is restored below.
			this.cboResponseSMS.Items.Clear();
			this.cboResponseSMS.Items.Add(Resources.LoadResource.GetString("ActionSMS0"));
			this.cboResponseSMS.Items.Add(Resources.LoadResource.GetString("ActionSMS1"));
			this.cboResponseSMS.Items.Add(Resources.LoadResource.GetString("ActionSMS2"));
			this.cboResponseSMS.Items.Add(Resources.LoadResource.GetString("ActionSMS3"));
			this.cboActiveMode.SelectedIndex=iMode;
			this.cboResponseCall.SelectedIndex=iCall;
			this.cboResponseSMS.SelectedIndex =iSMS;

			this.lblCallLog.Text= Resources.LoadResource.GetString("Form1.lblCallLog");
			this.lblSMSLog.Text = Resources.LoadResource.GetString("Form1.lblSMSLog");
			this.btnAdd.Text = Resources.LoadResource.GetString("Form1.btnAdd");
			this.lblOperator.Text = Resources.LoadResource.GetString("Form1.lblOperator");
			this.lblManufacture.Text= Resources.LoadResource.GetString("Form1.lblManufacture");
			this.lblModel.Text= Resources.LoadResource.GetString("Form1.lblModel");
			this.lblVersion.Text= Resources.LoadResource.GetString("Form1.lblVersion");
			this.lblSerialNumber.Text = Resources.LoadResource.GetString("Form1.lblSerialNumber");
			this.lblSubscribeCode.Text= Resources.LoadResource.GetString("Form1.lblSubscribeCode");
			this.lblSystem.Text= Resources.LoadResource.GetString("Form1.lblSystem");
		}
		private string AppPath()
		{
			// The path of the first module locates the executable, and the directory always gets a
			// trailing backslash so that file names can be appended.
			string sPath = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
			string sReturn = Path.GetDirectoryName(sPath);
			if (!sReturn.EndsWith("\\")) {sReturn =sReturn + "\\";}
			return sReturn;
		}

		private string AppName()
		{
			string sPath = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
			// The name without its extension is used as the startup shortcut name;
			// mnuOptionSR_Click adds ".exe" back for the target path.
			return Path.GetFileNameWithoutExtension(sPath);
		}
		public object GetControlByName(string Name)
		{
			// The lookup ignores case and includes private fields, so "mnuLangIT" finds mnuLangit.
			// Null is returned when no field has that name.
			FieldInfo oField  = this.GetType().GetField(Name,BindingFlags.Public | 
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (oField ==null)
			{
				return null;
			}
			else
			{
				return oField.GetValue(this);
			}
		}
		public string  GetControlName(object SourceControl)
		{
			FieldInfo[] oFields  = this.GetType().GetFields(BindingFlags.Public | 
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
			// Fields are scanned in reflection order, and the first whose value equals the
			// argument wins; null means no field matched.
			for (int i =0;i < oFields.Length; i++)
			{
				if (oFields[i].GetValue(this).Equals(SourceControl))
				{
					return oFields[i].Name;
				}
			}
			return null;
		}
		/// <summary>
		/// Normalises one phone number and appends it to the list used for matching. Nothing is
		/// added once the list already holds more than ten entries. Leading zeros are trimmed, and
		/// then only the characters '0' to '9' are kept. For example, "0 12-34"
		/// becomes "1234". If no digit survives, nothing is added, so a number made only of
		/// punctuation leaves the list unchanged.
		/// </summary>
		private void AddStripNumber(ref ArrayList myarray,string number)
		{
			if (myarray.Count>10) {return;}
			string sNumber=null;
			// A leading '+' is followed by a country code whose length CountryCodeLength works
			// out, and the plus and that code are cut off before zero trimming. Example: "+390612"
			// has a code length of 2 for "39", which leaves "0612", and trimming then gives "612".
			if (number[0]=='+')
			{
				int l = this.CountryCodeLength(number.Substring(1));
				number= number.Substring(1+l,(number.Length-(1+l)));
			}
			// Trimming stops at the first character that is not '0', including a space. So "+39
			// 0612" leaves " 0612", which keeps its zero and yields "0612".
			number=number.TrimStart('0');
			for (int i=0;i < number.Length;i++)
			{
				if (number[i]>='0' && number[i]<='9')
				{
					// sNumber starts as null and concatenating a char onto null gives a
					// one-character string, so null after the loop means no digit was found.
					sNumber = sNumber +number[i];
				}
			}
			if (sNumber!=null) {myarray.Add(sNumber);}
		}
		/// <summary>
		/// Returns how many leading digits form the country code: one for a first digit of 1 or 7,
		/// otherwise two or three depending on the second digit, and 0 when the first character is
		/// not 1 to 9. Example: "441234" gives 2 because its second digit is not '2', while
		/// "421234" gives 3.
		/// </summary>
		private int CountryCodeLength(string number)
		{
			switch (number[0])
			{
				case '1':
					return 1;
				case '2':
					if (number[1] == '0' || number[1] == '7')
					{return 2;}
					else
					{return 3;}
				case '3':
					if (number[1] == '5' || number[1] == '7' || number[1] == '8')
					{ return 3; }
					else
					{return 2; }
				case '4':
					if (number[1] == '2')
					{return 3; }
					else
					{return 2; }
				case '5' :
					if (number[1] == '0' || number[1] == '9')
					{ return 3; }
					else
					{ return 2; }
				case '6':
					if (number[1] == '7' || number[1] == '8' || number[1] == '9')
					{return 3;}
					else
					{return 2;}
				case '7':
					return 1 ;
				case '8':
					if (number[1] == '0' || number[1] == '3' || number[1] == '5' ||
					    number[1] == '7' || number[1] == '8'|| number[1] == '9')
					{ return 3; }
					else
					{return 2; }
				case '9' :
					if (number[1] == '6' || number[1] == '7' || number[1] == '9')
					{ return 3; }
					else
					{return 2; }
				default:
					return 0;
			}
		}
		#endregion
		private void ctxTrayShow_Click(object sender, System.EventArgs e)
		{
			// Same lookup as BringFront: the form's own title finds its window, and the main tab
			// is selected before activation.
			IntPtr hWnd = FindWindow(null,this.Text);
			if (hWnd != IntPtr.Zero)
			{
				tabctrl.SelectedIndex = 0;
				SetForegroundWindow(hWnd);
			}
		}

		private void ctxTrayMode0_Click(object sender, System.EventArgs e)
		{
			// Each tray mode item sets the combo, so the change runs through
			// cboActiveMode_SelectedIndexChanged exactly like a choice on the main tab.
			this.cboActiveMode.SelectedIndex= (int)Filter.eActionMode.AcceptAll;
		}

		private void ctxTrayMode1_Click(object sender, System.EventArgs e)
		{
			this.cboActiveMode.SelectedIndex= (int)Filter.eActionMode.RejectAll;
		}

		private void ctxTrayMode2_Click(object sender, System.EventArgs e)
		{
			this.cboActiveMode.SelectedIndex= (int)Filter.eActionMode.AcceptFromList;
		}

		private void ctxTrayMode3_Click(object sender, System.EventArgs e)
		{
			this.cboActiveMode.SelectedIndex= (int)Filter.eActionMode.RejectFromList;
		}

		private void ctxTrayMode4_Click(object sender, System.EventArgs e)
		{
			this.cboActiveMode.SelectedIndex= (int)Filter.eActionMode.AcceptOnlyContacts;
		}
		/// <summary>
		/// coredll.dll is the Windows CE core library that exports these window functions.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("coredll.dll")]
		private static extern IntPtr FindWindow(string classname, string title);

		
		#region Main
		static void Main()
		{
			// Runs the message loop on the form. The loop ends when the form closes, which
			// OnClosing allows only after an exit menu item.
			Application.Run(new Form1());
		}
		#endregion
	}
}
