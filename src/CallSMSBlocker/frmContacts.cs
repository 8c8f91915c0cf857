/*
 * Shows the phone numbers of the Pocket Outlook contacts as checkable name and number rows,
 * filtered by category, and copies the ticked pairs into the caller's ListView held in lstView.
 * Load shows every contact and fills the category box once. Choosing a category reloads the rows.
 * KeepTicks saves the ticks into ticked before each reload and before Ok, so ticks survive
 * filtering. lstView must be assigned before the form loads, because IsInList reads its items for
 * every row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using PocketOutlook;

namespace CallSMSBlocker
{
	/// <summary>
	/// Summary description for frmContacts.
	/// </summary>
	public class frmContacts : System.Windows.Forms.Form, IDisposable
	{
        /// <summary>
        /// Folder id passed to GetDefaultFolder; the items of that folder are read as Contact
        /// objects.
        /// </summary>
        private const int folderContactsConst = 10;
        private System.Windows.Forms.ListView lstContacts;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ColumnHeader name;
        private System.Windows.Forms.ColumnHeader numero;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label lblCategory;
        private System.Windows.Forms.ComboBox cboCategory;
        private System.Windows.Forms.ContextMenu ctxContacts;
        private System.Windows.Forms.MenuItem ctxmnuSelectAll;
        private System.Windows.Forms.MenuItem ctxmnuUnselectAll;
        private System.Windows.Forms.Button btnOk;

        /// <summary>
        /// Replaced on every load and disposed in the Closing handler.
        /// </summary>
        private POApplication poApp;
        private ItemCollection poicContactsCollection;
		
        /// <summary>
        /// Supplied by the caller. It decides which rows start ticked, and Ok appends to it. Two
        /// rows count as the same when their first-column text and second-column number are equal.
        /// </summary>
        public ListView lstView;
        /// <summary>
        /// Stays true only through the first load, so the category box is built once from all
        /// contacts. Later filtered loads leave its entries unchanged.
        /// </summary>
        private bool initcategory=true;
        /// <summary>
        /// The ticked rows as "name\nnumber", kept while the category filter reloads the rows.
        /// </summary>
        private System.Collections.ArrayList ticked=new System.Collections.ArrayList();


        public frmContacts()
        {
            InitializeComponent();
            // Replaces the designer texts with strings from the resource loader.
            LoadResources();
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);		
		}

		#region Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstContacts = new System.Windows.Forms.ListView();
            this.name = new System.Windows.Forms.ColumnHeader();
            this.numero = new System.Windows.Forms.ColumnHeader();
            this.ctxContacts = new System.Windows.Forms.ContextMenu();
            this.ctxmnuSelectAll = new System.Windows.Forms.MenuItem();
            this.ctxmnuUnselectAll = new System.Windows.Forms.MenuItem();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.lblCategory = new System.Windows.Forms.Label();
            this.cboCategory = new System.Windows.Forms.ComboBox();
            // 
            // lstContacts
            // 
            this.lstContacts.CheckBoxes = true;
            this.lstContacts.Columns.Add(this.name);
            this.lstContacts.Columns.Add(this.numero);
            this.lstContacts.ContextMenu = this.ctxContacts;
            this.lstContacts.FullRowSelect = true;
            this.lstContacts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstContacts.Location = new System.Drawing.Point(8, 32);
            this.lstContacts.Size = new System.Drawing.Size(224, 200);
            this.lstContacts.View = System.Windows.Forms.View.Details;
            // 
            // name
            // 
            this.name.Text = "Name";
            this.name.Width = 105;
            // 
            // numero
            // 
            this.numero.Text = "Number";
            this.numero.Width = 112;
            // 
            // ctxContacts
            // 
            this.ctxContacts.MenuItems.Add(this.ctxmnuSelectAll);
            this.ctxContacts.MenuItems.Add(this.ctxmnuUnselectAll);
            // 
            // ctxmnuSelectAll
            // 
            this.ctxmnuSelectAll.Text = "Select all";
            this.ctxmnuSelectAll.Click += new System.EventHandler(this.ctxmnuSelectAll_Click);
            // 
            // ctxmnuUnselectAll
            // 
            this.ctxmnuUnselectAll.Text = "Unselect all";
            this.ctxmnuUnselectAll.Click += new System.EventHandler(this.ctxmnuUnselectAll_Click);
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
            // lblCategory
            // 
            this.lblCategory.Location = new System.Drawing.Point(8, 8);
            this.lblCategory.Size = new System.Drawing.Size(72, 16);
            this.lblCategory.Text = "Category";
            // 
            // cboCategory
            // 
            this.cboCategory.Location = new System.Drawing.Point(80, 8);
            this.cboCategory.Size = new System.Drawing.Size(152, 21);
            this.cboCategory.SelectedIndexChanged += new System.EventHandler(this.cboCategory_SelectedIndexChanged);
            // 
            // frmContacts
            // 
            this.ClientSize = new System.Drawing.Size(234, 270);
            this.Controls.Add(this.cboCategory);
            this.Controls.Add(this.lblCategory);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lstContacts);
            this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.Menu = this.mainMenu1;
            this.Text = "Call SMS Blocker";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmContacts_Closing);
            this.Load += new System.EventHandler(this.frmContacts_Load);

        }
		#endregion

		private void frmContacts_Load(object sender, System.EventArgs e)
		{
			// An empty filter shows every contact.
			LoadContacts();
		}


        private void LoadContacts()
        {
            LoadContacts(string.Empty);
        }
        
        private void LoadContacts(string categoryselected)
        {
            // Each load disposes the previous application object, creates a new one and logs on,
            // reads the contacts, then logs off. The last object is disposed when the form closes.
            Cursor.Current=Cursors.WaitCursor;
            //Instancia el Objeto
            if (poApp!=null) {poApp.Dispose();}
            poApp=new POApplication();

            // Logon comes before GetDefaultFolder. The matching Logoff runs only after all rows
            // are built.
            poApp.Logon();
            poicContactsCollection=poApp.GetDefaultFolder(folderContactsConst).Items;
 
            lstContacts.BeginUpdate();
            //Limpiar ListView
            KeepTicks();
            lstContacts.Items.Clear();

            if (initcategory)
            {
                cboCategory.Items.Clear();
                // The empty first entry lets the user return to all contacts. Its text is the
                // empty string, which the filter treats as showing everything.
                cboCategory.Items.Add(string.Empty);
            }

            for (int i=0;i<poicContactsCollection.Count;i++)
            {
                // Item is indexed from 1, so loop index i reads item i+1.
                Contact contact= (Contact)poicContactsCollection.Item(i+1);

                if (initcategory)
                {
                    AddCategory(contact);
                }

                // Categories holds all of a contact's categories in one comma-separated string; each
                // is trimmed and must equal the selection. An empty selection shows every contact.
                bool inCategory=(categoryselected == string.Empty);
                foreach (string category in contact.Categories.Split(new char[] {','}))
                {
                    // For example, Categories "Work, Family" splits into "Work" and " Family". The
                    // trimmed "Family" then matches a selection of "Family".
                    if (category.Trim() == categoryselected) {inCategory=true;}
                }
                if (inCategory)
                {
                    // One contact may add several rows, one per non-empty number.
                    AddItemListView(contact);
                }
            }
            


            lstContacts.EndUpdate();
            initcategory=false;
            poApp.Logoff();
            Cursor.Current=Cursors.Default;
        }


        /// <summary>
        /// Adds each trimmed category that is not in the box yet. A contact without categories
        /// yields one empty string, which matches the empty first entry and adds nothing.
        /// </summary>
        private void AddCategory(Contact pa)
        {
            string[] categoryArray=null;
            string categories=pa.Categories;

            categoryArray=categories.Split(new char[] {','});
 
            foreach (string category in categoryArray)
            {
                string newcategory=category.Trim();

                if (!cboCategory.Items.Contains(newcategory))
                {
                    cboCategory.Items.Add(newcategory);
                }
            }
        }

        private void frmContacts_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases the application object created by the last load.
            poApp.Dispose();
            poApp=null;
        }


        /// <summary>
        /// Builds one row for each non-empty number field, in a fixed order from home to pager, and
        /// repeats FileAs as the name on each row. The same array is reused between rows. If two
        /// fields hold the same number, two rows appear, but ticked stores one key for both.
        /// </summary>
        private void AddItemListView(Contact pa)
        {
            string[] arr=new string[2];
			
            arr[0]=pa.FileAs;
            //Telefono particular
            if (pa.HomeTelephoneNumber.Length>0)
            {
                arr[1]=pa.HomeTelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //Telefono particular 2 
            if (pa.Home2TelephoneNumber.Length>0)
            {
                arr[1]=pa.Home2TelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //Fax particular
            if (pa.HomeFaxNumber.Length>0)
            {
                arr[1]=pa.HomeFaxNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //telefono celular
            if (pa.MobileTelephoneNumber.Length>0)
            {
                arr[1]=pa.MobileTelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //telefono de radio
            if (pa.RadioTelephoneNumber.Length>0)
            {
                arr[1]=pa.RadioTelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }
            //telefono comercial
            if (pa.BusinessTelephoneNumber.Length>0)
            {
                arr[1]=pa.BusinessTelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //telefono comercial 2
            if (pa.Business2TelephoneNumber.Length>0)
            {
                arr[1]=pa.Business2TelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //telefono comercial fax
            if (pa.BusinessFaxNumber.Length>0)
            {
                arr[1]=pa.BusinessFaxNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //telefono de auto
            if (pa.CarTelephoneNumber.Length>0)
            {
                arr[1]=pa.CarTelephoneNumber;
                AddListViewItem(new ListViewItem(arr));
            }

            //localizador
            if (pa.PagerNumber.Length>0)
            {
                arr[1]=pa.PagerNumber;
                AddListViewItem(new ListViewItem(arr));
            }

        }

        private void AddListViewItem(ListViewItem dInfo)
        {
            // A row starts ticked when the same name and number pair is already in lstView, so
            // reopening the dialog shows what is already listed, or when it was ticked before the
            // category filter reloaded the rows.
            dInfo.Checked= IsInList(dInfo) || ticked.Contains(dInfo.Text+"\n"+dInfo.SubItems[1].Text);
            lstContacts.Items.Add(dInfo);
        }


        /// <summary>
        /// Linear search comparing the name text and number exactly, with case and spaces
        /// significant. An empty lstView returns false.
        /// </summary>
        private bool IsInList(ListViewItem dInfo)
        {
            //verify if contact is in list
            for(int i=0;i<lstView.Items.Count;i++)
            {
                if (dInfo.Text == lstView.Items[i].Text && dInfo.SubItems[1].Text == lstView.Items[i].SubItems[1].Text)
                {
                    return true;
                }
            }
            return false;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes a form shown with ShowDialog. lstView has not been
            // changed at this point.
            this.DialogResult=DialogResult.Cancel;
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // Every ticked row is added, also one that the category filter hides now.
            KeepTicks();
            for (int i=0;i<ticked.Count;i++)
            {
                // Turns a key back into its two columns, for example "A\n123" becomes a name of
                // "A" and a number of "123".
                string[] arr=((string)ticked[i]).Split('\n');
                ListViewItem dInfo=new ListViewItem(arr);
                // Skips pairs already listed, so confirming twice adds nothing new.
                if (!IsInList(dInfo))
                {
                    this.lstView.Items.Add(dInfo);
                }
            }
            // Setting DialogResult to OK closes a form shown with ShowDialog.
            this.DialogResult=DialogResult.OK;
        }

        /// <summary>
        /// Takes the ticks of the rows shown into the ticked rows, in the order shown.
        /// </summary>
        private void KeepTicks()
        {
            // Changes only the rows now shown. Keys for rows hidden by the filter stay as they
            // were. Unticking a shown row removes its key, even if the key came from an earlier
            // filter.
            for (int i=0;i<lstContacts.Items.Count;i++)
            {
                string row=lstContacts.Items[i].Text+"\n"+lstContacts.Items[i].SubItems[1].Text;
                if (!lstContacts.Items[i].Checked)
                {
                    ticked.Remove(row);
                }
                else if (!ticked.Contains(row))
                {
                    ticked.Add(row);
                }
            }
        }

        private void LoadResources()
        {
            this.btnOk.Text= Resources.LoadResource.GetString("frmContacts.btnOk");
            this.btnCancel.Text= Resources.LoadResource.GetString("frmContacts.btnCancel");
            this.ctxmnuSelectAll.Text= Resources.LoadResource.GetString("SelectAll");
            this.ctxmnuUnselectAll.Text= Resources.LoadResource.GetString("UnselectAll");
            this.lblCategory.Text = Resources.LoadResource.GetString("frmContacts.Category");
        }

        private void cboCategory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Any change of selection rebuilds the rows from a fresh contacts read, not just from
            // the rows already shown.
            LoadContacts(cboCategory.SelectedItem.ToString());
        }



        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Goes straight to the base form's Dispose, like the override above.
            base.Dispose();
        }

        #endregion

        private void ctxmnuUnselectAll_Click(object sender, System.EventArgs e)
        {
            SelectContacts(false);
        }

        private void ctxmnuSelectAll_Click(object sender, System.EventArgs e)
        {
            SelectContacts(true);        
        }

        /// <summary>
        /// Ticks or unticks only the rows now shown. Keys kept for hidden rows are not touched
        /// until Ok or the next reload calls KeepTicks.
        /// </summary>
        private void SelectContacts(bool all)
        {
            for (int i=0;i<lstContacts.Items.Count;i++)
            {
                lstContacts.Items[i].Checked=all;
            }
        }
	}
}
