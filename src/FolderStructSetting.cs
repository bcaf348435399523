namespace KansokuMailRcv
{
	/// <summary>
	/// The sender's folder layout, carried in the mail as FolderStruct.enc. A PathN_Date of 0 means
	/// that folder has no date sub-folders, so its zip holds one folder whose content goes straight
	/// into the save folder.
	/// </summary>
	public class FolderStructSetting
	{
		private string m_Path1 = "";
		private string m_Path2 = "";
		private int m_Path1_Date;
		private int m_Path2_Date;

		public string Path1
		{
			get{return m_Path1;}
			set{m_Path1 = value;}
		}
		public string Path2
		{
			get{return m_Path2;}
			set{m_Path2 = value;}
		}
		public int Path1_Date
		{
			get{return m_Path1_Date;}
			set{m_Path1_Date = value;}
		}
		public int Path2_Date
		{
			get{return m_Path2_Date;}
			set{m_Path2_Date = value;}
		}
	}
}
