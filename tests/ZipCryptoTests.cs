/*
 * Checks ZipArchive packing and unpacking, and CryptoClass.Decrypt reading files made by
 * EncryptFolderStruct.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using static KansokuMailRcv.Tests.Helpers;

namespace KansokuMailRcv.Tests
{
	public class ZipCryptoTests
	{
		[Fact]
		public void Zip_RoundTripsAndSkipsEntriesThatLeaveTheTarget()
		{
			string src = Path.Combine(TempDir(), "day");
			Directory.CreateDirectory(src);
			File.WriteAllText(Path.Combine(src, "a.csv"), "a");
			File.WriteAllText(Path.Combine(src, "b.csv"), "b");
			string zip = Path.Combine(TempDir(), "t.zip");
			// With the flag true, each file is stored under its folder's name, so unpacking gives
			// out/day/a.csv.
			Assert.True(ZipArchive.ZipCompress(zip, new[] { Path.Combine(src, "a.csv"), Path.Combine(src, "b.csv") }, true));
			string outDir = Path.Combine(TempDir(), "out");
			Assert.True(ZipArchive.ZipDecompress(zip, outDir));
			Assert.Equal("a", File.ReadAllText(Path.Combine(outDir, "day", "a.csv")));
			Assert.Equal("b", File.ReadAllText(Path.Combine(outDir, "day", "b.csv")));

			// Built directly with SharpZipLib so that one entry name climbs out of the target
			// folder.
			string evil = Path.Combine(TempDir(), "evil.zip");
			using (ZipOutputStream zs = new ZipOutputStream(File.Create(evil)))
			{
				foreach (string name in new[] { "../escaped.txt", "ok.txt" })
				{
					zs.PutNextEntry(new ZipEntry(name));
					zs.Write(new byte[] { 65 }, 0, 1);
				}
			}
			string target = Path.Combine(TempDir(), "target");
			// Unpacking still reports success. It writes ok.txt and skips the entry that would
			// land beside target.
			Assert.True(ZipArchive.ZipDecompress(evil, target));
			Assert.True(File.Exists(Path.Combine(target, "ok.txt")));
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(target), "escaped.txt")));
			// A missing zip gives false rather than an exception.
			Assert.False(ZipArchive.ZipDecompress(Path.Combine(target, "none.zip"), target));
		}

		[Fact]
		public void Decrypt_ReadsTheDocumentedLayout_AndGivesNullForAWrongPassword()
		{
			FolderStructSetting fss = new FolderStructSetting();
			fss.Path1 = @"C:\obs\a";
			fss.Path1_Date = 2;
			string file = Path.Combine(TempDir(), "FolderStruct.enc");
			File.WriteAllBytes(file, EncryptFolderStruct(fss, "secret"));

			FolderStructSetting read = CryptoClass.Decrypt(file, "secret");
			Assert.Equal(@"C:\obs\a", read.Path1);
			Assert.Equal(2, read.Path1_Date);
			// A wrong password gives null rather than an exception.
			Assert.Null(CryptoClass.Decrypt(file, "wrong"));
		}
	}
}
