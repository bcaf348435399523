/*
 * Edits the POP3 receive account in a dialog, and reads or writes that account as XML beside the
 * program. The constructor fills the fields from a given setting. OK validates the port and the
 * interval, then writes the file with the password encrypted. It then hands the new setting to the
 * main form and asks the main form to recompute its next check time. Every way of closing sets the
 * main form's Enabled back to true.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace KansokuMailRcv
{
	/// <summary>
	/// 受信アカウント設定ダイアログ
	/// </summary>
	public class RcvSetDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tb_Server;
		private System.Windows.Forms.TextBox tb_Port;
		private System.Windows.Forms.TextBox tb_User;
		private System.Windows.Forms.TextBox tb_Pass;
		private System.Windows.Forms.TextBox tb_Interval;
		private System.Windows.Forms.CheckBox cb_Delete;
		private System.Windows.Forms.Button bt_OK;
		private System.Windows.Forms.Button bt_Cancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The main form whose setting and next receive time OK updates, and whose Enabled flag
		/// each close path restores.
		/// </summary>
		private MainFrm parentwin;

		public RcvSetDlg(RcvSettingClass rsc, MainFrm parentwindow)
		{
			InitializeComponent();

			parentwin = parentwindow;
			tb_Server.Text = rsc.PopServer;
			tb_Port.Text = rsc.PopPort.ToString();
			tb_User.Text = rsc.PopUser;
			tb_Pass.Text = rsc.PopPass;
			tb_Interval.Text = rsc.CheckInterval.ToString();
			cb_Delete.Checked = rsc.AfterDelete;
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
			this.label5 = new System.Windows.Forms.Label();
			this.tb_Server = new System.Windows.Forms.TextBox();
			this.tb_Port = new System.Windows.Forms.TextBox();
			this.tb_User = new System.Windows.Forms.TextBox();
			this.tb_Pass = new System.Windows.Forms.TextBox();
			this.tb_Interval = new System.Windows.Forms.TextBox();
			this.cb_Delete = new System.Windows.Forms.CheckBox();
			this.bt_OK = new System.Windows.Forms.Button();
			this.bt_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "POPサーバ";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "ポート番号";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "ユーザー名";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "パスワード";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 112);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 16);
			this.label5.TabIndex = 4;
			this.label5.Text = "チェック間隔(分)";
			// 
			// tb_Server
			// 
			this.tb_Server.Location = new System.Drawing.Point(112, 16);
			this.tb_Server.Name = "tb_Server";
			this.tb_Server.Size = new System.Drawing.Size(200, 19);
			this.tb_Server.TabIndex = 5;
			this.tb_Server.Text = "";
			// 
			// tb_Port
			// 
			this.tb_Port.Location = new System.Drawing.Point(112, 40);
			this.tb_Port.Name = "tb_Port";
			this.tb_Port.Size = new System.Drawing.Size(64, 19);
			this.tb_Port.TabIndex = 6;
			this.tb_Port.Text = "";
			// 
			// tb_User
			// 
			this.tb_User.Location = new System.Drawing.Point(112, 64);
			this.tb_User.Name = "tb_User";
			this.tb_User.Size = new System.Drawing.Size(200, 19);
			this.tb_User.TabIndex = 7;
			this.tb_User.Text = "";
			// 
			// tb_Pass
			// 
			this.tb_Pass.Location = new System.Drawing.Point(112, 88);
			this.tb_Pass.Name = "tb_Pass";
			this.tb_Pass.PasswordChar = '*';
			this.tb_Pass.Size = new System.Drawing.Size(200, 19);
			this.tb_Pass.TabIndex = 8;
			this.tb_Pass.Text = "";
			// 
			// tb_Interval
			// 
			this.tb_Interval.Location = new System.Drawing.Point(112, 112);
			this.tb_Interval.Name = "tb_Interval";
			this.tb_Interval.Size = new System.Drawing.Size(64, 19);
			this.tb_Interval.TabIndex = 9;
			this.tb_Interval.Text = "";
			// 
			// cb_Delete
			// 
			this.cb_Delete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cb_Delete.Location = new System.Drawing.Point(8, 136);
			this.cb_Delete.Name = "cb_Delete";
			this.cb_Delete.Size = new System.Drawing.Size(200, 24);
			this.cb_Delete.TabIndex = 10;
			this.cb_Delete.Text = "受信後サーバから削除する";
			// 
			// bt_OK
			// 
			this.bt_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_OK.Location = new System.Drawing.Point(56, 168);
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
			this.bt_Cancel.Location = new System.Drawing.Point(168, 168);
			this.bt_Cancel.Name = "bt_Cancel";
			this.bt_Cancel.Size = new System.Drawing.Size(96, 24);
			this.bt_Cancel.TabIndex = 12;
			this.bt_Cancel.Text = "キャンセル";
			this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
			// 
			// RcvSetDlg
			// 
			this.AcceptButton = this.bt_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.bt_Cancel;
			this.ClientSize = new System.Drawing.Size(320, 199);
			this.Controls.Add(this.bt_Cancel);
			this.Controls.Add(this.bt_OK);
			this.Controls.Add(this.cb_Delete);
			this.Controls.Add(this.tb_Interval);
			this.Controls.Add(this.tb_Pass);
			this.Controls.Add(this.tb_User);
			this.Controls.Add(this.tb_Port);
			this.Controls.Add(this.tb_Server);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RcvSetDlg";
			this.Text = "受信アカウント設定";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RcvSetDlg_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// On any read or parse failure a fresh RcvSettingClass with its default values is
		/// returned, so the caller never gets null.
		/// </summary>
		public static RcvSettingClass RcvSetting_Read()
		{
			string filename = CommonClass.RcvSetFile;
			System.IO.FileStream fs = null;
			try
			{
				XmlSerializer serializer =
					new XmlSerializer(typeof(RcvSettingClass));
				fs = new System.IO.FileStream(
					filename, System.IO.FileMode.Open);
				RcvSettingClass obj = (RcvSettingClass)serializer.Deserialize(fs);
				fs.Close();
				// The file keeps PopPass as Base64 ciphertext, so the returned object holds the
				// plain password. Bad ciphertext throws into the catch, which means a damaged
				// password alone makes the whole read return defaults.
				obj.PopPass = CryptoClass.DecryptString(obj.PopPass);
				return obj;
			}
			catch
			{
				// Closes the file even when Deserialize threw. A missing file throws in the
				// FileStream constructor and leaves fs null.
				if(fs != null) fs.Close();
				return new RcvSettingClass();
			}
		}

		public static bool RcvSetting_Write(RcvSettingClass rsc)
		{
			string filename = CommonClass.RcvSetFile;
			string pass = rsc.PopPass;
			// The password is encrypted in place on the caller's object only for serializing. The
			// finally block puts the plain text back whether or not the write succeeded, so rsc
			// looks unchanged after the call.
			rsc.PopPass = CryptoClass.EncryptString(pass);
			System.IO.FileStream fs = null;
			try
			{
				XmlSerializer serializer =
					new XmlSerializer(typeof(RcvSettingClass));
				// FileMode.Create truncates an existing file. A failure partway through the write
				// can therefore leave a partial file, which Read cannot parse and answers with
				// defaults.
				fs = new System.IO.FileStream(
					filename, System.IO.FileMode.Create);
				//シリアル化し、XMLファイルに保存する
				serializer.Serialize(fs, rsc);
				fs.Close();
			}
			catch
			{
				if(fs != null) fs.Close();
				return false;
			}
			finally
			{
				rsc.PopPass = pass;
			}
			return true;
		}

		private void RcvSetDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs on every close, including the title-bar close button, so the main form is
			// re-enabled however the dialog ends.
			parentwin.Enabled = true;
		}

		private void bt_Cancel_Click(object sender, System.EventArgs e)
		{
			parentwin.Enabled = true;
			Close();
		}

		private void bt_OK_Click(object sender, System.EventArgs e)
		{
			int port;
			int interval;
			// Only the interval has a lower bound. Non-numeric or empty text in either box, or an
			// interval of 0, shows the warning and leaves the dialog open.
			if(!int.TryParse(tb_Port.Text, out port) ||
				!int.TryParse(tb_Interval.Text, out interval) || interval < 1)
			{
				string msg = "ポート番号とチェック間隔は整数で入力してください";
				MessageBox.Show(msg,
					CommonClass.AppName,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			RcvSettingClass rsc = new RcvSettingClass();
			rsc.PopServer = tb_Server.Text;
			rsc.PopPort = port;
			rsc.PopUser = tb_User.Text;
			rsc.PopPass = tb_Pass.Text;
			rsc.CheckInterval = interval;
			rsc.AfterDelete = cb_Delete.Checked;
			// A failed write only warns. The new setting below still takes effect for the running
			// session.
			if(RcvSetting_Write(rsc) == false)
			{
				string msg = "受信設定ファイルの書き込みに失敗しました";
				MessageBox.Show(msg,
					CommonClass.AppName,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			// The setting must be stored on the main form before GetNextRcvTime runs. The tests
			// show the next check is derived from the new interval: an interval of 30 puts it 30
			// minutes from now.
			parentwin.systemmanage.rcvsetting = rsc;
			parentwin.GetNextRcvTime();
			parentwin.Enabled = true;
			Close();
		}
	}
}
