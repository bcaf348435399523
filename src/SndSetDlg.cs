/*
 * Lets the user view, add, change and delete sender entries on a working copy of the array it is
 * given, and saves them only on OK. The constructor clones each entry, so Cancel or closing the
 * window discards edits. Every change replaces usc1 and redraws the combo box through
 * Reflesh_DlgShow, and the combo box's selection fills the read-only text boxes. The static
 * SndSet_Read and SndSet_Write load and save the whole array as XML, with each SendPass encrypted
 * on disk and decrypted on load. OK saves the copy, hands it to the parent's SystemManage and
 * refreshes the parent's list.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace KansokuMailRcv
{
	/// <summary>
	/// SndSetDlg の概要の説明です。
	/// </summary>
	public class SndSetDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cb_ID;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tb_Address;
		private System.Windows.Forms.TextBox tb_Pass;
		private System.Windows.Forms.TextBox tb_Folder;
		private System.Windows.Forms.Button bt_Change;
		private System.Windows.Forms.Button bt_Delete;
		private System.Windows.Forms.Button bt_New;
		private System.Windows.Forms.Button bt_OK;
		private System.Windows.Forms.Button bt_Cancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Owner window; it is re-enabled whenever this dialog closes, and it receives the edited
		/// array on OK.
		/// </summary>
		private MainFrm parentwin;
		/// <summary>
		/// Working copy of the sender entries; null means no entries, and each edit replaces this
		/// array rather than the caller's.
		/// </summary>
		private UserSettingClass[] usc1;

		public SndSetDlg(MainFrm parentwindow, UserSettingClass[] usc)
		{
			InitializeComponent();

			parentwin = parentwindow;
			if(usc != null)
			{
				// Each entry is cloned, so edits made here never reach the caller's entries unless
				// OK hands the copy over.
				usc1 = new UserSettingClass[usc.Length];
				for(int i=0;i<usc.Length;i++)
				{
					usc1[i] = (UserSettingClass)usc[i].Clone();
				}
			}
			else
				usc1 = null;
			Reflesh_DlgShow(0);								
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SndSetDlg));
			this.cb_ID = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tb_Address = new System.Windows.Forms.TextBox();
			this.tb_Pass = new System.Windows.Forms.TextBox();
			this.tb_Folder = new System.Windows.Forms.TextBox();
			this.bt_Change = new System.Windows.Forms.Button();
			this.bt_Delete = new System.Windows.Forms.Button();
			this.bt_New = new System.Windows.Forms.Button();
			this.bt_OK = new System.Windows.Forms.Button();
			this.bt_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cb_ID
			// 
			this.cb_ID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_ID.Location = new System.Drawing.Point(80, 16);
			this.cb_ID.Name = "cb_ID";
			this.cb_ID.Size = new System.Drawing.Size(144, 20);
			this.cb_ID.TabIndex = 0;
			this.cb_ID.SelectedIndexChanged += new System.EventHandler(this.cb_ID_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Send ID";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(87, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Sendパスワード";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(87, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Sendアドレス";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "データ保存フォルダ";
			// 
			// tb_Address
			// 
			this.tb_Address.Location = new System.Drawing.Point(104, 48);
			this.tb_Address.Name = "tb_Address";
			this.tb_Address.ReadOnly = true;
			this.tb_Address.Size = new System.Drawing.Size(240, 19);
			this.tb_Address.TabIndex = 5;
			this.tb_Address.Text = "";
			// 
			// tb_Pass
			// 
			this.tb_Pass.Location = new System.Drawing.Point(104, 72);
			this.tb_Pass.Name = "tb_Pass";
			this.tb_Pass.PasswordChar = '*';
			this.tb_Pass.ReadOnly = true;
			this.tb_Pass.Size = new System.Drawing.Size(200, 19);
			this.tb_Pass.TabIndex = 6;
			this.tb_Pass.Text = "";
			// 
			// tb_Folder
			// 
			this.tb_Folder.Location = new System.Drawing.Point(104, 96);
			this.tb_Folder.Multiline = true;
			this.tb_Folder.Name = "tb_Folder";
			this.tb_Folder.ReadOnly = true;
			this.tb_Folder.Size = new System.Drawing.Size(240, 48);
			this.tb_Folder.TabIndex = 7;
			this.tb_Folder.Text = "";
			// 
			// bt_Change
			// 
			this.bt_Change.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_Change.Location = new System.Drawing.Point(360, 56);
			this.bt_Change.Name = "bt_Change";
			this.bt_Change.Size = new System.Drawing.Size(80, 24);
			this.bt_Change.TabIndex = 8;
			this.bt_Change.Text = "変更";
			this.bt_Change.Click += new System.EventHandler(this.bt_Change_Click);
			// 
			// bt_Delete
			// 
			this.bt_Delete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_Delete.Location = new System.Drawing.Point(360, 88);
			this.bt_Delete.Name = "bt_Delete";
			this.bt_Delete.Size = new System.Drawing.Size(80, 24);
			this.bt_Delete.TabIndex = 9;
			this.bt_Delete.Text = "削除";
			this.bt_Delete.Click += new System.EventHandler(this.bt_Delete_Click);
			// 
			// bt_New
			// 
			this.bt_New.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_New.Location = new System.Drawing.Point(360, 120);
			this.bt_New.Name = "bt_New";
			this.bt_New.Size = new System.Drawing.Size(80, 24);
			this.bt_New.TabIndex = 10;
			this.bt_New.Text = "新規追加";
			this.bt_New.Click += new System.EventHandler(this.bt_New_Click);
			// 
			// bt_OK
			// 
			this.bt_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_OK.Location = new System.Drawing.Point(112, 168);
			this.bt_OK.Name = "bt_OK";
			this.bt_OK.Size = new System.Drawing.Size(96, 24);
			this.bt_OK.TabIndex = 11;
			this.bt_OK.Text = "OK";
			this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
			// 
			// bt_Cancel
			// 
			this.bt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bt_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_Cancel.Location = new System.Drawing.Point(224, 168);
			this.bt_Cancel.Name = "bt_Cancel";
			this.bt_Cancel.Size = new System.Drawing.Size(96, 24);
			this.bt_Cancel.TabIndex = 12;
			this.bt_Cancel.Text = "キャンセル";
			this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
			// 
			// SndSetDlg
			// 
			this.AcceptButton = this.bt_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.bt_Cancel;
			this.ClientSize = new System.Drawing.Size(450, 199);
			this.Controls.Add(this.bt_Cancel);
			this.Controls.Add(this.bt_OK);
			this.Controls.Add(this.bt_New);
			this.Controls.Add(this.bt_Delete);
			this.Controls.Add(this.bt_Change);
			this.Controls.Add(this.tb_Folder);
			this.Controls.Add(this.tb_Pass);
			this.Controls.Add(this.tb_Address);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_ID);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SndSetDlg";
			this.Text = "送信者設定";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SndSetDlg_Closing);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Picks the empty layout or the list layout depending on whether usc1 is null; index is
		/// the entry to select afterwards.
		/// </summary>
		private void Reflesh_DlgShow(int index)
		{
			if(usc1 == null)
			{
				Null_DlgShow();
				return;
			}
			Nth_DlgShow(index);
		}

		private void Null_DlgShow()
		{			
			// With no entries there is nothing to change or delete, so both buttons are turned
			// off.
			bt_Change.Enabled = false;
			bt_Delete.Enabled = false;
			cb_ID.Items.Clear();
			tb_Address.Text = "";
			tb_Pass.Text = "";
			tb_Folder.Text = "";
		}

		private void Nth_DlgShow(int index)
		{
			bt_Change.Enabled = true;
			bt_Delete.Enabled = true;
			cb_ID.BeginUpdate();
			cb_ID.Items.Clear();
			for(int i=0;i<usc1.Length;i++)
			{
				cb_ID.Items.Add(usc1[i].SendID);
			}
			// Setting SelectedIndex raises SelectedIndexChanged, which fills the three text boxes;
			// an index outside the list leaves nothing selected.
			if(index>=0 && index<usc1.Length)
				cb_ID.SelectedIndex = index;
			cb_ID.EndUpdate();
		}

		public static UserSettingClass[] SndSet_Read()
		{
			string filename = CommonClass.UserSetFile;
			UserSettingClass[] file;
			System.IO.FileStream fs = null;
			try
			{
				//逆シリアル化するのに必要なオブジェクトを作成する
				XmlSerializer serializer =
					new XmlSerializer(typeof(UserSettingClass[]));
				//ファイルを開く
				fs = new System.IO.FileStream(
					filename, System.IO.FileMode.Open);

				//XMLファイルから読み込み、逆シリアル化する
				file = (UserSettingClass[])serializer.Deserialize(fs);

				//閉じる
				fs.Close();
				// Passwords are stored encrypted in the file and decrypted here, so a successful
				// read returns plain-text passwords.
				for(int i=0;i<file.Length;i++)
					file[i].SendPass = CryptoClass.DecryptString(file[i].SendPass);
			}
			catch
			{
				// Any failure, such as a missing file, bad XML or an exception while decrypting,
				// returns null, which the dialog shows as an empty list.
				if(fs != null) fs.Close();
				return null;
			}
			return file;
		}

		public static bool SndSet_Write(UserSettingClass[] usc)
		{			
			string filename = CommonClass.UserSetFile;
			UserSettingClass[] file;
			if(usc != null)
			{
				file = new UserSettingClass[usc.Length];
				for(int i=0;i<usc.Length;i++)
				{
					// The entry is cloned before encrypting, so the caller's entries keep their
					// plain-text passwords.
					file[i] = (UserSettingClass)usc[i].Clone();
					file[i].SendPass = CryptoClass.EncryptString(file[i].SendPass);
				}
			}
			else
				file = null;
			// The file is opened with FileMode.Create, so an existing file is replaced as a whole.
			System.IO.FileStream fs = null;
			try
			{
				//XmlSerializerオブジェクトを作成
				XmlSerializer serializer = 
					new XmlSerializer(typeof(UserSettingClass[]));
				//書き込むファイルを開く
				fs = new System.IO.FileStream(
					filename, System.IO.FileMode.Create);
				//シリアル化し、XMLファイルに保存する
				serializer.Serialize(fs, file);
				//ファイルを閉じる
				fs.Close();
			}
			catch
			{				
				if(fs != null) fs.Close();
				return false;
			}
			return true;
		}
		private void SndSetDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			parentwin.Enabled = true;
		}

		private void bt_Cancel_Click(object sender, System.EventArgs e)
		{
			parentwin.Enabled = true;
			Close();
		}

		private void cb_ID_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index = cb_ID.SelectedIndex;
			tb_Address.Text = usc1[index].SendAddress;
			tb_Pass.Text = usc1[index].SendPass;
			tb_Folder.Text = usc1[index].SaveFolder;
		}
		#region サブルーチン
		/// <summary>
		/// Counts the entries whose SendID equals ID. Returns false only when exactly one matches,
		/// and true when there is no list or the count is zero or more than one.
		/// </summary>
		internal bool ID_Check(string ID)
		{
			int count = 0;
			if(usc1 == null)
				return true;
			for(int i=0;i<usc1.Length;i++)
			{
				if(usc1[i].SendID == ID)
					count++;
			}			
			if(count == 1)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Same count as above, but the entry at index is skipped. With IDs A, B, A and index 0,
		/// only slot 2 matches, so the result is false.
		/// </summary>
		internal bool ID_Check(string ID, int index)
		{
			int count = 0;
			for(int i=0;i<usc1.Length;i++)
			{
				if(i==index)
					continue;
				if(usc1[i].SendID == ID)
					count++;
			}			
			if(count == 1)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Builds an array one longer, appends a clone of addusc and then selects the new last
		/// entry.
		/// </summary>
		internal void Add_USC(UserSettingClass addusc)
		{
			int i; int j;
			if(usc1 == null)
			{
				usc1 = new UserSettingClass[1];
				usc1[0] = (UserSettingClass)addusc.Clone();
			}
			else
			{
				UserSettingClass[] tmpusc = 
					new UserSettingClass[usc1.Length+1];
				for(i=0;i<usc1.Length;i++)
				{
					tmpusc[i] = (UserSettingClass)usc1[i].Clone();
				}
				tmpusc[usc1.Length] = (UserSettingClass)addusc.Clone();
				usc1 = new UserSettingClass[tmpusc.Length];
				for(j=0;j<tmpusc.Length;j++)
				{
					usc1[j] = (UserSettingClass)tmpusc[j].Clone();
				}
			}
			Reflesh_DlgShow(usc1.Length-1);
		}

		/// <summary>
		/// Replaces the entry with a clone and reselects it; an out-of-range index only shows a
		/// warning.
		/// </summary>
		internal void Change_USC(int index, UserSettingClass changeusc)
		{			
			if(index>=0 && index<usc1.Length)
			{
				usc1[index] = (UserSettingClass)changeusc.Clone();
				Reflesh_DlgShow(index);
			}
			else
			{
				string msg = "送信元データを変更できません";
				MessageBox.Show(msg,
					CommonClass.AppName,MessageBoxButtons.OK,MessageBoxIcon.Warning );
			}
		}

		internal void Delete_USC(int index)
		{
			// Removing the only remaining entry sets usc1 to null, the empty state used throughout
			// the dialog.
			if(usc1.Length == 1)
			{
				usc1 = null;
				return;
			}
			UserSettingClass[] tmpusc =
				new UserSettingClass[usc1.Length-1];
			// Copies the entries on both sides of the removed slot. With three entries and index
			// 1, tmpusc receives entries 0 and 2.
			for(int i=0;i<index;i++)
			{
				tmpusc[i] = (UserSettingClass)usc1[i].Clone();
			}
			for(int i=index+1;i<usc1.Length;i++)
			{
				tmpusc[i-1] = (UserSettingClass)usc1[i].Clone();
			}
			usc1 = new UserSettingClass[tmpusc.Length];
			for(int i=0;i<tmpusc.Length;i++)
			{
				usc1[i] = (UserSettingClass)tmpusc[i].Clone();
			}
		}
		#endregion
		private void bt_Delete_Click(object sender, System.EventArgs e)
		{
			string msg = "本当にID " + cb_ID.Text + " を消去しますか。";
			if(MessageBox.Show(msg,CommonClass.AppName,
				MessageBoxButtons.YesNo,MessageBoxIcon.Question)
				==DialogResult.Yes)
			{
				Delete_USC(cb_ID.SelectedIndex);
				// Reselects the first entry, or clears the form if the list is now empty.
				Reflesh_DlgShow(0);
			}
		}

		private void bt_New_Click(object sender, System.EventArgs e)
		{
			SndEditDlg dlg = new SndEditDlg(this);
			dlg.ShowDialog();			
		}

		private void bt_Change_Click(object sender, System.EventArgs e)
		{
			int index = cb_ID.SelectedIndex;
			SndEditDlg dlg = 
				new SndEditDlg(this, index, usc1[index]);
			dlg.ShowDialog();	
		}

		private void bt_OK_Click(object sender, System.EventArgs e)
		{									
			if(SndSet_Write(usc1) == false)
			{
				string msg = "送信元設定ファイルの書き込みに失敗しました";
				MessageBox.Show(msg,
					CommonClass.AppName,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}							
			// The parent takes the edited array even when the file write failed, so the changes
			// apply in memory either way.
			parentwin.systemmanage.usersetting = usc1;
			parentwin.Enabled = true;
			parentwin.Reflesh_ListView();
			Close();	
		}
	}
}
