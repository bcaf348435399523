/*
 * Holds two boolean flags, TaskTray and Active, which are both false after construction and
 * exposed as read-write properties.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace KansokuMailRcv
{
	/// <summary>
	/// StartSettingClass の概要の説明です。
	/// </summary>
	public class StartSettingClass
	{
		private bool m_TaskTray;
		private bool m_Active;

		public StartSettingClass()
		{
			m_TaskTray = false;
			m_Active = false;
		}

		public bool TaskTray
		{
			get{return m_TaskTray;}
			set{m_TaskTray = value;}
		}
		public bool Active
		{
			get{return m_Active;}
			set{m_Active = value;}
		}
	}
}
