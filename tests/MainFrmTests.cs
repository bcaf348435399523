/*
 * Checks the main window's start-up view, the start-in-tray option and what closing saves. Sender
 * settings are written before the window is built, because building the window reads them and
 * fills the list.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static KansokuMailRcv.Tests.Helpers;

namespace KansokuMailRcv.Tests
{
	public class MainFrmTests
	{
		[Fact]
		public void Start_ShowsOneRowPerSenderAndTheStartLine()
		{
			SndSetDlg.SndSet_Write(new[] {
				Sender("ST01", "a@example.com", "p1", "/tmp/a"),
				Sender("ST02", "b@example.com", "p2", "/tmp/b") });

			MainFrm mf = NewMainFrm();

			Assert.Equal(2, Field<ListView>(mf, "listView1").Items.Count);
			// Only the first three cells are joined: the row number padded to three digits, the ID
			// and the address.
			Assert.Equal("001|ST01|a@example.com", string.Join("|", Row(mf, 0), 0, 3));
			Assert.Equal("002|ST02|b@example.com", string.Join("|", Row(mf, 1), 0, 3));
			Assert.EndsWith(": システム起動", Field<RichTextBox>(mf, "rtb_Rireki").Text);
			Assert.StartsWith("Next Check Time: ", Field<StatusBarPanel>(mf, "statusBarPanel2").Text);
		}

		[Fact]
		public void StartInTray_IsKeptByExitAndAppliedAtTheNextStart()
		{
			MainFrm mf = NewMainFrm();
			Field<CheckBox>(mf, "cb_StartTray").Checked = true;
			// Exiting through the menu saves the tray choice. The next window is then built with
			// new MainFrm rather than NewMainFrm, so the saved start setting is not overwritten.
			Call(mf, "menu_Exit_Click", null, null);

			MainFrm next = new MainFrm();

			Assert.True(Field<CheckBox>(next, "cb_StartTray").Checked);
			Assert.False(next.ShowInTaskbar);
			Assert.Equal(FormWindowState.Minimized, next.WindowState);
			Assert.True(Field<NotifyIcon>(next, "notifyIcon1").Visible);
			// Showing the window from the tray menu puts it back in the taskbar.
			Call(next, "menu_FormShow_Click", null, null);
			Assert.True(next.ShowInTaskbar);
		}

		[Fact]
		public void Closing_KeepsTheSendersStatus()
		{
			SndSetDlg.SndSet_Write(new[] { Sender("CL01", "c@example.com", "p", "/tmp/c") });
			MainFrm mf = NewMainFrm();
			mf.systemmanage.usersetting[0].SendDateTime = "12/13 10:00:00";
			mf.systemmanage.usersetting[0].Status = "Received";

			// Running the closing handler writes the sender settings back with their runtime
			// status and time. The password comes back unchanged.
			Call(mf, "MainFrm_Closing", mf, new CancelEventArgs());

			UserSettingClass[] read = SndSetDlg.SndSet_Read();
			Assert.Equal("Received", read[0].Status);
			Assert.Equal("12/13 10:00:00", read[0].SendDateTime);
			Assert.Equal("p", read[0].SendPass);
		}
	}
}
