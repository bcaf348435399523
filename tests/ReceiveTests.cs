using System;
using System.IO;
using System.Windows.Forms;
using KansokuMailRcv;
using Xunit;
using static KansokuMailRcv.Tests.Helpers;

namespace KansokuMailRcv.Tests
{
	public class ReceiveTests
	{
		/// <summary>
		/// The port is a parameter so a test can point at a port with no server.
		/// </summary>
		static MainFrm Start(bool afterDelete, int port, params UserSettingClass[] senders)
		{
			ClearMailbox();
			RcvSettingClass rsc = new RcvSettingClass();
			rsc.PopServer = "127.0.0.1";
			rsc.PopPort = port;
			rsc.PopUser = "rcv";
			rsc.PopPass = "rcvpass";
			rsc.AfterDelete = afterDelete;
			RcvSetDlg.RcvSetting_Write(rsc);
			SndSetDlg.SndSet_Write(senders);
			return NewMainFrm();
		}

		static Tuple<string, byte[]> Enc(string password, string path1, string path2, int date2)
		{
			FolderStructSetting fss = new FolderStructSetting();
			fss.Path1 = path1;
			fss.Path2 = path2;
			fss.Path2_Date = date2;
			// The attachment takes the name the receiver looks for, CommonClass.XmlEncFile.
			return Tuple.Create(CommonClass.XmlEncFile, EncryptFolderStruct(fss, password));
		}

