/*
 * Shared fixtures for the receive tests. They point at the local POP3 server's mailbox, build
 * sender settings and the main window, and reach private fields and methods of forms by
 * reflection. They also write FolderStruct.enc files and deliver mails by dropping MIME files into
 * the mailbox. Parallel test runs are switched off for the whole assembly, because every test
 * writes the same fixed settings files and the same mailbox directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using KansokuMailRcv;
using MimeKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KansokuMailRcv.Tests
{
	static class Helpers
	{
		/// <summary>
		/// Mailbox of the test POP3 server. POP3_DIR gives its root, with a fixed default. New mail
		/// is written to its new folder and counted in both new and cur.
		/// </summary>
		public static readonly string Maildir = Path.Combine(
			Environment.GetEnvironmentVariable("POP3_DIR") ?? "/tmp/kansokumail-pop3", "mail/rcv/Maildir");

		/// <summary>
		/// Sets only the ID, address, password and save folder. Every other setting keeps the
		/// default of UserSettingClass.
		/// </summary>
		public static UserSettingClass Sender(string id, string address, string pass, string folder)
		{
			UserSettingClass usc = new UserSettingClass();
			usc.SendID = id;
			usc.SendAddress = address;
			usc.SendPass = pass;
			usc.SaveFolder = folder;
			return usc;
		}

		/// <summary>Builds the main window as Main does, after writing its start setting.</summary>
		public static MainFrm NewMainFrm(bool tray = false)
		{
			// Rewriting the start setting on each call overwrites any tray choice an earlier test
			// saved, so each window starts from a known state.
			File.WriteAllText(CommonClass.StartSetFile,
				"<StartSettingClass><TaskTray>" + (tray ? "true" : "false") + "</TaskTray></StartSettingClass>");
			return new MainFrm();
		}

		/// <summary>
		/// Finds an instance method by name, public or not. A missing name gives a null and then a
		/// NullReferenceException, and overloads with the same name throw AmbiguousMatchException.
		/// An exception inside the method comes back wrapped in TargetInvocationException.
		/// </summary>
		public static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Invoke(o, args);
		}

		/// <summary>
		/// Only non-public instance fields are searched. The cast throws if the field's value is
		/// not a T, but a derived control such as a TextBox still passes as Control.
		/// </summary>
		public static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		public static void SetText(object form, string control, string text)
		{
			Field<Control>(form, control).Text = text;
		}

		/// <summary>
		/// Cell 0 is the item's own text and the rest are its subitems. The tests read cell 3 as
		/// the receive time and cell 4 as the status.
		/// </summary>
		public static string[] Row(MainFrm mf, int i)
		{
			ListViewItem item = Field<ListView>(mf, "listView1").Items[i];
			string[] cells = new string[item.SubItems.Count];
			for (int k = 0; k < cells.Length; k++)
				cells[k] = item.SubItems[k].Text;
			return cells;
		}

		/// <summary>FolderStruct.enc as the sending side makes it (layout in the README).</summary>
		public static byte[] EncryptFolderStruct(FolderStructSetting fss, string password)
		{
			// The XML is written as UTF-8 without a byte order mark.
			MemoryStream xml = new MemoryStream();
			new XmlSerializer(typeof(FolderStructSetting)).Serialize(new StreamWriter(xml, new UTF8Encoding(false)), fss);
			byte[] salt = new byte[16];
			new Random().NextBytes(salt);
			Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, 1000);
			Aes aes = Aes.Create();
			// The key is taken before the IV from the same derivation stream, so the IV is bytes
			// 33 to 48 of the output. Swapping the two calls gives a different key and IV.
			aes.Key = kdf.GetBytes(32);
			aes.IV = kdf.GetBytes(16);
			byte[] plain = xml.ToArray();
			// Aes defaults to CBC with PKCS7 padding. A 100-byte XML therefore becomes 112 cipher
			// bytes, and the result is 128 bytes: the 16-byte salt first, then the cipher.
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			byte[] data = new byte[16 + cipher.Length];
			salt.CopyTo(data, 0);
			cipher.CopyTo(data, 16);
			return data;
		}

		/// <summary>Delivers a mail to the local POP3 mailbox: body text, then the named attachments.</summary>
		public static void Deliver(string from, string body, params Tuple<string, byte[]>[] attachments)
		{
			// The mail always goes to rcv@localhost with subject "data". The tests put the sender
			// ID in the body text.
			MimeMessage msg = new MimeMessage();
			msg.From.Add(MailboxAddress.Parse(from));
			msg.To.Add(MailboxAddress.Parse("rcv@localhost"));
			msg.Subject = "data";
			BodyBuilder bb = new BodyBuilder();
			bb.TextBody = body;
			foreach (Tuple<string, byte[]> a in attachments)
				bb.Attachments.Add(a.Item1, a.Item2);
			msg.Body = bb.ToMessageBody();
			// A file with a unique name in new is what the server lists as a new message.
			msg.WriteTo(Path.Combine(Maildir, "new", Guid.NewGuid().ToString("N") + ".localhost"));
		}

		/// <summary>
		/// Both folders are counted, so a mail still counts whether or not the server has moved it
		/// from new to cur.
		/// </summary>
		public static int MailCount()
		{
			return Directory.GetFiles(Path.Combine(Maildir, "new")).Length +
				Directory.GetFiles(Path.Combine(Maildir, "cur")).Length;
		}

		/// <summary>
		/// Deletes files only. The new and cur folders are left in place.
		/// </summary>
		public static void ClearMailbox()
		{
			foreach (string dir in new[] { "new", "cur" })
				foreach (string f in Directory.GetFiles(Path.Combine(Maildir, dir)))
					File.Delete(f);
		}

		/// <summary>
		/// Each call makes a fresh directory from a GUID. Nothing removes it afterwards.
		/// </summary>
		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "kmr-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
