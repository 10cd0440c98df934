/*
 * A Windows Forms control that shows one tab per monitored process and routes captured text, event
 * boundaries and session start and end notices to that tab's output control by process id.
 * RegisterProcess finds or creates a tab keyed by binary name and pid. It reuses the single
 * placeholder tab first, tracked by m_DefaultTabIndex, and attaches an output control wrapped in a
 * ProcessPageTag. The Dispatch methods look up the tab by pid and append styled text unless that
 * page is paused. The command methods act on the selected tab's output, and RemoveInactiveTabs
 * prunes tabs whose process is no longer active. The IPC layer is initialized in the constructor
 * and finalized by Dispose(true).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace sqldbmon
{
    public partial class SqlMonDisplayControl : UserControl
    {
        /// <summary>
        /// An 80-dash rule that DispatchEventStart writes in gray bold before each event.
        /// </summary>
        private static string m_EventSeparator = new string('-', 80);
        /// <summary>
        /// These fonts are static and shared by every instance. The separator and keyword fonts
        /// have identical settings, and the Unicode font is chosen only when an event sets
        /// has_unicode.
        /// </summary>
        private static Font m_SeparatorFont = new Font(
            "Courier New", 10.0F, FontStyle.Bold);
        private static Font m_KeywordFont = new Font(
            "Courier New", 10.0F, FontStyle.Bold);
        private static Font m_RegularFont = new Font(
            "Courier New", 10.0F, FontStyle.Regular);
        private static Font m_UnicodeFont = new Font(
            "Arial Unicode MS", 10.0F, FontStyle.Regular);

        private TabControl tbcHost;
        private TabPage pagDefault;
        private Panel pnlHost;
        private Container components;

        /// <summary>
        /// Index of the placeholder tab while it is still free for reuse, or -1 once a process has
        /// claimed it. RemoveInactiveTabs sets it back to 0 when it clears the placeholder.
        /// </summary>
        private int m_DefaultTabIndex;
        /// <summary>
        /// A single delegate invoked by NotifyDisplayAccessChange. Assigning through the property
        /// replaces any handler already stored rather than adding to it.
        /// </summary>
        private DisplayControlAccessChangedDelegate m_DisplayAccessChanged;

        public SqlMonDisplayControl()
        {
            // If InitializeComponent or smipc_initialize throws, the finally block disposes the
            // base control so child controls already created are released, and the exception still
            // propagates. Calling base.Dispose directly bypasses the override, so ReleaseResources
            // and smipc_finalize do not run after a failed construction.
            bool initSucceeded = false;
            try
            {
                InitializeComponent();
                // The IPC layer is set up only after the designer layout succeeds; ReleaseResources
                // makes the matching smipc_finalize call.
                global::Module1.smipc_initialize();
                m_DefaultTabIndex = 0;
                initSucceeded = true;
            }
            finally
            {
                if (initSucceeded == false)
                {
                    base.Dispose(true);
                }
            }
        }
        // The following will destruct managed and unmanaged resources:
        // * any managed component "container" that was created in InitializeComponents
        // * resources natively scoped within the methods of this class

        private void ReleaseResources()
        {
            // Called only from Dispose(true). It disposes the designer container if one exists,
            // then ends the IPC session opened in the constructor.
            if (!(components == null))
            {
                components.Dispose();
            }

            global::Module1.smipc_finalize();
        }
        // the Windows Forms Designer requires this method
        private void InitializeComponent()
        {
            this.tbcHost = new TabControl();
            this.pagDefault = new TabPage();
            this.pnlHost = new Panel();
            this.tbcHost.SuspendLayout();
            this.pagDefault.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbcHost
            // 
            this.tbcHost.Controls.Add(this.pagDefault);
            this.tbcHost.Dock = DockStyle.Fill;
            this.tbcHost.Location = new Point(0, 0);
            this.tbcHost.Name = "tbcHost";
            this.tbcHost.SelectedIndex = 0;
            this.tbcHost.Size = new Size(776, 327);
            this.tbcHost.TabIndex = 0;
            this.tbcHost.SelectedIndexChanged += new EventHandler(PageChangedHandler);
            // 
            // pagDefault
            // 
            this.pagDefault.BackColor = SystemColors.Window;
            this.pagDefault.Controls.Add(this.pnlHost);
            this.pagDefault.Location = new Point(4, 22);
            this.pagDefault.Name = "pagDefault";
            this.pagDefault.Size = new Size(768, 301);
            this.pagDefault.TabIndex = 0;
            this.pagDefault.Text = "<No Process>";
            // 
            // pnlHost
            // 
            this.pnlHost.BorderStyle = BorderStyle.Fixed3D;
            this.pnlHost.Dock = DockStyle.Fill;
            this.pnlHost.Location = new Point(0, 0);
            this.pnlHost.Name = "pnlHost";
            this.pnlHost.Size = new Size(768, 301);
            this.pnlHost.TabIndex = 0;
            // 
            // SqlMonDisplayControl
            // 
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tbcHost);
            this.Name = "SqlMonDisplayControl";
            this.Size = new Size(776, 327);
            this.tbcHost.ResumeLayout(false);
            this.pagDefault.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        //the Control member functions
        public void PerformResize(EventArgs e)
        {
            // Lets outside code run the protected resize handling, which raises Resize and relays
            // out the docked tab control.
            base.OnResize(e);
        }
        /// <summary>
        /// binary must point to a null-terminated UTF-16 string, and new string(char*) copies
        /// characters up to the terminator. Registering the same name and pid again only reselects
        /// its existing tab.
        /// </summary>
        public unsafe void RegisterProcess(char* binary, uint pid, sm_clienttype_e client_type)
        {
            // Make a copy of the incoming "file name" string:
            string binaryName = new string(binary);

            // Make sure the PnlHost is turned off, it will be a different tab control
            // that will be displayed.
            pnlHost.Visible = false;

            // Attempt to locate an existing <TabPage> object for this registration:

            TabPage hostPage = FindExistingTab(
                binaryName, (int)pid);
            // A new registration takes the free placeholder if there is one and otherwise appends
            // a fresh tab.
            if (hostPage == null)
            {
                // -1 means the placeholder already belongs to a process.
                int tabIndex = this.m_DefaultTabIndex;
                // If none exist, check to see if we can use the default tab:
                if (tabIndex == -1)
                {
                    // No default, a new tab will be created
                    hostPage = new TabPage();
                    this.tbcHost.TabPages.Add(hostPage);
                }
                else
                {
                    hostPage = tbcHost.TabPages[tabIndex];
                    // Claims the placeholder so the next new process gets a tab of its own.
                    this.m_DefaultTabIndex = -1;
                }

                UserControl pageControl;

                // Server clients get OraSrvOutputControl; every other client type gets
                // FlatOutputControl.
                if (client_type != sm_clienttype_e.clt_server)
                {
                    pageControl = new FlatOutputControl();
                }
                else
                {
                    pageControl = new OraSrvOutputControl();
                }
                pageControl.Parent = hostPage;
                pageControl.Dock = DockStyle.Fill;

                // Both page controls are cast to ISqlMonOutput. Chaining NotifyDisplayAccessChange
                // onto the page's delegate forwards access changes raised inside the page to this
                // control's subscriber.
                ISqlMonOutput outputControl = (ISqlMonOutput) pageControl;
                outputControl.DisplayAccessChanged = (DisplayControlAccessChangedDelegate) Delegate.Combine(outputControl.DisplayAccessChanged, new DisplayControlAccessChangedDelegate(NotifyDisplayAccessChange));

                // Now add the tag to it
                var pageTag = new ProcessPageTag(binaryName, (int) pid,
                    pageControl);

                // The title lowercases the name only. For example, "SQLPLUS.EXE" with pid 1234
                // becomes "sqlplus.exe (1234)".
                hostPage.Text = string.Format("{0} ({1})", binaryName.ToLower(), pid);
                hostPage.Tag = pageTag;
            }

            // Finally, make this the active tab
            this.tbcHost.SelectedTab = hostPage;
            // Selecting the tab raises PageChangedHandler only when the index actually changes, so
            // this call notifies even when the tab was already selected.
            this.NotifyDisplayAccessChange();
        }

        /// <summary>
        /// The tab is found by pid alone, and FindTabByPid returns the first tagged tab with that
        /// pid. Events for an unknown pid, or for a paused page, are dropped.
        /// </summary>
        public void DispatchCapturedEvent(string eventText,
            int pid, int token_type, int has_unicode, int session_id)
        {
            TabPage hostPage = this.FindTabByPid(pid);
            if (hostPage != null && hostPage.Tag != null)
            {
                var tag = (ProcessPageTag)hostPage.Tag;
                if (!tag.OutputPaused())
                {
                    Color eventColor;
                    Font eventFont;
                    // Token 0 is shown in blue with the bold keyword font. Token 1 is green and
                    // any other value is black, and both of these use the Unicode font when
                    // has_unicode is non-zero, otherwise the regular font. Keywords always use
                    // Courier even when flagged as Unicode.
                    switch (token_type)
                    {
                        case 0:
                            eventColor = Color.Blue;
                            eventFont = m_KeywordFont;
                            break;

                        case 1:
                            eventColor = Color.Green;
                            if (has_unicode != 0)
                            {
                                eventFont = m_UnicodeFont;
                            }
                            else
                            {
                                eventFont = m_RegularFont;
                            }
                            break;

                        default:
                            eventColor = Color.Black;
                            if (has_unicode != 0)
                            {
                                eventFont = m_UnicodeFont;
                            }
                            else
                            {
                                eventFont = m_RegularFont;
                            }
                            break;
                    }
                    // PerformAppendFormattedText repeats the pause check, so this call is a no-op
                    // if the page becomes paused in between.
                    this.PerformAppendFormattedText(session_id, tag, eventFont, eventColor,
                        eventText);
                    this.NotifyDisplayAccessChange();
                }
            }
        }

        /// <summary>
        /// Each event starts with a separator line on the pid's page, unless its output is paused.
        /// </summary>
        public void DispatchEventStart(int pid, int session_id)
        {
            // The separator is followed by a newline so the event text starts on its own line.
            TabPage hostPage = this.FindTabByPid(pid);
            if (hostPage != null && hostPage.Tag != null)
            {
                var tag = (ProcessPageTag)hostPage.Tag;
                if (!tag.OutputPaused())
                {
                    this.PerformAppendFormattedText(session_id, tag, m_SeparatorFont, Color.Gray, m_EventSeparator);
                    this.PerformAppendText(session_id, tag, System.Environment.NewLine);
                    this.NotifyDisplayAccessChange();
                }
            }
        }

        /// <summary>
        /// Two newlines end the current line and leave one blank line before the next event's
        /// separator.
        /// </summary>
        public void DispatchEventEnd(int pid, int session_id)
        {
            TabPage hostPage = this.FindTabByPid(pid);
            if (hostPage != null && hostPage.Tag != null)
            {
                var tag = (ProcessPageTag)hostPage.Tag;
                if (!tag.OutputPaused())
                {
                    this.PerformAppendText(session_id, tag, System.Environment.NewLine);
                    this.PerformAppendText(session_id, tag, System.Environment.NewLine);
                    this.NotifyDisplayAccessChange();
                }
            }
        }

        /// <summary>
        /// Unlike the text dispatchers, session registration ignores the pause state, so sessions
        /// stay tracked while output is paused.
        /// </summary>
        public unsafe void DispatchSessionStart(int pid, exch_server_login_t* login_info)
        {
            TabPage hostPage = this.FindTabByPid(pid);
            if (hostPage != null && hostPage.Tag != null)
            {
                var tag = (ProcessPageTag)hostPage.Tag;
                this.PerformAppendSession(tag, login_info);
                this.NotifyDisplayAccessChange();
            }
        }

        /// <summary>
        /// Session deactivation also ignores the pause state, matching DispatchSessionStart.
        /// </summary>
        public unsafe void DispatchSessionEnd(int pid, exch_logout_t* logout_info)
        {
            TabPage hostPage = this.FindTabByPid(pid);
            if (hostPage != null && hostPage.Tag != null)
            {
                var tag = (ProcessPageTag)hostPage.Tag;
                this.PerformDeactivateSession(tag, logout_info);
                this.NotifyDisplayAccessChange();
            }
        }

        /// <summary>
        /// Returns the whole text of the page for pid, or an empty string when no tagged tab has
        /// that pid.
        /// </summary>
        public string GetOutputText(int pid)
        {
            TabPage hostPage = this.FindTabByPid(pid);
            if (hostPage != null && hostPage.Tag != null)
            {
                var pageTag = (ProcessPageTag)hostPage.Tag;
                if (pageTag == null)
                {
                    return String.Empty;
                }
                return ((ISqlMonOutput) pageTag.GetUserControl()).GetOutputText();
            }
            return String.Empty;
        }

        /// <summary>
        /// Holds one subscriber. Callers that need several handlers must combine them before
        /// assigning.
        /// </summary>
        public DisplayControlAccessChangedDelegate DisplayAccessChanged
        {
            get
            {
                return m_DisplayAccessChanged;
            }
            set
            {
                m_DisplayAccessChanged = value;
            }
        }
        /// <summary>
        /// Matches pid exactly and the binary name case-insensitively. For example, "App.EXE" with
        /// pid 7 finds a tab registered as "app.exe" with pid 7. Untagged tabs such as the free
        /// placeholder are skipped.
        /// </summary>
        private TabPage FindExistingTab(string binaryName, int pid)
        {
            for (int i = 0; (i < tbcHost.TabCount); i = (i + 1))
            {
                TabPage tabPg = this.tbcHost.TabPages[i];
                if (tabPg.Tag != null)
                {
                    var tag = (ProcessPageTag)tabPg.Tag;
                    if ((tag.GetPid() == pid) &&
                        (String.Compare(tag.GetBinaryName(), binaryName, true) == 0))
                    {
                        return tabPg;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first tagged tab whose pid matches, ignoring the binary name, or null.
        /// </summary>
        private TabPage FindTabByPid(int pid)
        {
            for (int i = 0; (i < tbcHost.TabCount); i = (i + 1))
            {
                TabPage tabPg = this.tbcHost.TabPages[i];
                if ((tabPg.Tag != null) &&
                    (((ProcessPageTag)tabPg.Tag).GetPid() == pid))
                {
                    return tabPg;
                }
            }
            return null;
        }
        /// <summary>
        /// The delegate is read once into a local, so the null check and the call see the same
        /// value.
        /// </summary>
        private void NotifyDisplayAccessChange()
        {
            DisplayControlAccessChangedDelegate dispAccessChanged = this.DisplayAccessChanged;
            if (dispAccessChanged != null)
            {
                dispAccessChanged();
            }
        }
        /// <summary>
        /// Writes only when the page is not paused, so every text path through here respects the
        /// pause toggle.
        /// </summary>
        private void PerformAppendFormattedText(int session_id, ProcessPageTag tag, Font font, Color color, string text)
        {
            if (!tag.OutputPaused())
            {
                ((ISqlMonOutput) tag.GetUserControl()).AppendFormattedText(session_id, font, color, text);
            }
        }
        /// <summary>
        /// Plain-text counterpart of PerformAppendFormattedText, with the same pause check.
        /// </summary>
        private void PerformAppendText(int session_id, ProcessPageTag tag, string text)
        {
            if (!tag.OutputPaused())
            {
                ((ISqlMonOutput) tag.GetUserControl()).AppendText(session_id, text);
            }
        }
        /// <summary>
        /// Forwards the raw native pointer to the page control, which must finish using it before
        /// the call returns if the caller frees it.
        /// </summary>
        private unsafe void PerformAppendSession(ProcessPageTag tag, exch_server_login_t* login_info)
        {
            ((ISqlMonOutput) tag.GetUserControl()).RegisterSession(login_info);
        }
        private unsafe void PerformDeactivateSession(ProcessPageTag tag, exch_logout_t* logout_info)
        {
            ((ISqlMonOutput) tag.GetUserControl()).DeactivateSession(logout_info);
        }
        //the Control member functions
        public void ClearOutput()
        {
            // Nothing happens without a selected process tab. The output is cleared only if the
            // user answers Yes.
            var pageTag = this.GetActivePageTag();
            if (pageTag != null)
            {
                DialogResult result = MessageBox.Show(
                    String.Format("Are you sure you want to clear the output for process {0} ({1})?",
                        pageTag.GetBinaryName(), pageTag.GetPid()),
                    "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    ((ISqlMonOutput) pageTag.GetUserControl()).ClearOutput();
                }
            }
        }
        /// <summary>
        /// The dialog is created before the tag check, so the using block also disposes it on the
        /// early return. The suggested name is "{binary}_{pid}.txt"; for example, "app.exe" with
        /// pid 42 gives "app.exe_42.txt". An InitialDirectory of "." resolves against the current
        /// working directory.
        /// </summary>
        public void SaveOutput()
        {
            ProcessPageTag tag;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                tag = this.GetActivePageTag();
                if (tag == null)
                {
                    return;
                }
                dlg.CheckPathExists = true;
                dlg.ValidateNames = true;
                dlg.FileName = String.Format("{0}_{1}.txt",
                    tag.GetBinaryName(), tag.GetPid());
                dlg.DefaultExt = "txt";
                dlg.InitialDirectory = ".";
                dlg.Filter = "Text Files (*.txt)|*.txt|All Files|*.*";
                DialogResult result = dlg.ShowDialog(this);
                if (result != DialogResult.OK)
                {
                    return;
                }
                ((ISqlMonOutput) tag.GetUserControl()).SaveOutput(dlg.FileName);
            }
        }
        /// <summary>
        /// Does nothing when the selected tab has no process.
        /// </summary>
        public void CopyToClipboard()
        {
            var pageTag = this.GetActivePageTag();
            if (pageTag != null)
            {
                ((ISqlMonOutput) pageTag.GetUserControl()).CopyToClipboard();
            }
        }
        /// <summary>
        /// Delegates the search to the selected page's output control, or does nothing without a
        /// process tab.
        /// </summary>
        public void SearchInOutput()
        {
            var pageTag = this.GetActivePageTag();
            if (pageTag != null)
            {
                ((ISqlMonOutput) pageTag.GetUserControl()).SearchInOutput();
            }
        }
        /// <summary>
        /// Flips the selected page's pause state and notifies so listeners can refresh any pause
        /// indicator.
        /// </summary>
        public void ToggleOutput()
        {
            var pageTag = this.GetActivePageTag();
            if (pageTag != null)
            {
                pageTag.ToggleOutput();
                this.NotifyDisplayAccessChange();
            }
        }
        /// <summary>
        /// Returns null both when nothing is selected and when the selected tab is the untagged
        /// placeholder.
        /// </summary>
        public TabPage GetActivePage()
        {
            TabPage activePage = this.tbcHost.SelectedTab;
            if ((activePage != null) && (activePage.Tag != null))
            {
                return activePage;
            }
            return null;
        }
        public ProcessPageTag GetActivePageTag()
        {
            TabPage activePage = this.GetActivePage();
            if (activePage == null)
            {
                return null;
            }
            return (ProcessPageTag) activePage.Tag;
        }
        /// <summary>
        /// Reports true when no process tab is selected, so callers treat "no page" the same as "no
        /// output".
        /// </summary>
        public bool IsEmpty()
        {
            var pageTag = this.GetActivePageTag();
            if (pageTag == null)
            {
                return true;
            }
            return ((ISqlMonOutput) pageTag.GetUserControl()).IsEmpty();
        }
        /// <summary>
        /// False without a selected process tab; otherwise the page control reports whether it has
        /// a selection.
        /// </summary>
        public bool HasSelected()
        {
            var pageTag = this.GetActivePageTag();
            if (pageTag == null)
            {
                return false;
            }
            return ((ISqlMonOutput) pageTag.GetUserControl()).HasSelected();
        }
        /// <summary>
        /// False when no process tab is selected.
        /// </summary>
        public bool OutputPaused()
        {
            var pageTag = this.GetActivePageTag();
            if (pageTag == null)
            {
                return false;
            }
            return pageTag.OutputPaused();
        }
        /// <summary>
        /// With more than one tab the result is true without inspecting tags, because new tabs are
        /// always tagged. A single tab counts only if it is tagged, so a lone placeholder gives
        /// false.
        /// </summary>
        public bool HasProcessTabs()
        {
            if (this.tbcHost.TabCount == 0)
            {
                return false;
            }
            if (this.tbcHost.TabCount > 1)
            {
                return true;
            }
            return this.tbcHost.TabPages[0].Tag != null;
        }
        /// <summary>
        /// proclist must point to count consecutive entries. The loop walks from the last tab down
        /// to index 1, so removing a tab never shifts a tab not yet visited. Tab 0 is handled
        /// afterward because, as the placeholder, it is reset rather than removed.
        /// </summary>
        public unsafe void RemoveInactiveTabs(sm_procentry_t* proclist, int count)
        {
            int tabNo;

            using (Hourglass hourglass = new Hourglass(this))
            {

                // Only proceed if a least one page exists:
                if (this.tbcHost.TabCount == 0)
                {
                    return;
                }

                // First, remove any tab that is not another process
                for (tabNo = this.tbcHost.TabCount - 1; (tabNo > 0); tabNo = (tabNo - 1))
                {
                    TabPage tabPg = this.tbcHost.TabPages[tabNo];
                    // Untagged tabs past index 0 are removed without a Dispose call.
                    if (tabPg.Tag == null)
                    {
                        // Drop the non-process/empty page tab:
                        tbcHost.TabPages.Remove(tabPg);
                        continue;
                    }
                    // Lookup the processes PID in the list:
                    int pid = ((ProcessPageTag)tabPg.Tag).GetPid();
                    bool stillActive = false;
                    // Linear scan, so a tab survives only if some entry has its pid and a non-zero
                    // active flag. If count is 0, no tab survives.
                    for (int listNo = 0; (listNo < count); listNo = (listNo + 1))
                    {
                        sm_procentry_t* entry = proclist + listNo;
                        if (pid == entry->pid && entry->active != 0)
                        {
                            // Entry still active, keep it
                            stillActive = true;
                            break;
                        }
                    }
                    if (stillActive)
                    {
                        continue;
                    }
                    // The IPC connection is closed before the tab is removed. Disposing the tab
                    // also disposes the output control docked inside it.
                    global::Module1.smipc_close_connection((uint)pid);
                    // Entry not found or entry is not active
                    tbcHost.TabPages.Remove(tabPg);
                    tabPg.Dispose();
                }

                {
                    // Now, try and find the non-process tab (it may have been removed earlier
                    TabPage pageZero = this.tbcHost.TabPages[0];
                    var tag = (ProcessPageTag)pageZero.Tag;
                    if (tag != null)
                    {
                        // Search for this entry in the list:
                        int pid = tag.GetPid();
                        bool stillActive = false;
                        for (int listNo2 = 0; (listNo2 < count); listNo2 = (listNo2 + 1))
                        {
                            sm_procentry_t* entry = proclist + listNo2;
                            if (pid == entry->pid && entry->active != 0)
                            {
                                // Entry still active, do nothing
                                stillActive = true;
                                break;
                            }
                        }
                        if (!stillActive)
                        {
                            global::Module1.smipc_close_connection((uint)pid);
                            // Not found, remove it:
                            UserControl hostControl = tag.GetUserControl();
                            // The page stays in place, but its output control is detached and
                            // disposed and the placeholder panel is shown again. Resetting
                            // m_DefaultTabIndex to 0 lets the next RegisterProcess reuse this
                            // page.
                            if (hostControl != null)
                            {
                                hostControl.Parent = null;
                                hostControl.Dispose();
                            }
                            this.pnlHost.Visible = true;

                            // Finally, clear the tab properties
                            pageZero.Tag = null;
                            pageZero.Text = "<No process>";
                            this.m_DefaultTabIndex = 0;
                        }
                    }
                    // Notifies unconditionally, even if no tab was removed.
                    this.NotifyDisplayAccessChange();
                }

            }
        }
        /// <summary>
        /// Fires on every tab selection change so listeners can re-query state for the newly active
        /// page.
        /// </summary>
        private void PageChangedHandler(object sender, EventArgs e)
        {
            this.NotifyDisplayAccessChange();
        }
        /// <summary>
        /// On explicit disposal, the finally block disposes the base control even if
        /// ReleaseResources throws. On the finalizer path, ReleaseResources is skipped, so
        /// smipc_finalize runs only through Dispose(true).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