		/// <summary>A zip as the sending side packs it: each file under its parent folder's name.</summary>
		static Tuple<string, byte[]> Zip(string name, string folder, string file, string text)
		{
			// With the flag true, the entry keeps its parent folder, so x.csv in folder "a" is
			// stored as "a/x.csv".
			string dir = Path.Combine(TempDir(), folder);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, file), text);
			string zip = Path.Combine(TempDir(), name);
			Assert.True(ZipArchive.ZipCompress(zip, new[] { Path.Combine(dir, file) }, true));
			return Tuple.Create(name, File.ReadAllBytes(zip));
		}

		static void Receive(MainFrm mf)
		{
			Call(mf, "bt_Receive_Click", null, EventArgs.Empty);
		}

		static string History(MainFrm mf)
		{
			return Field<RichTextBox>(mf, "rtb_Rireki").Text;
		}

		[Fact]
		public void ReceiveNow_UnpacksBothZipsIntoTheSaveFolderAndDeletesTheMail()
		{
			string save = TempDir();
			// The stored address carries a display name but the mail's From is bare, and the row
			// still counts as matched.
			MainFrm mf = Start(true, 1110, Sender("OBS01", "Obs <obs1@example.com>", "secret", save));
			Deliver("obs1@example.com", "OBS01\r\n",
				Enc("secret", @"C:\obs\a", @"C:\obs\b", 1),
				Zip("Data1.zip", "a", "x.csv", "1,2"),
				Zip("Data2.zip", "20261213", "y.csv", "3,4"));

			Receive(mf);

			// The expected layout: Data1's file lands directly under Data1, while Data2's date
			// folder "20261213" is kept.
			Assert.Equal("1,2", File.ReadAllText(Path.Combine(save, "Data1", "x.csv")));
			Assert.Equal("3,4", File.ReadAllText(Path.Combine(save, "Data2", "20261213", "y.csv")));
			Assert.Equal("Received", Row(mf, 0)[4]);
			// Receive time as MM/dd HH:mm:ss, e.g. "12/13 10:00:00".
			Assert.Matches(@"^\d\d/\d\d \d\d:\d\d:\d\d$", Row(mf, 0)[3]);
			string history = History(mf);
			foreach (string step in new[] { "POPサーバログオン", "メッセージリスト取得成功", "メール受信完了", "POPサーバログアウト" })
				Assert.Contains(step, history);
			// AfterDelete is true, so the received mail is gone from the server.
			Assert.Equal(0, MailCount());
		}

		[Fact]
		public void FailedUnzip_LeavesNothingBehindForTheNextMail()
		{
			string save = TempDir();
			MainFrm mf = Start(false, 1110, Sender("OBS01", "obs1@example.com", "secret", save));
			Deliver("obs1@example.com", "OBS01", Enc("secret", "a", "a", 0),
				Zip("Data1.zip", "old", "old.csv", "1"), Tuple.Create("Data2.zip", new byte[] { 1, 2, 3 }));
			Receive(mf);
			Assert.Equal("Unzip Err", Row(mf, 0)[4]);

			// A second mail must still be unpacked after the failure, and the status must return
			// to "Received".
			ClearMailbox();
			Deliver("obs1@example.com", "OBS01", Enc("secret", "a", "a", 0), Zip("Data1.zip", "new", "x.csv", "2"));
			Receive(mf);

			Assert.Equal("2", File.ReadAllText(Path.Combine(save, "x.csv")));
			Assert.Equal("Received", Row(mf, 0)[4]);
		}

		[Fact]
		public void FileInADateFolderThatCannotBeCopied_IsAnUnzipErrorAndTheMailStays()
		{
			string save = TempDir();
			MainFrm mf = Start(true, 1110, Sender("OBS01", "obs1@example.com", "secret", save));
			Deliver("obs1@example.com", "OBS01", Enc("secret", "a", "b", 1), Zip("Data2.zip", "20261213", "y.csv", "3"));
			string locked = Path.Combine(save, "Data2", "20261213", "y.csv");
			Directory.CreateDirectory(Path.GetDirectoryName(locked));
			File.WriteAllText(locked, "old");
			// The existing copy is made older than the packed file, and the stream below opens it
			// with FileShare.None. Copying over it must therefore fail while Receive runs.
			File.SetLastWriteTime(locked, DateTime.Now.AddDays(-1));

			using (new FileStream(locked, FileMode.Open, FileAccess.Read, FileShare.None))
				Receive(mf);

			Assert.Equal("Unzip Err", Row(mf, 0)[4]);
			// The mail stays on the server even though AfterDelete is true.
			Assert.Equal(1, MailCount());
		}

		[Fact]
		public void MailsThatDoNotMatchAreLeftAloneAndNoDataIsReported()
		{
			string save1 = TempDir(), save2 = TempDir();
			MainFrm mf = Start(false, 1110,
				Sender("OBS01", "obs1@example.com", "secret", save1),
				Sender("OBS02", "obs2@example.com", "other", save2));
			// No mail matches: the first has the wrong ID in the body, the second is encrypted
			// with another password, and the third has no zips.
			Deliver("obs1@example.com", "WRONG", Enc("secret", "a", "a", 0), Zip("Data1.zip", "a", "x.csv", "1"));
			Deliver("obs1@example.com", "OBS01", Enc("badpass", "a", "a", 0), Zip("Data1.zip", "a", "x.csv", "1"));
			Deliver("obs2@example.com", "OBS02", Enc("other", "a", "a", 0));

			Receive(mf);

			Assert.Empty(Directory.GetFileSystemEntries(save1));
			// OBS01's status stays empty, while OBS02's matching mail without data is reported as
			// "No Data".
			Assert.Equal("", Row(mf, 0)[4]);
			Assert.Equal("No Data", Row(mf, 1)[4]);
			Assert.Equal(3, MailCount());
		}

		[Fact]
		public void NoServer_OnlyWritesConnectFailure()
		{
			// Nothing listens on port 1, so the connection fails.
			MainFrm mf = Start(false, 1, Sender("OBS01", "obs1@example.com", "secret", TempDir()));

			Receive(mf);

			// RichTextBox stores line breaks as "\n". The connect failure must be the last history
			// entry, and the status stays empty.
			Assert.EndsWith(": POPサーバ接続失敗\n", History(mf));
			Assert.Equal("", Row(mf, 0)[4]);
		}
	}
}
