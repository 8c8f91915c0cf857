/*
 * Borderless dialog for editing an automatic reply of up to 160 characters, with a live character
 * count. It starts from the shared SMSHelper.ReplyText when that is not empty. OK rejects blank
 * text; otherwise it stores the trimmed text back there and closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace CallSMSBlocker
{
	public class frmTextSMS : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox txtReply;
		private System.Windows.Forms.Label lblCounter;
		private System.Windows.Forms.Label lblChars;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button btnOk;

		public frmTextSMS()
		{
			InitializeComponent();
			LoadResources();
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.txtReply = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.lblCounter = new System.Windows.Forms.Label();
			this.lblChars = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(8, 8);
			this.lblTitle.Size = new System.Drawing.Size(215, 16);
			this.lblTitle.Text = "Insert text for reply:";
			// 
			// txtReply
			// 
			this.txtReply.Location = new System.Drawing.Point(8, 32);
			this.txtReply.MaxLength = 160;
			this.txtReply.Multiline = true;
			this.txtReply.Size = new System.Drawing.Size(215, 88);
			this.txtReply.Text = "Don't disturb";
			this.txtReply.TextChanged += new System.EventHandler(this.txtReply_TextChanged);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(152, 128);
			this.btnOk.Size = new System.Drawing.Size(72, 24);
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// lblCounter
			// 
			this.lblCounter.Location = new System.Drawing.Point(8, 136);
			this.lblCounter.Size = new System.Drawing.Size(80, 16);
			this.lblCounter.Text = "Chars:";
			// 
			// lblChars
			// 
			this.lblChars.Location = new System.Drawing.Point(96, 136);
			this.lblChars.Size = new System.Drawing.Size(48, 16);
			this.lblChars.Text = "0";
			// 
			// frmTextSMS
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ClientSize = new System.Drawing.Size(230, 160);
			this.Controls.Add(this.lblChars);
			this.Controls.Add(this.lblCounter);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.txtReply);
			this.Controls.Add(this.lblTitle);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Location = new System.Drawing.Point(5, 50);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Call SMS Blocker";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmTextSMS_Paint);

		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Whitespace-only text counts as empty and keeps the dialog open.
			if(this.txtReply.Text.Trim().Length==0){
				MessageBox.Show(Resources.LoadResource.GetString("AlertTextReply"));
				return;
			}
			CallSMSBlocker.Filter.SMSHelper.ReplyText = this.txtReply.Text.Trim();
			this.DialogResult = DialogResult.OK;
		}

		private void txtReply_TextChanged(object sender, System.EventArgs e)
		{
			// Counts untrimmed characters, so the shown number can exceed the length stored on OK.
			this.lblChars.Text = this.txtReply.Text.Length.ToString();
		}

		private void LoadResources()
		{
			if(Filter.SMSHelper.ReplyText != ""){
				this.txtReply.Text = Filter.SMSHelper.ReplyText;
			}
			// Needed when the designer text is kept: that text was set before TextChanged was
			// wired, so lblChars would still show 0.
			this.lblChars.Text = this.txtReply.Text.Length.ToString();

			this.lblCounter.Text = Resources.LoadResource.GetString("frmTextSMS.lblCounter");
			this.lblTitle.Text = Resources.LoadResource.GetString("frmTextSMS.lblTitle");
			this.btnOk.Text = Resources.LoadResource.GetString("frmTextSMS.btnOk");
		}

		/// <summary>
		/// Draws a double black frame in place of the missing border, around the whole form also
		/// when only a part of it is repainted.
		/// </summary>
		private void frmTextSMS_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			using (Pen pen = new Pen(Color.Black))
			{
				e.Graphics.DrawRectangle(pen, this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2);
				e.Graphics.DrawRectangle(pen, this.ClientRectangle.X + 2, this.ClientRectangle.Y + 2, this.ClientRectangle.Width - 4, this.ClientRectangle.Height - 4);
			}
		}
	}
}
