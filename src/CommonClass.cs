/*
 * Holds the program's display name and the fixed names of the files it uses. The setting, help and
 * work paths are resolved against the program's own folder, while the attachment and data-folder
 * names are bare names with no folder.
 */
using System;
using System.IO;

namespace KansokuMailRcv
{
	/// <summary>
	/// The program's name and the names of its files; every path stands in the program's folder.
	/// </summary>
	public class CommonClass
	{
		/// <summary>
		/// BaseDirectory is the folder the program was loaded from, so the settings stay beside the
		/// executable whatever the current working directory is.
		/// </summary>
		private static readonly string AppDir = AppDomain.CurrentDomain.BaseDirectory;

		public static readonly string AppName = "Kansoku Mail [Rcv]";
		public static readonly string StartSetFile = Path.Combine(AppDir, "StartSetting.xml");
		public static readonly string UserSetFile = Path.Combine(AppDir, "UserSetting.xml");
		public static readonly string RcvSetFile = Path.Combine(AppDir, "RcvSetting.xml");
		public static readonly string HelpFile = Path.Combine(AppDir, "KansokuMailRcv.htm");

		// 添付ファイル名
		public static readonly string XmlEncFile = "FolderStruct.enc";
		/// <summary>
		/// These hold no folder part, so whoever uses them must combine them with a folder of its
		/// own.
		/// </summary>
		public static readonly string DataFile1 = "Data1.zip";
		public static readonly string DataFile2 = "Data2.zip";
		public static readonly string DataDirName1 = "Data1";
		public static readonly string DataDirName2 = "Data2";

		// 受信処理の作業用
		public static readonly string Tmp_XmlEncFile = Path.Combine(AppDir, "FolderStruct.tmp");
		public static readonly string Tmp_DataDir = Path.Combine(AppDir, "TmpData");
	}
}
