using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace KansokuMailRcv
{
	/// <summary>
	/// FolderStruct.enc and the passwords in the setting files share one layout: a 16-byte salt,
	/// then AES-256-CBC (PKCS7) of the UTF-8 text; key and IV are the first 32 and next 16 bytes of
	/// PBKDF2-HMAC-SHA1(password, salt, 1000 iterations).
	/// </summary>
	public class CryptoClass
	{
		// 設定ファイル内のパスワード用
		private const string SettingPass = "KansokuMailRcv-Setting";

		/// <summary>
		/// Returns null on any failure, a wrong password included.
		/// </summary>
		public static FolderStructSetting Decrypt(string path, string password)
		{
			try
			{
				byte[] plain = DecryptBytes(File.ReadAllBytes(path), password);
				XmlSerializer serializer = new XmlSerializer(typeof(FolderStructSetting));
				return (FolderStructSetting)serializer.Deserialize(new MemoryStream(plain));
			}
			catch
			{
				return null;
			}
		}

		public static string EncryptString(string str)
		{
			byte[] salt = new byte[16];
			new RNGCryptoServiceProvider().GetBytes(salt);
			MemoryStream ms = new MemoryStream();
			ms.Write(salt, 0, salt.Length);
			CryptoStream cs = new CryptoStream(ms, MakeAes(SettingPass, salt).CreateEncryptor(), CryptoStreamMode.Write);
			byte[] buf = Encoding.UTF8.GetBytes(str);
			cs.Write(buf, 0, buf.Length);
			cs.FlushFinalBlock();
			return Convert.ToBase64String(ms.ToArray());
		}

		public static string DecryptString(string str)
		{
			return Encoding.UTF8.GetString(DecryptBytes(Convert.FromBase64String(str), SettingPass));
		}

		private static byte[] DecryptBytes(byte[] data, string password)
		{
			byte[] salt = new byte[16];
			Array.Copy(data, salt, 16);
			return MakeAes(password, salt).CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
		}

		private static Aes MakeAes(string password, byte[] salt)
		{
			Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, 1000);
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = kdf.GetBytes(32);
			aes.IV = kdf.GetBytes(16);
			return aes;
		}
	}
}
