// Stand-in for the Assistor.Mail library's POP3 client, which no registry serves: only the members
// the program calls, handing on to MailKit's Pop3Client.
using System;
using System.IO;
using System.Text;
using MailKit.Net.Pop3;
using MailKit.Security;

namespace Assistor.Mail
{
	public class AstPOP
	{
		private Pop3Client client;

		public string Server;
		public int Port = 110;
		public string UserId;
		public string Password;
		/// <summary>Milliseconds.</summary>
		public int Timeout = 10000;
		/// <summary>When false, a message is deleted once it is received.</summary>
		public bool LeaveMessage = true;

		/// <summary>Connects without TLS and logs on.</summary>
		public bool Connect()
		{
			try
			{
				client = new Pop3Client();
				client.Timeout = Timeout;
				client.Connect(Server, Port, SecureSocketOptions.None);
				client.Authenticate(UserId, Password);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public int GetMessageCount()
		{
			return client.Count;
		}

		/// <summary>One entry a message, "number size"; null on failure.</summary>
		public string[] GetMessageList()
		{
			try
			{
				var sizes = client.GetMessageSizes();
				string[] list = new string[sizes.Count];
				for (int i = 0; i < list.Length; i++)
					list[i] = (i + 1) + " " + sizes[i];
				return list;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>The raw message text, one char a byte; n counts from 1.</summary>
		public string ReceiveMessage(int n)
		{
			MemoryStream ms = new MemoryStream();
			using (Stream s = client.GetStream(n - 1))
				s.CopyTo(ms);
			if (!LeaveMessage)
				client.DeleteMessage(n - 1);
			return Encoding.GetEncoding(28591).GetString(ms.ToArray());
		}

		public bool DeleteMessage(int n)
		{
			try
			{
				client.DeleteMessage(n - 1);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Sends QUIT, which commits the deletions.</summary>
		public bool Close()
		{
			try
			{
				client.Disconnect(true);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
