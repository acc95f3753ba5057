/*
 * PrivilegedUser is a serializable record of a privileged account: name, password, email, role,
 * creation and last activity dates, lockout flag and comment. The constructors fill only name,
 * password, email and role, plus the comment in the five-argument form. The dates and the lockout
 * flag stay at their defaults until a caller sets them through the properties. The class only
 * holds values and checks none of them.
 */
namespace CYLEDEX
{
    using System;

    using System.Runtime.Serialization;

    [
    DataContract
    ]
    public class PrivilegedUser : IPrivilegedUser
    {
        private string m_szName;
        private string m_szPassword;
        private string m_szEmail;
        private ConnectionRole m_Role;
        private DateTime m_CreationDate;
        private DateTime m_LastActivityDate;
        private bool m_isLockedOut;
        private string m_szComment;

        /// <summary>
        /// Leaves every field at its default: strings are null, both dates are DateTime.MinValue,
        /// Role is its zero value and IsLockedOut is false.
        /// </summary>
        public PrivilegedUser()
        {
        }

        /// <summary>
        /// Comment stays null here; use the five-argument overload to set it.
        /// </summary>
        public PrivilegedUser(string strName, string strPassword, string strEmail, ConnectionRole role)
        {
            m_szName = strName;
            m_szPassword = strPassword;
            m_szEmail = strEmail;
            m_Role = role;
        }

        public PrivilegedUser(string strName, string strPassword, string strEmail, ConnectionRole role, string strComment)
        {
            m_szName = strName;
            m_szPassword = strPassword;
            m_szEmail = strEmail;
            m_Role = role;
            m_szComment = strComment;
        }

        #region IPrivilegedUser Members

        [DataMember]
        public string Name
        {
            get
            {
                return (m_szName);
            }
            set
            {
                m_szName = value;
            }
        }

        /// <summary>
        /// Holds and serializes the password exactly as given; nothing in this class encodes or
        /// checks it.
        /// </summary>
        [DataMember]
        public string Password
        {
            get
            {
                return (m_szPassword);
            }
            set
            {
                m_szPassword = value;
            }
        }

        [DataMember]
        public string Email
        {
            get
            {
                return (m_szEmail);
            }
            set
            {
                m_szEmail = value;
            }
        }

        [DataMember]
        public ConnectionRole Role
        {
            get
            {
                return (m_Role);
            }
            set
            {
                m_Role = value;
            }
        }

        /// <summary>
        /// No constructor sets this, so it reads DateTime.MinValue until a caller assigns it.
        /// </summary>
        [DataMember]
        public DateTime CreationDate
        {
            get
            {
                return (m_CreationDate);
            }
            set
            {
                m_CreationDate = value;
            }
        }

        [DataMember]
        public DateTime LastActivityDate
        {
            get
            {
                return (m_LastActivityDate);
            }
            set
            {
                m_LastActivityDate = value;
            }
        }

        [DataMember]
        public bool IsLockedOut
        {
            get
            {
                return (m_isLockedOut);
            }
            set
            {
                m_isLockedOut = value;
            }
        }

        [DataMember]
        public string Comment
        {
            get
            {
                return (m_szComment);
            }
            set
            {
                m_szComment = value;
            }
        }

        #endregion
    }
}
