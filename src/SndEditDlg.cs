/*
 * Adds a new sender, or changes an existing one, for the sender list dialog that opens it. The
 * one-argument constructor starts a blank entry with index -1. The other constructor copies the
 * given entry, so edits stay off the list until OK. OK requires all four fields and checks the ID
 * against the parent's other entries. It then passes the entry to the parent's Add_USC or
 * Change_USC and closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace KansokuMailRcv
{
	/// <summary>
	/// 送信者の新規追加・変更ダイアログ
	/// </summary>
	public class SndEditDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tb_ID;
		private System.Windows.Forms.TextBox tb_Address;
		private System.Windows.Forms.TextBox tb_Pass;
		private System.Windows.Forms.TextBox tb_Folder;
		private System.Windows.Forms.Button bt_OK;
		private System.Windows.Forms.Button bt_Cancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private SndSetDlg parentwin;
		// -1 で新規追加、それ以外は変更する送信者の番号
		private int index = -1;
		private UserSettingClass usc;

		public SndEditDlg(SndSetDlg parentwindow)
		{
			InitializeComponent();

			parentwin = parentwindow;
			usc = new UserSettingClass();
			this.Text = "送信者の新規追加";
		}

		public SndEditDlg(SndSetDlg parentwindow, int changeindex, UserSettingClass changeusc)
		{
			InitializeComponent();

			parentwin = parentwindow;
			index = changeindex;
			// Cloning carries over fields this dialog does not show, such as Status, while Cancel
			// leaves the original entry untouched.
			usc = (UserSettingClass)changeusc.Clone();
			tb_ID.Text = usc.SendID;
			tb_Address.Text = usc.SendAddress;
			tb_Pass.Text = usc.SendPass;
			tb_Folder.Text = usc.SaveFolder;
			this.Text = "送信者の変更";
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tb_ID = new System.Windows.Forms.TextBox();
			this.tb_Address = new System.Windows.Forms.TextBox();
			this.tb_Pass = new System.Windows.Forms.TextBox();
			this.tb_Folder = new System.Windows.Forms.TextBox();
			this.bt_OK = new System.Windows.Forms.Button();
			this.bt_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(87, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Send ID";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(87, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Sendパスワード";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(87, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Sendアドレス";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "データ保存フォルダ";
			// 
			// tb_ID
			// 
			this.tb_ID.Location = new System.Drawing.Point(112, 16);
			this.tb_ID.Name = "tb_ID";
			this.tb_ID.Size = new System.Drawing.Size(144, 19);
			this.tb_ID.TabIndex = 4;
			this.tb_ID.Text = "";
			// 
			// tb_Address
			// 
			this.tb_Address.Location = new System.Drawing.Point(112, 48);
			this.tb_Address.Name = "tb_Address";
			this.tb_Address.Size = new System.Drawing.Size(240, 19);
			this.tb_Address.TabIndex = 5;
			this.tb_Address.Text = "";
			// 
			// tb_Pass
			// 
			this.tb_Pass.Location = new System.Drawing.Point(112, 72);
			this.tb_Pass.Name = "tb_Pass";
			this.tb_Pass.PasswordChar = '*';
			this.tb_Pass.Size = new System.Drawing.Size(200, 19);
			this.tb_Pass.TabIndex = 6;
			this.tb_Pass.Text = "";
			// 
			// tb_Folder
			// 
			this.tb_Folder.Location = new System.Drawing.Point(112, 96);
			this.tb_Folder.Name = "tb_Folder";
			this.tb_Folder.Size = new System.Drawing.Size(240, 19);
			this.tb_Folder.TabIndex = 7;
			this.tb_Folder.Text = "";
			// 
			// bt_OK
			// 
			this.bt_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_OK.Location = new System.Drawing.Point(80, 128);
			this.bt_OK.Name = "bt_OK";
			this.bt_OK.Size = new System.Drawing.Size(96, 24);
			this.bt_OK.TabIndex = 8;
			this.bt_OK.Text = "OK";
			this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
			// 
			// bt_Cancel
			// 
			this.bt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bt_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_Cancel.Location = new System.Drawing.Point(192, 128);
			this.bt_Cancel.Name = "bt_Cancel";
			this.bt_Cancel.Size = new System.Drawing.Size(96, 24);
			this.bt_Cancel.TabIndex = 9;
			this.bt_Cancel.Text = "キャンセル";
			// 
			// SndEditDlg
			// 
			this.AcceptButton = this.bt_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.bt_Cancel;
			this.ClientSize = new System.Drawing.Size(368, 159);
			this.Controls.Add(this.bt_Cancel);
			this.Controls.Add(this.bt_OK);
			this.Controls.Add(this.tb_Folder);
			this.Controls.Add(this.tb_Pass);
			this.Controls.Add(this.tb_Address);
			this.Controls.Add(this.tb_ID);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SndEditDlg";
			this.ResumeLayout(false);

		}
		#endregion

		private void bt_OK_Click(object sender, System.EventArgs e)
		{
			string msg = null;
			// Empty fields are reported before the ID check. For a change, the index overload lets
			// an entry keep its own ID. With senders A, B and C at 0 to 2, saving sender 1 as B
			// passes, but renaming it to C fails.
			if(tb_ID.Text == "" || tb_Address.Text == "" ||
				tb_Pass.Text == "" || tb_Folder.Text == "")
				msg = "すべての項目を入力してください";
			else if((index < 0 ? parentwin.ID_Check(tb_ID.Text) :
				parentwin.ID_Check(tb_ID.Text, index)) == false)
				msg = "Send ID " + tb_ID.Text + " は既に登録されています";
			if(msg != null)
			{
				MessageBox.Show(msg,
					CommonClass.AppName,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			// 変更時は最新受信時刻と状態を引き継ぐ
			usc.SendID = tb_ID.Text;
			usc.SendAddress = tb_Address.Text;
			usc.SendPass = tb_Pass.Text;
			usc.SaveFolder = tb_Folder.Text;
			// An index of -1 means the entry is new and is appended. Any other index replaces the
			// entry at that position.
			if(index < 0)
				parentwin.Add_USC(usc);
			else
				parentwin.Change_USC(index, usc);
			Close();
		}
	}
}
