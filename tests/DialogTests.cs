/*
 * Tests the receive and sender dialogs without showing any window. They call the public static
 * readers and writers directly. Private handlers and fields are reached through helpers that set
 * text boxes, call methods and read fields by name. The tests use the real setting files in the
 * program folder, so a test that reads a file writes or deletes it first.
 */
using System;
using System.IO;
using Xunit;
using static KansokuMailRcv.Tests.Helpers;

namespace KansokuMailRcv.Tests
{
	public class DialogTests
	{
		[Fact]
		public void RcvSetting_RoundTripsWithoutPlainPassword_AndFallsBackToDefaults()
		{
			RcvSettingClass rsc = new RcvSettingClass();
			rsc.PopServer = "pop.example.com";
			rsc.PopUser = "user";
			rsc.PopPass = "plainpass";
			rsc.CheckInterval = 5;
			rsc.AfterDelete = true;
			Assert.True(RcvSetDlg.RcvSetting_Write(rsc));
			// Write stores the password encrypted, so the plain text must not appear anywhere in
			// the file.
			Assert.DoesNotContain("plainpass", File.ReadAllText(CommonClass.RcvSetFile));

			RcvSettingClass read = RcvSetDlg.RcvSetting_Read();
			// PopPort was never set, so the 110 here is the constructor default surviving the
			// round trip.
			Assert.Equal("pop.example.com|110|user|plainpass|5|True",
				string.Join("|", read.PopServer, read.PopPort, read.PopUser, read.PopPass, read.CheckInterval, read.AfterDelete));

			// Truncated XML makes Deserialize throw, so Read must return a default object, whose
			// interval is 10.
			File.WriteAllText(CommonClass.RcvSetFile, "<RcvSettingClass><PopPort>x");
			Assert.Equal(10, RcvSetDlg.RcvSetting_Read().CheckInterval);
			File.Delete(CommonClass.RcvSetFile);
			// A missing file takes the same fallback to defaults.
			Assert.Equal(110, RcvSetDlg.RcvSetting_Read().PopPort);
		}

		[Fact]
		public void RcvSetDlg_OkUpdatesTheMainFormsSettingAndNextCheckTime()
		{
			File.Delete(CommonClass.RcvSetFile);
			MainFrm mf = NewMainFrm();
			RcvSetDlg dlg = new RcvSetDlg(mf.systemmanage.rcvsetting, mf);
			// Disables the main form as a caller would, so the Enabled assert below proves that OK
			// restores it.
			mf.Enabled = false;
			SetText(dlg, "tb_Server", "127.0.0.1");
			SetText(dlg, "tb_Port", "1110");
			SetText(dlg, "tb_Pass", "rcvpass");
			SetText(dlg, "tb_Interval", "30");

			Call(dlg, "bt_OK_Click", null, EventArgs.Empty);

			Assert.True(mf.Enabled);
			Assert.Equal(1110, mf.systemmanage.rcvsetting.PopPort);
			// An interval of 30 puts the next check 30 minutes from now. The 0.1-minute slack
			// covers the time spent since the click.
			Assert.InRange((mf.NextRcvTime - DateTime.Now).TotalMinutes, 29.9, 30);
			Assert.Equal("rcvpass", RcvSetDlg.RcvSetting_Read().PopPass);
		}

		[Fact]
		public void SndSet_RoundTripsWithoutPlainPassword()
		{
			Assert.True(SndSetDlg.SndSet_Write(new[] { Sender("A1", "a@example.com", "plainpass", "/tmp/a") }));
			Assert.DoesNotContain("plainpass", File.ReadAllText(CommonClass.UserSetFile));
			UserSettingClass read = SndSetDlg.SndSet_Read()[0];
			Assert.Equal("A1|a@example.com|plainpass|/tmp/a",
				string.Join("|", read.SendID, read.SendAddress, read.SendPass, read.SaveFolder));
		}

		[Fact]
		public void SndEditDlg_AddsAndChangesThroughTheSenderDialog()
		{
			MainFrm mf = NewMainFrm();
			// Built with no sender array, so the first added sender lands at index 0.
			SndSetDlg dlg = new SndSetDlg(mf, null);
			SndEditDlg add = new SndEditDlg(dlg);
			SetText(add, "tb_ID", "N1");
			SetText(add, "tb_Address", "n1@example.com");
			SetText(add, "tb_Pass", "p");
			SetText(add, "tb_Folder", "/tmp/n1");
			Call(add, "bt_OK_Click", null, EventArgs.Empty);

			UserSettingClass[] usc = Field<UserSettingClass[]>(dlg, "usc1");
			// The edit dialog does not show Status, and the assert below proves that a change
			// keeps it.
			usc[0].Status = "Received";
			SndEditDlg change = new SndEditDlg(dlg, 0, usc[0]);
			SetText(change, "tb_Address", "new@example.com");
			Call(change, "bt_OK_Click", null, EventArgs.Empty);

			UserSettingClass changed = Field<UserSettingClass[]>(dlg, "usc1")[0];
			Assert.Equal("N1|new@example.com|Received", string.Join("|", changed.SendID, changed.SendAddress, changed.Status));
			Call(dlg, "bt_OK_Click", null, EventArgs.Empty);
			// The sender dialog's OK pushes the list to the main form, where column 2 of row 0
			// holds the address.
			Assert.Equal("new@example.com", Row(mf, 0)[2]);
		}

		[Fact]
		public void SenderRules_IdCheckAddChangeDelete()
		{
			SndSetDlg dlg = new SndSetDlg(null, new[] {
				Sender("A", "a@x", "p", "/a"), Sender("B", "b@x", "p", "/b"), Sender("C", "c@x", "p", "/c") });

			Assert.False(dlg.ID_Check("B"));
			Assert.True(dlg.ID_Check("D"));
			// An ID may match the entry at the given index itself. Sender 1 may keep B, but C
			// already belongs to sender 2.
			Assert.True(dlg.ID_Check("B", 1));
			Assert.False(dlg.ID_Check("C", 1));

			dlg.Add_USC(Sender("D", "d@x", "p", "/d"));
			dlg.Change_USC(0, Sender("A2", "a@x", "p", "/a"));
			dlg.Delete_USC(1);
			// D is appended at the end, index 0 is renamed to A2, then B at index 1 is removed,
			// leaving A2 C D.
			Assert.Equal("A2 C D", string.Join(" ", Array.ConvertAll(Field<UserSettingClass[]>(dlg, "usc1"), u => u.SendID)));

			dlg = new SndSetDlg(null, new[] { Sender("A", "a@x", "p", "/a") });
			dlg.Delete_USC(0);
			Call(dlg, "Reflesh_DlgShow", 0);
			// Deleting the only sender leaves the list null rather than an empty array.
			Assert.Null(Field<UserSettingClass[]>(dlg, "usc1"));
		}
	}
}
