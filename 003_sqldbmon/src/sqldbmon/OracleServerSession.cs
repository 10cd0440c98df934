/*
 * Holds one monitored database login. Its identifiers, user, client details, login time and
 * success flag are fixed at construction, while the logout time can change. DateTime.MaxValue in
 * the logout time marks the session as still active, so IsActive turns false once SetLogoutTime
 * records a real time.
 */
using System;
using System.Runtime.InteropServices;

namespace sqldbmon {
    public class OracleServerSession {
        public OracleServerSession(int sessionID, int sid, int serial, string userName, string machine,
                                   string application, string program, string osUser, DateTime loginTime,
                                   [MarshalAs(UnmanagedType.U1)] bool
                                       successful) {
            this.m_SessionID = sessionID;
            this.m_Sid = sid;
            this.m_Serial = serial;
            this.m_Username = userName;
            this.m_Machine = machine;
            this.m_Application = application;
            this.m_Program = program;
            this.m_OsUser = osUser;
            this.m_LoginTime = loginTime;
            // MaxValue is the still-logged-in marker that IsActive compares against.
            this.m_LogoutTime = DateTime.MaxValue;
            this.m_Successful = successful;
        }

        public int GetSessionID() {
            return this.m_SessionID;
        }

        public int GetSid() {
            return this.m_Sid;
        }

        public int GetSerial() {
            return this.m_Serial;
        }

        public string GetUsername() {
            return this.m_Username;
        }

        public string GetMachine() {
            return this.m_Machine;
        }

        public string GetApplication() {
            return this.m_Application;
        }

        public string GetProgram() {
            return this.m_Program;
        }

        public string GetOsUser() {
            return this.m_OsUser;
        }

        public DateTime GetLoginTime() {
            return this.m_LoginTime;
        }

        public DateTime GetLogoutTime() {
            return this.m_LogoutTime;
        }

        /// <summary>
        /// Any value other than DateTime.MaxValue ends the session, and passing MaxValue makes it
        /// active again.
        /// </summary>
        public void SetLogoutTime(DateTime logoutTime) {
            this.m_LogoutTime = logoutTime;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsActive() {
            // Exact equality with the marker, so any real logout time, even one in the future,
            // counts as inactive.
            return (this.m_LogoutTime == DateTime.MaxValue);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSuccessful() {
            return this.m_Successful;
        }

        #region Fields
        private readonly int m_SessionID;
        private readonly int m_Sid;
        private readonly int m_Serial;
        private readonly string m_Username;
        private readonly string m_Machine;
        private readonly string m_Application;
        private readonly string m_Program;
        private readonly string m_OsUser;
        private readonly DateTime m_LoginTime;
        /// <summary>
        /// The only mutable field, written only by SetLogoutTime.
        /// </summary>
        private DateTime m_LogoutTime;
        private readonly bool m_Successful;
        #endregion
    }
}
