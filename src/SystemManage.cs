/*
 * Receives mail over POP and files the data that configured senders attach. ExecMailRcv connects
 * using the receive settings and passes each message number to DoMailProcessing. That method
 * accepts a message only if its From address matches a sender entry, its trimmed body equals that
 * entry's SendID, and it carries the encrypted XML attachment, which is decrypted with the entry's
 * password into a FolderStructSetting. Data zip attachments are then written to a temporary
 * directory, unzipped and copied under the entry's SaveFolder, and SetStatus records the outcome
 * in the entry. Progress and failures are reported to the main window as WriteHistory codes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Assistor.Mail;

namespace KansokuMailRcv
{
	/// <summary>
	/// SystemManage の概要の説明です。
	/// </summary>
	
	public class SystemManage
	{
		internal RcvSettingClass rcvsetting;
		/// <summary>
		/// Sender entries loaded by SndSet_Read, or null if that read failed; SetStatus writes each
		/// message's result into these entries.
		/// </summary>
		internal UserSettingClass[] usersetting;
		private MainFrm parentwindow;
		
		public SystemManage(MainFrm parentwin)
		{
			parentwindow = parentwin;
			rcvsetting = RcvSetDlg.RcvSetting_Read();
			usersetting = SndSetDlg.SndSet_Read();						
		}
		#region メール内容チェックサブルーチン
		private int Check_SndAddress(string str)
		{
			int j = -1;
			Regex rg = new Regex(@"[\w\-.]+@[\w\-.]+");	
			string tmp;
			tmp = rg.Match(str).Value;			
			for(int i=0;i<usersetting.Length;i++)
			{
				string tmp2 = rg.Match(usersetting[i].SendAddress).Value;				
				if(tmp2 == tmp)
					j = i;
			}			
			return j;
		}

		private bool Check_SndID(int index, string body)
		{
			bool id_check = false;
			// After trimming whitespace, the body must equal the sender's SendID exactly.
			if(body.Trim() == usersetting[index].SendID)
				id_check = true;
			return id_check;
		}
		#endregion
		#region メール本文・Xml暗号解読サブルーチン
		private bool HasXmlEnc(AstMailMessageReader MMR)
		{
			AstMailMessageReader.AstMessageBody.AstPart[] parts = MMR.MessageBody.Parts;
			if(parts == null) return false;
			// Part 0 is never examined; only the later parts are checked by their attachment
			// filename.
			for(int i=1; i<parts.Length; i++)
			{
				if(parts[i].PartHeader.GetFilename() == 
					CommonClass.XmlEncFile)
					return true;				
			}

			return false;		
		}

		private FolderStructSetting Check_Decrypt(AstMailMessageReader MMR, 
			string password)
		{
			try
			{
				// Removes any temporary file left over from an earlier message before this
				// message's file is written.
				if(File.Exists(CommonClass.Tmp_XmlEncFile))
					File.Delete(CommonClass.Tmp_XmlEncFile);				
			}
			catch
			{
				return null;
			}

			int index = 0;
			AstMailMessageReader.AstMessageBody.AstPart[] parts = MMR.MessageBody.Parts;
			if(parts == null) return null;
			for(int i=1; i<parts.Length; i++)
			{
				if(parts[i].PartHeader.GetFilename() == 
					CommonClass.XmlEncFile)
				{
					index = i;
				}
			}
			// HasXmlEnc has already confirmed a match, so index points at the last part with that
			// filename.
			byte[] buf = parts[index].PartBody.BinaryValue;
			System.IO.FileStream fs = null;
			try
			{
				fs = new System.IO.FileStream(
					CommonClass.Tmp_XmlEncFile,
					System.IO.FileMode.Create, 
					System.IO.FileAccess.Write);		
				fs.Write(buf, 0, buf.Length);
				fs.Close();
			}
			catch
			{
				if(fs != null) fs.Close();
				return null;
			}

			// Decryption uses the matched sender's password; a null here, as with any file error,
			// makes the caller drop the message.
			FolderStructSetting fss =			
				CryptoClass.Decrypt(CommonClass.Tmp_XmlEncFile, password);
			if(fss == null)
			{
				return null;
			}

			try
			{
				File.Delete(CommonClass.Tmp_XmlEncFile);
			}
			catch
			{
				return null;
			}
			return fss;
		}
		#endregion
		#region データZip暗号解凍サブルーチン
		/// <summary>
		/// Returns 1 when DataFile1 is attached, 2 for DataFile2, 3 for both and 0 for neither.
		/// </summary>
		private int HasDataZip(AstMailMessageReader MMR)
		{
			int pattern = 0;
			AstMailMessageReader.AstMessageBody.AstPart[] parts = MMR.MessageBody.Parts;
			if(parts == null) return pattern;
			for(int i=1; i<parts.Length; i++)
			{
				if(parts[i].PartHeader.GetFilename() == 
					CommonClass.DataFile1)
				{
					pattern++;
				}
				else if(parts[i].PartHeader.GetFilename() == 
					CommonClass.DataFile2)
				{
					pattern += 2; 
				}
			}
			return pattern;
		}

		private bool OpenDataZip(AstMailMessageReader MMR,
			int pattern, UserSettingClass usc, 
			FolderStructSetting fss)
		{
			// The temporary data directory is emptied and recreated for each message, so files
			// from earlier messages do not mix in.
			if(System.IO.Directory.Exists(CommonClass.Tmp_DataDir))
				System.IO.Directory.Delete(CommonClass.Tmp_DataDir, true);
			System.IO.Directory.CreateDirectory(CommonClass.Tmp_DataDir);
			AstMailMessageReader.AstMessageBody.AstPart[] parts = MMR.MessageBody.Parts;
			if(parts == null) return false;
			for(int i=1; i<parts.Length; i++)
			{
				if(parts[i].PartHeader.GetFilename() == 
					CommonClass.DataFile1)
				{
					byte[] buf = parts[i].PartBody.BinaryValue;
					using(System.IO.FileStream fs = new System.IO.FileStream(
						CommonClass.Tmp_DataDir + 
						Path.DirectorySeparatorChar+
						CommonClass.DataFile1,
						System.IO.FileMode.Create, 
						System.IO.FileAccess.Write))
					{
						fs.Write(buf, 0, buf.Length);
						fs.Close();
					}
				}
				else if(parts[i].PartHeader.GetFilename() == 
					CommonClass.DataFile2)
				{
					byte[] buf = parts[i].PartBody.BinaryValue;
					using(System.IO.FileStream fs = new System.IO.FileStream(
						CommonClass.Tmp_DataDir + 
						Path.DirectorySeparatorChar +
						CommonClass.DataFile2,
						System.IO.FileMode.Create, 
						System.IO.FileAccess.Write))
					{
						fs.Write(buf, 0, buf.Length);
						fs.Close();
					}
				}
			}
			// Each kind is unzipped into its own subdirectory and then copied to its destination;
			// any failure returns false and leaves the temporary directory in place.
			if(pattern==1 || pattern==3)	//Data1
			{
				bool flag = ZipArchive.ZipDecompress( 
					CommonClass.Tmp_DataDir +
					Path.DirectorySeparatorChar +
					CommonClass.DataFile1,
					CommonClass.Tmp_DataDir +
					Path.DirectorySeparatorChar +
					CommonClass.DataDirName1);
				if(flag == false)
					return false;
				string sourcedirname = Make_SourceDirName(fss, 1);
				string destDir = Make_DestDirName(1, usc, fss);
				if(CopyDirectory(sourcedirname, destDir)== false)
					return false;				
			}

			if(pattern==2 || pattern==3)	//Data2
			{
				bool flag = ZipArchive.ZipDecompress( 
					CommonClass.Tmp_DataDir +
					Path.DirectorySeparatorChar +
					CommonClass.DataFile2,
					CommonClass.Tmp_DataDir +
					Path.DirectorySeparatorChar +
					CommonClass.DataDirName2);
				if(flag == false)
					return false;
				string sourcedirname = Make_SourceDirName(fss, 2);
				string destDir = Make_DestDirName(2, usc, fss);
				if(CopyDirectory(sourcedirname, destDir)== false)
					return false;
			}
			Directory.Delete(CommonClass.Tmp_DataDir,true);
			return true;
		}
		private string Make_SourceDirName(FolderStructSetting fss,
			byte kind)
		{
			string sourcedirname = CommonClass.Tmp_DataDir;			
			sourcedirname += Path.DirectorySeparatorChar;
			if(kind == 1)
				sourcedirname += CommonClass.DataDirName1;
			else
				sourcedirname += CommonClass.DataDirName2;
			// Because && binds tighter than ||, this reads as (kind 1 and Path1_Date is 0) or
			// (kind 2 and Path2_Date is 0). In that case, if the unzipped folder holds exactly one
			// subdirectory, copying starts inside it; with zero or several subdirectories it
			// starts from the folder itself.
			if(kind==1 && fss.Path1_Date==0 || kind==2 && fss.Path2_Date==0)
			{				
				DirectoryInfo di = new DirectoryInfo(sourcedirname);
				DirectoryInfo[] diArray = di.GetDirectories();
				if(diArray.Length==1)
				{
					sourcedirname += Path.DirectorySeparatorChar;
					sourcedirname += diArray[0].Name;
				}
			}
			return sourcedirname;
		}

		private string Make_DestDirName(byte kind, UserSettingClass usc,
			FolderStructSetting fss)
		{
			string destDir = usc.SaveFolder;
			// Only when both paths are set and differ do the two kinds go into separate
			// DataDirName subfolders; otherwise both are copied straight into SaveFolder.
			if(fss.Path1 != fss.Path2 
				&& fss.Path1 != "" && fss.Path2 != "")
			{
				if(destDir[destDir.Length-1] !=
					Path.DirectorySeparatorChar)
					destDir += Path.DirectorySeparatorChar;
				if(kind==1)
					destDir += CommonClass.DataDirName1;
				else
					destDir += CommonClass.DataDirName2;
			}
			return destDir;
		}
		#endregion
		#region メールプロセス		
		private void DoMailProcessing(int k, ref AstPOP pop)
		{
			AstMailMessageReader MMR;
			string strMail;

			try
			{
				strMail = pop.ReceiveMessage(k);
				MMR = new AstMailMessageReader(strMail);
			}
			catch(Exception)
			{
				return;
			}
			// Each failed check returns without setting a status and without deleting the message.
			int index = Check_SndAddress(MMR.MessageHeader.From);
			if(index == -1)
				return;

			if(Check_SndID(index, MMR.MessageBody.Body) == false)
				return;

			if(HasXmlEnc(MMR) == false)
				return;

			FolderStructSetting fss = Check_Decrypt(MMR, usersetting[index].SendPass);
			if(fss == null)
			{
				return;
			}

			int pattern = HasDataZip(MMR);
			// A valid message with no data attachment is still deleted when AfterDelete is set,
			// and it is recorded as No Data.
			if(pattern == 0)
			{
				if(rcvsetting.AfterDelete)
					if(pop.DeleteMessage(k) == false)
					{
						SetStatus(index, 3);
						return;
					}
				SetStatus(index, 1);
				return;
			}

			if(OpenDataZip(MMR, pattern, usersetting[index], fss)==false)
			{
				SetStatus(index, 2);
				return;
			}

			if(rcvsetting.AfterDelete)
				if(pop.DeleteMessage(k) == false)
				{
					SetStatus(index, 3);
					return;
				}
			SetStatus(index, 0);
		}
		#endregion
		public void ExecMailRcv()
		{
			AstPOP pop = new AstPOP();
			pop.Server = rcvsetting.PopServer;
			pop.UserId = rcvsetting.PopUser;
			pop.Password = rcvsetting.PopPass;
			pop.Port = rcvsetting.PopPort;
			pop.Timeout = 10000;
			// LeaveMessage keeps messages on the server; a message is removed only through
			// DeleteMessage, and only when AfterDelete is set.
			pop.LeaveMessage = true;			

			// WriteHistory receives negative codes for failures and positive codes for completed
			// stages. Every path that connected tries to close and then reports 2 or -2.
			if(pop.Connect()==false)
			{				
				parentwindow.WriteHistory(-1);
				return;
			}
			parentwindow.WriteHistory(1);

			int msgcount = pop.GetMessageCount();
			if(msgcount == 0)
			{
				if(pop.Close()==false)
				{
					parentwindow.WriteHistory(-2);
					return;
				}
				parentwindow.WriteHistory(2);
				return;
			}

			string[] msglist = pop.GetMessageList();			
			if(msglist == null)
			{
				parentwindow.WriteHistory(-3);
				if(pop.Close()==false)
				{
					parentwindow.WriteHistory(-2);
					return;
				}
				parentwindow.WriteHistory(2);
				return;
			}
			else
			{
				parentwindow.WriteHistory(3);
				try
				{					
					// POP message numbers start at 1, so k runs from 1 up to the list length.
					for(int k=1; k<=msglist.Length; k++)
					{				
						DoMailProcessing(k, ref pop);
					}
					parentwindow.WriteHistory(4);
				}
				catch(Exception)
				{
					// Reached when an exception escapes DoMailProcessing, which stops the
					// remaining messages; retrieval errors inside it are caught there and only
					// skip that one message.
					parentwindow.WriteHistory(-4);
					if(pop.Close()==false)
					{
						parentwindow.WriteHistory(-2);
						return;
					}					
					
					parentwindow.WriteHistory(2);
					return;
				}
			}

			if(pop.Close()==false)
			{
				parentwindow.WriteHistory(-2);
				return;
			}
			parentwindow.WriteHistory(2);
			return;
		}
		
		#region 受信メールチェック結果用
		/// <summary>
		/// Stamps the entry with the current month, day and time, and maps status 0 to 3 to a short
		/// label; any other value gives Unknown.
		/// </summary>
		private void SetStatus(int index, byte status)
		{
			usersetting[index].SendDateTime =
				DateTime.Now.ToString("MM/dd HH:mm:ss");
			string str;
			switch(status)
			{
				case 0:
					str = "Received";
					break;
				case 1:
					str = "No Data";
					break;
				case 2:
					str = "Unzip Err";
					break;
				case 3:
					str = "Delete Err";
					break;
				default:
					str = "Unknown";
					break;
			}
			this.usersetting[index].Status = str;
		}
		#endregion
		#region サブルーチン
		private bool CopyDirectory(string sourceDir, string destDir)
		{
			try
			{
				// コピー先のディレクトリがなければ作成する
				if (!Directory.Exists(destDir))
				{
					Directory.CreateDirectory(destDir);
				}
				// コピー先のディレクトリ名の末尾に"\"をつける
				if (destDir[destDir.Length-1] != 
					Path.DirectorySeparatorChar)
					destDir = destDir + Path.DirectorySeparatorChar;
				
				// ファイルのコピー
				string[] files = Directory.GetFiles(sourceDir);			
				foreach (string file in files)
				{
					// ディレクトリ部分を除いたファイル名とコピー先のパスとを組み合わせてコピー先のファイルのパス作る
					string dest = destDir + Path.GetFileName(file);
					
					// A file is copied only when the destination is missing or older, so copying
					// the same data again leaves newer files alone.
					if ((!File.Exists(dest)) || 
						(File.GetLastWriteTime(dest) < File.GetLastWriteTime(file)))
					{
						File.Copy(file, dest, true);
					}
				}

				// ディレクトリのコピー（再帰を使用）
				string[] dirs = Directory.GetDirectories(sourceDir);
				foreach (string dir in dirs)
				{
					// Subdirectories are copied recursively; the first failure stops the copy and
					// returns false, as does any exception.
					if(CopyDirectory(dir, destDir + Path.GetFileName(dir)) == false)
						return false;
				}
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
