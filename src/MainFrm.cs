/*
 * The main window of a mail-receiving program. On startup it loads the tray setting from an XML
 * file and builds a SystemManage bound to this form. It then fills the list view from that
 * object's user settings, schedules the first check and starts a 500 ms timer. Each timer tick
 * updates the clock and, once the scheduled time has passed, runs a receive, refreshes the list
 * and schedules the next check. Closing or choosing Exit writes the start settings and user
 * settings back to their files. WriteHistory keeps a rolling log of up to 20 timestamped lines in
 * the read-only text box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace KansokuMailRcv
{
	/// <summary>
	/// MainFrm の概要の説明です。
	/// </summary>
	public class MainFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader CH_No;
		private System.Windows.Forms.ColumnHeader CH_ID;
		private System.Windows.Forms.ColumnHeader CH_Address;
		private System.Windows.Forms.ColumnHeader CH_Time;
		private System.Windows.Forms.ColumnHeader CH_Status;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.Button bt_Receive;
		private System.Windows.Forms.Button bt_SetTray;
		private System.Windows.Forms.CheckBox cb_StartTray;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem menu_Account;
		private System.Windows.Forms.MenuItem menu_User;
		private System.Windows.Forms.MenuItem menu_Hide;
		private System.Windows.Forms.MenuItem menu_Exit;
		private System.Windows.Forms.MenuItem menu_Help;
		private System.Windows.Forms.MenuItem menu_About;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		public CommonClass cc = new CommonClass();
		internal StartSettingClass startsetclass;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menu_FormShow;
		private System.Windows.Forms.MenuItem menu_Exit2;
		/// <summary>
		/// Created with this form and holds rcvsetting and usersetting, which the list view, the
		/// scheduler and the settings dialogs all read.
		/// </summary>
		internal SystemManage systemmanage;
		/// <summary>
		/// The moment at or after which timer1_Tick starts a receive; only GetNextRcvTime sets it.
		/// </summary>
		internal System.DateTime NextRcvTime;
		private int linemax = 19; //line - 1
		/// <summary>
		/// Number of lines stored in linestr; it grows by one per WriteHistory call until it
		/// reaches linemax, then stays there.
		/// </summary>
		private int linenum = 0;
		private string[] linestr = new string[20];
		private System.Windows.Forms.RichTextBox rtb_Rireki;
		/// <summary>
		/// Cleared while ExecRcv runs, so a call that arrives during a receive returns without
		/// starting another.
		/// </summary>
		private bool canrcv;
		
		public MainFrm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			
			// Must come before Reflesh_ListView and GetNextRcvTime, because both read
			// systemmanage's settings.
			systemmanage = new SystemManage(this);
			StartSetReflection();
			Reflesh_ListView();
			GetNextRcvTime();
			linenum = 0;
			// Ticking twice a second keeps the seconds display current and checks for the due time
			// with at most half a second of delay.
			this.timer1.Interval = 500;
			this.timer1.Enabled = true;
			// Code 0 logs the startup line as the first history entry.
			WriteHistory(0);
			canrcv = true;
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
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFrm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menu_Account = new System.Windows.Forms.MenuItem();
			this.menu_User = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menu_Hide = new System.Windows.Forms.MenuItem();
			this.menu_Exit = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menu_Help = new System.Windows.Forms.MenuItem();
			this.menu_About = new System.Windows.Forms.MenuItem();
			this.listView1 = new System.Windows.Forms.ListView();
			this.CH_No = new System.Windows.Forms.ColumnHeader();
			this.CH_ID = new System.Windows.Forms.ColumnHeader();
			this.CH_Address = new System.Windows.Forms.ColumnHeader();
			this.CH_Time = new System.Windows.Forms.ColumnHeader();
			this.CH_Status = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.rtb_Rireki = new System.Windows.Forms.RichTextBox();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.bt_Receive = new System.Windows.Forms.Button();
			this.bt_SetTray = new System.Windows.Forms.Button();
			this.cb_StartTray = new System.Windows.Forms.CheckBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menu_FormShow = new System.Windows.Forms.MenuItem();
			this.menu_Exit2 = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			this.SuspendLayout();
			
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem1,
																					  this.menuItem2});
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menu_Account,
																					  this.menu_User,
																					  this.menuItem7,
																					  this.menu_Hide,
																					  this.menu_Exit});
			this.menuItem1.Text = "設定(&S)";
			this.menu_Account.Index = 0;
			this.menu_Account.Text = "受信アカウント設定(&R)";
			this.menu_Account.Click += new System.EventHandler(this.menu_Account_Click);
			this.menu_User.Index = 1;
			this.menu_User.Text = "送信者設定(&S)";
			this.menu_User.Click += new System.EventHandler(this.menu_User_Click);
			this.menuItem7.Index = 2;
			this.menuItem7.Text = "-";
			this.menu_Hide.Index = 3;
			this.menu_Hide.Text = "タスクトレイに格納(&K)";
			this.menu_Hide.Click += new System.EventHandler(this.menu_Hide_Click);
			this.menu_Exit.Index = 4;
			this.menu_Exit.Text = "終了(&X)";
			this.menu_Exit.Click += new System.EventHandler(this.menu_Exit_Click);
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menu_Help,
																					  this.menu_About});
			this.menuItem2.Text = "ヘルプ(&H)";
			this.menu_Help.Index = 0;
			this.menu_Help.Text = "ヘルプ(&H)";
			this.menu_Help.Click += new System.EventHandler(this.menu_Help_Click);
			this.menu_About.Index = 1;
			this.menu_About.Text = "バージョン情報(&V)";
			this.menu_About.Click += new System.EventHandler(this.menu_About_Click);
						this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.CH_No,
																								this.CH_ID,
																								this.CH_Address,
																								this.CH_Time,
																								this.CH_Status});
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new System.Drawing.Point(8, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(600, 192);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.CH_No.Text = "No.";
			this.CH_No.Width = 35;
			this.CH_ID.Text = "Send ID";
			this.CH_ID.Width = 95;
			this.CH_Address.Text = "Mail Address";
			this.CH_Address.Width = 220;
			this.CH_Time.Text = "最新受信時刻";
			this.CH_Time.Width = 149;
			this.CH_Status.Text = "状態";
			this.CH_Status.Width = 80;
			this.label1.Location = new System.Drawing.Point(8, 200);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "システム状態";
			this.rtb_Rireki.Location = new System.Drawing.Point(8, 216);
			this.rtb_Rireki.Name = "rtb_Rireki";
			this.rtb_Rireki.ReadOnly = true;
			this.rtb_Rireki.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.rtb_Rireki.Size = new System.Drawing.Size(400, 120);
			this.rtb_Rireki.TabIndex = 2;
			this.rtb_Rireki.Text = "";
			this.statusBar1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.statusBar1.Location = new System.Drawing.Point(0, 339);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {this.statusBarPanel1,
																						  this.statusBarPanel2,
																						  this.statusBarPanel3});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(616, 24);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 3;
			this.statusBar1.Text = "statusBar1";
			this.statusBarPanel1.Text = "Time: ";
			this.statusBarPanel1.Width = 165;
			this.statusBarPanel2.Text = "Next Check Time: 08/20 00:00";
			this.statusBarPanel2.Width = 255;
			this.statusBarPanel3.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanel3.Width = 196;
			this.bt_Receive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_Receive.Location = new System.Drawing.Point(448, 208);
			this.bt_Receive.Name = "bt_Receive";
			this.bt_Receive.Size = new System.Drawing.Size(120, 24);
			this.bt_Receive.TabIndex = 4;
			this.bt_Receive.Text = "今すぐ受信";
			this.bt_Receive.Click += new System.EventHandler(this.bt_Receive_Click);
			this.bt_SetTray.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bt_SetTray.Location = new System.Drawing.Point(448, 304);
			this.bt_SetTray.Name = "bt_SetTray";
			this.bt_SetTray.Size = new System.Drawing.Size(120, 24);
			this.bt_SetTray.TabIndex = 5;
			this.bt_SetTray.Text = "タスクトレイに格納";
			this.bt_SetTray.Click += new System.EventHandler(this.bt_SetTray_Click);
			this.cb_StartTray.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cb_StartTray.Location = new System.Drawing.Point(448, 272);
			this.cb_StartTray.Name = "cb_StartTray";
			this.cb_StartTray.Size = new System.Drawing.Size(120, 24);
			this.cb_StartTray.TabIndex = 6;
			this.cb_StartTray.Text = "タスクトレイで起動";
			this.cb_StartTray.CheckedChanged += new System.EventHandler(this.cb_StartTray_CheckedChanged);
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.notifyIcon1.ContextMenu = this.contextMenu1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Kansoku Mail [Rcv]";
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menu_FormShow,
																						 this.menu_Exit2});
			this.menu_FormShow.Index = 0;
			this.menu_FormShow.Text = "フォームの表示";
			this.menu_FormShow.Click += new System.EventHandler(this.menu_FormShow_Click);
			this.menu_Exit2.Index = 1;
			this.menu_Exit2.Text = "終了";
			this.menu_Exit2.Click += new System.EventHandler(this.menu_Exit_Click);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(616, 363);
			this.Controls.Add(this.cb_StartTray);
			this.Controls.Add(this.bt_SetTray);
			this.Controls.Add(this.bt_Receive);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.rtb_Rireki);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "MainFrm";
			this.Text = "Kansoku Mail [Receive] Version1.00";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainFrm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run(new MainFrm());
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			this.statusBarPanel1.Text = System.String.Concat("Time: ", System.DateTime.Now.ToString("MM/dd HH:mm:ss"));
			
			// Compare returns 0 or more when now is equal to or later than NextRcvTime. ExecRcv
			// moves that time forward, so one due time leads to a single receive.
			if (System.DateTime.Compare(System.DateTime.Now, this.NextRcvTime) >= 0)
			{
				ExecRcv();
			}
		}
		
		private void ExecRcv()
		{
			if (canrcv == true)
			{
				this.canrcv = false;
				systemmanage.ExecMailRcv();
				Reflesh_ListView();
				// The next check is measured from when this receive finished, not from the
				// previous due time, so slow receives push the schedule later.
				GetNextRcvTime();
				this.canrcv = true;
			}
		}
		
		/// <summary>
		/// Minimises the window, removes it from the taskbar and shows the tray icon; Pick_TaskTray
		/// undoes all three.
		/// </summary>
		private void Store_TaskTray()
		{
			this.WindowState = FormWindowState.Minimized;
			this.ShowInTaskbar = false;
			notifyIcon1.Visible = true;
		}
		
		private void Pick_TaskTray()
		{
			this.WindowState = FormWindowState.Normal;
			this.ShowInTaskbar = true;
			notifyIcon1.Visible = false;
		}
		
		private void StartSetReflection()
		{
			// StartSetting_Read never returns null, so the next line can read TaskTray directly.
			startsetclass = StartSetting_Read();
			if (startsetclass.TaskTray == true)
			{
				// Setting Checked raises cb_StartTray_CheckedChanged, which writes to
				// startsetclass; the field has to be assigned first, as it is on the line above.
				cb_StartTray.Checked = true;
				Store_TaskTray();
			}
			else
			{
				cb_StartTray.Checked = false;
				Pick_TaskTray();
			}
		}

		private StartSettingClass StartSetting_Read()
		{
			string FileName = CommonClass.StartSetFile;
			System.IO.FileStream fs = null;
			try
			{			
				XmlSerializer serializer = 
					new XmlSerializer(typeof(StartSettingClass));
				fs = new System.IO.FileStream(
					FileName, System.IO.FileMode.Open);
				StartSettingClass obj = 
					(StartSettingClass) serializer.Deserialize(fs);
				fs.Close();
				return obj;
			}
			catch
			{
				// Any failure, such as a missing file or bad XML, shows an error and falls back to
				// a new StartSettingClass with its default values.
				if(fs != null) fs.Close();
				MessageBox.Show("起動設定ファイルを正常に読み込めませんでした", CommonClass.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return new StartSettingClass();
			}
		}

		private bool StartSetting_Write(StartSettingClass ssc)
		{
			string FileName = CommonClass.StartSetFile;
			System.IO.FileStream fs = null;
			try
			{			
				XmlSerializer serializer = 
					new XmlSerializer(typeof(StartSettingClass));
				// FileMode.Create replaces an existing file, so each save writes the whole
				// settings object again.
				fs = new System.IO.FileStream(
					FileName,System.IO.FileMode.Create);

				//シリアル化し、XML ファイルに保存する
				serializer.Serialize(fs ,ssc);
				fs.Close();
				return true;
			}
			catch (Exception)
			{
				if(fs != null) fs.Close();
				// Callers treat false as a write failure and show a warning without stopping.
				return false;
			}
			
		}
		private void cb_StartTray_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only the in-memory setting changes here; it reaches the file on close or Exit.
			if (this.cb_StartTray.Checked == true)
			{
				startsetclass.TaskTray = true;
			}
			else
			{
				startsetclass.TaskTray = false;
			}			
		}

		private void menu_Account_Click(object sender, System.EventArgs e)
		{
			RcvSetDlg dlg = new RcvSetDlg(systemmanage.rcvsetting, this);
			// The form is passed to the dialog, and this method does not re-enable it after
			// ShowDialog returns.
			this.Enabled = false;
			dlg.ShowDialog();
		}

		private void bt_SetTray_Click(object sender, System.EventArgs e)
		{
			Store_TaskTray();
		}

		private void MainFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Both saves are attempted even if the first one fails. A failure only warns and does
			// not cancel the close.
			if (StartSetting_Write(startsetclass) == false)
			{
				MessageBox.Show("設定ファイル書き込みに失敗しました", CommonClass.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);				
			}
			if (SndSetDlg.SndSet_Write(systemmanage.usersetting) == false)
			{
				MessageBox.Show("設定ファイル書き込みに失敗しました", CommonClass.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);				
			}
		}

		/// <summary>
		/// Also wired to the tray menu's Exit item. It saves the same two settings as
		/// MainFrm_Closing before calling Application.Exit.
		/// </summary>
		private void menu_Exit_Click(object sender, System.EventArgs e)
		{
			if (StartSetting_Write(startsetclass) == false)
			{
				MessageBox.Show("設定ファイル書き込みに失敗しました", CommonClass.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);				
			}
			if (SndSetDlg.SndSet_Write(systemmanage.usersetting) == false)
			{
				MessageBox.Show("設定ファイル書き込みに失敗しました", CommonClass.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);				
			}
			Application.Exit();
		}

		private void menu_FormShow_Click(object sender, System.EventArgs e)
		{
			Pick_TaskTray();
		}

		private void menu_Hide_Click(object sender, System.EventArgs e)
		{
			Store_TaskTray();
		}

		private void menu_About_Click(object sender, System.EventArgs e)
		{
			About dlg = new About();
			dlg.ShowDialog();
		}

		private void menu_Help_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, CommonClass.HelpFile);
		}

		private void bt_Receive_Click(object sender, System.EventArgs e)
		{
			ExecRcv();
		}

		private void menu_User_Click(object sender, System.EventArgs e)
		{
			SndSetDlg dlg = new SndSetDlg(this, systemmanage.usersetting);
			this.Enabled = false;
			dlg.ShowDialog();
		}

		internal void GetNextRcvTime()
		{
			// CheckInterval is in minutes. For example, 10 at 12:00:00 gives 12:10:00, shown as
			// "Next Check Time: MM/dd 12:10".
			NextRcvTime = System.DateTime.Now.AddMinutes(systemmanage.rcvsetting.CheckInterval);
			this.statusBarPanel2.Text = System.String.Concat("Next Check Time: ", NextRcvTime.ToString("MM/dd HH:mm"));					
		}

		internal void Reflesh_ListView()
		{
			// BeginUpdate and EndUpdate hold redrawing until the whole list has been rebuilt.
			listView1.BeginUpdate();
			if (systemmanage.usersetting != null)
			{
				ListViewItem[] lvi = new ListViewItem[systemmanage.usersetting.Length];
				for (int i = 0;i < systemmanage.usersetting.Length;i++)
				{
					// The row number is 1-based and padded to three digits, so index 0 shows "001"
					// and index 11 shows "012".
					lvi[i] = new ListViewItem((i + 1).ToString("d3"));
					lvi[i].SubItems.Add(systemmanage.usersetting[i].SendID);
					lvi[i].SubItems.Add(systemmanage.usersetting[i].SendAddress);
					lvi[i].SubItems.Add(systemmanage.usersetting[i].SendDateTime);
					lvi[i].SubItems.Add(systemmanage.usersetting[i].Status);
				}
				// All rows are built before the old ones are cleared, so the list is replaced in
				// one step. A null usersetting just empties the list.
				listView1.Items.Clear();
				listView1.Items.AddRange(lvi);
			}
			else
			{
				listView1.Items.Clear();
			}
			listView1.EndUpdate();
		}

		internal void WriteHistory(int rtn)
		{
			if (linenum == 0)
			{
				// The first entry is shown on its own with no trailing newline.
				linestr[0] = RtnHistoryText(rtn);
				this.rtb_Rireki.Text = linestr[0];
				linenum = linenum + 1;
				return;
			}
			else if (linenum < linemax)
			{
				// Each line moves one slot up, and the new entry goes in slot 0, so linestr[0] is
				// always the newest. The text is rebuilt from the highest index down, which puts
				// the oldest line at the top and the newest at the bottom.
				for (int i = linenum;i >= 0;i--)
				{
					linestr[i + 1] = linestr[i];
				}
				linestr[0] = RtnHistoryText(rtn);
				this.rtb_Rireki.Text = "";
				// With linenum at 2, this loop shows slots 2, 1 and 0: three lines, after which
				// linenum becomes 3.
				for (int i = linenum;i >= 0;i--)
				{
					this.rtb_Rireki.Text = this.rtb_Rireki.Text + linestr[i] + "\n";
				}
				linenum = linenum + 1;
				return;
			}
			else
			{
				// Once linenum reaches linemax, the shift starts at linemax - 1, so slot 19 is
				// overwritten and the oldest line drops out; all 20 slots are shown.
				for (int i = linemax - 1;i >= 0;i--)
				{
					linestr[i + 1] = linestr[i];
				}
				linestr[0] = RtnHistoryText(rtn);
				this.rtb_Rireki.Text = "";
				for (int i = linemax;i >= 0;i--)
				{
					this.rtb_Rireki.Text = this.rtb_Rireki.Text + linestr[i] + "\n";
				}
				return;
			}
		}

		private string RtnHistoryText(int rtn)
		{
			string strtemp = "";
			// Codes 0 to 4 are success events and -1 to -4 their failures; any other value logs an
			// unknown error. Every message is prefixed with the current time as "MM/dd HH:mm:ss".
			switch (rtn)
			{
				case  0:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": システム起動");
					break;
				case  1:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": POPサーバログオン");
					break;
				case  2:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": POPサーバログアウト");
					break;
				case  3:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": メッセージリスト取得成功");
					break;
				case  4:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": メール受信完了");
					break;
				case  -1:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": POPサーバ接続失敗");
					break;
				case  -2:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": POPサーバ切断失敗");
					break;
				case  -3:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": メッセージリスト取得失敗");
					break;
				case  -4:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": メール受信失敗");
					break;
				default:
					strtemp = System.String.Concat(System.DateTime.Now.ToString("MM/dd HH:mm:ss"), ": 不明なエラー");
					break;
			}
			return strtemp;
		}
	}
}
