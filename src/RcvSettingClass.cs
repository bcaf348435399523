/*
 * A plain settings object that XmlSerializer reads and writes through its public properties. Its
 * parameterless constructor supplies the values a missing or unreadable file falls back to: port
 * 110, a 10-minute check interval, no deletion after receiving, and empty strings.
 */
namespace KansokuMailRcv
{
	/// <summary>
	/// The POP3 account, the check interval in minutes and whether a taken mail is deleted.
	/// </summary>
	public class RcvSettingClass
	{
		private string m_PopServer;
		private int m_PopPort;
		private string m_PopUser;
		/// <summary>
		/// Holds the plain password in memory. Only the copy written to the file is encrypted.
		/// </summary>
		private string m_PopPass;
		private int m_CheckInterval;
		private bool m_AfterDelete;

		public RcvSettingClass()
		{
			m_PopServer = "";
			m_PopPort = 110;
			m_PopUser = "";
			m_PopPass = "";
			m_CheckInterval = 10;
			m_AfterDelete = false;
		}

		public string PopServer
		{
			get{return m_PopServer;}
			set{m_PopServer = value;}
		}
		public int PopPort
		{
			get{return m_PopPort;}
			set{m_PopPort = value;}
		}
		public string PopUser
		{
			get{return m_PopUser;}
			set{m_PopUser = value;}
		}
		public string PopPass
		{
			get{return m_PopPass;}
			set{m_PopPass = value;}
		}
		public int CheckInterval
		{
			get{return m_CheckInterval;}
			set{m_CheckInterval = value;}
		}
		public bool AfterDelete
		{
			get{return m_AfterDelete;}
			set{m_AfterDelete = value;}
		}
	}
}
