/*
 * Holds one sender's settings as six plain string properties, each backed by its own private
 * field: a user name, mail address, mail password, data save folder, send date and processing
 * status. No property checks or converts its value, so null or empty strings are stored and
 * returned as given.
 */
using System;

namespace KansokuMailRcv
{
    public class UserSettingClass: System.ICloneable
    {
        private String m_SendID;
        private String m_SendAddress;
        private String m_SendPass;
        private String m_SaveFolder;
        private String m_SendDateTime;
        private String m_Status;

        #region プロパティ
        /// <summary>
        /// 送信元ユーザー名
        /// </summary>
        public string SendID
        {
            get { return m_SendID; }
            set { m_SendID = value; }
        }

        /// <summary>
        ///送信元メールアドレス
        /// </summary>
        public string SendAddress
        {
            get { return m_SendAddress; }
            set { m_SendAddress = value; }
        }

        /// <summary>
        /// 送信元メールパスワード
        /// </summary>
        public string SendPass
        {
            get { return m_SendPass; }
            set { m_SendPass = value; }
        }

        /// <summary>
        /// データ保存先
        /// </summary>
        public string SaveFolder
        {
            get { return m_SaveFolder; }
            set { m_SaveFolder = value; }
        }

        /// <summary>
        /// 送信日付
        /// </summary>
        public string SendDateTime
        {
            get { return m_SendDateTime; }
            set { m_SendDateTime = value; }
        }

        /// <summary>
        /// 処理状況
        /// </summary>
        public string Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }
        #endregion

        /// <summary>
        /// Shallow copy via MemberwiseClone; since every field is an immutable string, setting a
        /// property on the copy never changes the original, so the copy can be edited on its own.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
