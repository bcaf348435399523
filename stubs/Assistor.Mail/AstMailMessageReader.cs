// Stand-in for the Assistor.Mail library's message reader, which no registry serves: only the
// members the program calls, handing on to MimeKit's parser.
using System.IO;
using System.Text;
using MimeKit;

namespace Assistor.Mail
{
	public class AstMailMessageReader
	{
		public AstMessageHeader MessageHeader;
		public AstMessageBody MessageBody;

		/// <summary>raw: the message as AstPOP.ReceiveMessage gives it, one char a byte.</summary>
		public AstMailMessageReader(string raw)
		{
			MimeMessage msg = MimeMessage.Load(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(raw)));
			MessageHeader = new AstMessageHeader();
			MessageHeader.From = msg.From.ToString();
			MessageBody = new AstMessageBody();
			MessageBody.Body = msg.TextBody ?? "";
			Multipart multipart = msg.Body as Multipart;
			if (multipart != null)
			{
				MessageBody.Parts = new AstMessageBody.AstPart[multipart.Count];
				for (int i = 0; i < multipart.Count; i++)
					MessageBody.Parts[i] = new AstMessageBody.AstPart(multipart[i] as MimePart);
			}
		}

		public class AstMessageHeader
		{
			public string From;
		}

		public class AstMessageBody
		{
			/// <summary>Text of the first text part.</summary>
			public string Body;
			/// <summary>The top-level parts in order; null for a single-part mail.</summary>
			public AstPart[] Parts;

			public class AstPart
			{
				public AstPartHeader PartHeader = new AstPartHeader();
				public AstPartBody PartBody = new AstPartBody();

				internal AstPart(MimePart part)
				{
					if (part == null)
						return;
					PartHeader.filename = part.FileName;
					MemoryStream ms = new MemoryStream();
					part.Content.DecodeTo(ms);
					PartBody.BinaryValue = ms.ToArray();
				}
			}

			public class AstPartHeader
			{
				internal string filename;

				/// <summary>The part's file name, or null.</summary>
				public string GetFilename()
				{
					return filename;
				}
			}

			public class AstPartBody
			{
				/// <summary>The decoded bytes.</summary>
				public byte[] BinaryValue;
			}
		}
	}
}
