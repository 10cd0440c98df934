/*
 * Keeps a list that pairs each monitored session with its own FlatOutputControl and routes text to
 * it. One session ID may appear in several entries, one per login, but AddTextCtrl refuses a
 * second active entry. Entries are told apart by login time, and AddText feeds only the active
 * one. ActivateTextCtrl shows each control matching both ID and login time and hides all others,
 * so every control can share one host and fill it.
 */
using System;

using System.Collections.Generic;
using System.Windows.Forms;

namespace sqldbmon 
{
    /// <summary>
    /// Session ID, times and active state are read live from the session, so a later SetLogoutTime
    /// on it is seen here.
    /// </summary>
    public class TextControlMapItem 
    {
        public TextControlMapItem(OracleServerSession session, ISqlMonOutput outputCtrl) 
        {
            this.m_Session = session;
            this.m_OutputCtrl = outputCtrl;
        }

        public int GetSessionID() 
        {
            return this.m_Session.GetSessionID();
        }

        public DateTime GetLoginTime() 
        {
            return this.m_Session.GetLoginTime();
        }

        public DateTime GetLogoutTime() 
        {
            return this.m_Session.GetLogoutTime();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsActive() 
        {
            return this.m_Session.IsActive();
        }

        public ISqlMonOutput GetOutputCtrl() 
        {
            return this.m_OutputCtrl;
        }

        private readonly OracleServerSession m_Session;
        private readonly ISqlMonOutput m_OutputCtrl;
    }

    public class TextControlMap {
        public TextControlMap() {
            this.m_TextCtrlList = new List<TextControlMapItem>();
        }

        public void AddTextCtrl(OracleServerSession session, Control host,
                                DisplayControlAccessChangedDelegate notificationTarget) 
        {
            // An active entry with the same session ID makes this a no-op. Entries for logged-out
            // sessions with that ID do not block a new one.
            for (int index = 0; index < this.m_TextCtrlList.Count; index++) 
            {
                TextControlMapItem item = this.m_TextCtrlList[index];
                if ((item.GetSessionID() == session.GetSessionID()) && item.IsActive()) 
                {
                    return;
                }
            }
            // The new control starts hidden and docked to fill the host, and ActivateTextCtrl
            // makes it visible.
            FlatOutputControl instance = new FlatOutputControl();
            instance.Parent = host;
            instance.Visible = false;
            instance.Dock = DockStyle.Fill;
            // The new control has no delegate yet, so the combination yields just
            // notificationTarget.
            instance.DisplayAccessChanged = (DisplayControlAccessChangedDelegate)
                Delegate.Combine(instance.DisplayAccessChanged, notificationTarget);
            TextControlMapItem tcmi = new TextControlMapItem(session, instance);
            this.m_TextCtrlList.Add(tcmi);
        }

        public void RemoveTextCtrl(int sessionID) 
        {
            // Removes the first entry with this ID, active or not, detaching its control from the
            // host and disposing it.
            for (int index = 0; index < this.m_TextCtrlList.Count; index++) 
            {
                TextControlMapItem item = this.m_TextCtrlList[index];
                if (item.GetSessionID() == sessionID) 
                {
                    // The cast holds because AddTextCtrl is the only place that adds entries to
                    // the private list.
                    FlatOutputControl flatOutputControl = (FlatOutputControl) item.GetOutputCtrl();
                    flatOutputControl.Parent = null;
                    if (flatOutputControl != null) {
                        flatOutputControl.Dispose();
                    }
                    // Removing inside the loop is sound because the method returns right after.
                    this.m_TextCtrlList.RemoveAt(index);
                    return;
                }
            }
        }

        public void ActivateTextCtrl(int sessionID, DateTime loginTime) 
        {
            for (int index = 0; index < this.m_TextCtrlList.Count; index++) 
            {
                TextControlMapItem item = this.m_TextCtrlList[index];
                FlatOutputControl ctrl = (FlatOutputControl) item.GetOutputCtrl();
                if ((item.GetSessionID() == sessionID) && (item.GetLoginTime() == loginTime)) 
                {
                    ctrl.Visible = true;
                } else {
                    ctrl.Visible = false;
                }
            }
        }

        public void AddText(int sessionID, string text) 
        {
            ISqlMonOutput item = this.FindTextCtrl(sessionID);
            if (item != null) 
            {
                // Text for an unknown or logged-out session is dropped. Otherwise a line break
                // follows as a second append, with its own notification.
                item.AppendText(sessionID, text);
                item.AppendText(sessionID, Environment.NewLine);
            }
        }

        public int GetCtrlCount() 
        {
            return this.m_TextCtrlList.Count;
        }

        /// <summary>
        /// Matches on ID and login time whether or not the session has ended, so it also finds past
        /// logins.
        /// </summary>
        public ISqlMonOutput FindTextCtrl(int sessionID, DateTime loginTime) 
        {
            for (int index = 0; index < this.m_TextCtrlList.Count; index++) 
            {
                TextControlMapItem item = this.m_TextCtrlList[index];
                if ((item.GetSessionID() == sessionID) && (item.GetLoginTime() == loginTime)) 
                {
                    return item.GetOutputCtrl();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns only the active entry for this ID, or null if none.
        /// </summary>
        public ISqlMonOutput FindTextCtrl(int sessionID) 
        {
            for (int index = 0; index < this.m_TextCtrlList.Count; index++) 
            {
                TextControlMapItem item = this.m_TextCtrlList[index];
                if ((item.GetSessionID() == sessionID) && item.IsActive()) 
                {
                    return item.GetOutputCtrl();
                }
            }
            return null;
        }

        #region Fields

        private readonly List<TextControlMapItem> m_TextCtrlList;

        #endregion
    }
}
