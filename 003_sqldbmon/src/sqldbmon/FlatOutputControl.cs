/*
 * Shows one session's monitored SQL output in a read-only rich text box, with a find bar docked
 * below it. Output is appended, styled, cleared, copied or saved through the public methods. Each
 * of these changes reaches NotifyDisplayAccessChange, which refreshes the Next/Prev links and then
 * calls the DisplayAccessChanged delegate so the host can update its own commands. Search keeps a
 * range in m_SearchStartPos and m_SearchEndPos plus a direction flag. Caret moves, direction
 * switches, hits and misses each adjust that range, so the next Find continues from the last
 * match, or wraps to the whole text after a miss.
 */
using System;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace sqldbmon {
    public class FlatOutputControl : UserControl, ISqlMonOutput {
        public FlatOutputControl() {
            // If InitializeComponent or the range setup throws, the finally block disposes the
            // partly built control before the exception leaves the constructor.
            bool initialized = false;
            try {
                this.InitializeComponent();
                this.m_MatchFailed = false;
                // m_Reverse starts false, so this changes nothing. The forced reset then sets the
                // range to the whole, still empty, text: start 0, end 0.
                this.SetReverse(false);
                this.ResetSearchStartPoint(true);
                initialized = true;
            } finally {
                if (!initialized) {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents() {
            if (this.components != null) {
                this.components.Dispose();
            }
        }
        #region InitializeComponent()
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(FlatOutputControl));
            this.pnlTextBoxHost = new System.Windows.Forms.Panel();
            this.pnlHost = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.txtSQL = new System.Windows.Forms.RichTextBox();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.pnlDebug = new System.Windows.Forms.Panel();
            this.lblDebug = new System.Windows.Forms.Label();
            this.chkIncremental = new System.Windows.Forms.CheckBox();
            this.chkMatchWholeWord = new System.Windows.Forms.CheckBox();
            this.chkMatchCase = new System.Windows.Forms.CheckBox();
            this.lblPrev = new System.Windows.Forms.LinkLabel();
            this.lblNext = new System.Windows.Forms.LinkLabel();
            this.lblFind = new System.Windows.Forms.Label();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlTextBoxHost.SuspendLayout();
            this.pnlHost.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            this.pnlDebug.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTextBoxHost
            // 
            this.pnlTextBoxHost.Controls.Add(this.pnlHost);
            this.pnlTextBoxHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTextBoxHost.Location = new System.Drawing.Point(0, 0);
            this.pnlTextBoxHost.Name = "pnlTextBoxHost";
            this.pnlTextBoxHost.Size = new System.Drawing.Size(877, 402);
            this.pnlTextBoxHost.TabIndex = 3;
            // 
            // pnlHost
            // 
            this.pnlHost.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlHost.Controls.Add(this.panel2);
            this.pnlHost.Controls.Add(this.pnlSearch);
            this.pnlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHost.Location = new System.Drawing.Point(0, 0);
            this.pnlHost.Name = "pnlHost";
            this.pnlHost.Size = new System.Drawing.Size(877, 402);
            this.pnlHost.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.txtSQL);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(873, 372);
            this.panel2.TabIndex = 5;
            // 
            // txtSQL
            // 
            this.txtSQL.BackColor = System.Drawing.SystemColors.Window;
            this.txtSQL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSQL.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular,
                                                       System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSQL.HideSelection = false;
            this.txtSQL.Location = new System.Drawing.Point(0, 0);
            this.txtSQL.Name = "txtSQL";
            this.txtSQL.ReadOnly = true;
            this.txtSQL.Size = new System.Drawing.Size(873, 372);
            this.txtSQL.TabIndex = 4;
            this.txtSQL.Text = "";
            this.txtSQL.WordWrap = false;
            this.txtSQL.SelectionChanged += new System.EventHandler(this.OutputSelectionChangedHandler);
            this.txtSQL.TextChanged += new System.EventHandler(this.OutputTextChangedHandler);
            // 
            // pnlSearch
            // 
            this.pnlSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSearch.Controls.Add(this.pnlDebug);
            this.pnlSearch.Controls.Add(this.chkIncremental);
            this.pnlSearch.Controls.Add(this.chkMatchWholeWord);
            this.pnlSearch.Controls.Add(this.chkMatchCase);
            this.pnlSearch.Controls.Add(this.lblPrev);
            this.pnlSearch.Controls.Add(this.lblNext);
            this.pnlSearch.Controls.Add(this.lblFind);
            this.pnlSearch.Controls.Add(this.txtFind);
            this.pnlSearch.Controls.Add(this.panel1);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSearch.Location = new System.Drawing.Point(0, 372);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(873, 26);
            this.pnlSearch.TabIndex = 4;
            this.pnlSearch.Visible = false;
            // 
            // pnlDebug
            // 
            this.pnlDebug.Controls.Add(this.lblDebug);
            this.pnlDebug.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlDebug.Location = new System.Drawing.Point(760, 0);
            this.pnlDebug.Name = "pnlDebug";
            this.pnlDebug.Size = new System.Drawing.Size(111, 24);
            this.pnlDebug.TabIndex = 8;
            this.pnlDebug.Visible = false;
            // 
            // lblDebug
            // 
            this.lblDebug.AutoSize = true;
            this.lblDebug.Location = new System.Drawing.Point(3, 5);
            this.lblDebug.Name = "lblDebug";
            this.lblDebug.Size = new System.Drawing.Size(31, 13);
            this.lblDebug.TabIndex = 0;
            this.lblDebug.Text = "0:0:0";
            // 
            // chkIncremental
            // 
            this.chkIncremental.AutoSize = true;
            this.chkIncremental.Checked = true;
            this.chkIncremental.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncremental.Location = new System.Drawing.Point(579, 5);
            this.chkIncremental.Name = "chkIncremental";
            this.chkIncremental.Size = new System.Drawing.Size(81, 17);
            this.chkIncremental.TabIndex = 7;
            this.chkIncremental.Text = "&Incremental";
            this.chkIncremental.UseVisualStyleBackColor = true;
            // 
            // chkMatchWholeWord
            // 
            this.chkMatchWholeWord.AutoSize = true;
            this.chkMatchWholeWord.Location = new System.Drawing.Point(479, 5);
            this.chkMatchWholeWord.Name = "chkMatchWholeWord";
            this.chkMatchWholeWord.Size = new System.Drawing.Size(86, 17);
            this.chkMatchWholeWord.TabIndex = 6;
            this.chkMatchWholeWord.Text = "&Whole Word";
            this.chkMatchWholeWord.UseVisualStyleBackColor = true;
            // 
            // chkMatchCase
            // 
            this.chkMatchCase.AutoSize = true;
            this.chkMatchCase.Location = new System.Drawing.Point(382, 5);
            this.chkMatchCase.Name = "chkMatchCase";
            this.chkMatchCase.Size = new System.Drawing.Size(83, 17);
            this.chkMatchCase.TabIndex = 5;
            this.chkMatchCase.Text = "Match &Case";
            this.chkMatchCase.UseVisualStyleBackColor = true;
            // 
            // lblPrev
            // 
            this.lblPrev.AutoSize = true;
            this.lblPrev.Location = new System.Drawing.Point(337, 5);
            this.lblPrev.Name = "lblPrev";
            this.lblPrev.Size = new System.Drawing.Size(29, 13);
            this.lblPrev.TabIndex = 4;
            this.lblPrev.TabStop = true;
            this.lblPrev.Text = "&Prev";
            this.lblPrev.DoubleClick += new System.EventHandler(this.FindPrevHandler);
            this.lblPrev.Click += new System.EventHandler(this.FindPrevHandler);
            // 
            // lblNext
            // 
            this.lblNext.AutoSize = true;
            this.lblNext.Location = new System.Drawing.Point(298, 5);
            this.lblNext.Name = "lblNext";
            this.lblNext.Size = new System.Drawing.Size(29, 13);
            this.lblNext.TabIndex = 3;
            this.lblNext.TabStop = true;
            this.lblNext.Text = "&Next";
            this.lblNext.DoubleClick += new System.EventHandler(this.FindNextHandler);
            this.lblNext.Click += new System.EventHandler(this.FindNextHandler);
            // 
            // lblFind
            // 
            this.lblFind.AutoSize = true;
            this.lblFind.Location = new System.Drawing.Point(26, 5);
            this.lblFind.Name = "lblFind";
            this.lblFind.Size = new System.Drawing.Size(30, 13);
            this.lblFind.TabIndex = 2;
            this.lblFind.Text = "&Find:";
            // 
            // txtFind
            // 
            this.txtFind.Location = new System.Drawing.Point(66, 2);
            this.txtFind.Name = "txtFind";
            this.txtFind.Size = new System.Drawing.Size(217, 20);
            this.txtFind.TabIndex = 1;
            this.txtFind.TextChanged += new System.EventHandler(this.FindTextChangedHandler);
            this.txtFind.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SearchEntryKeyPressHandler);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(24, 24);
            this.panel1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(4, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.CloseSearchPaneHandler);
            // 
            // FlatOutputControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlTextBoxHost);
            this.Name = "FlatOutputControl";
            this.Size = new System.Drawing.Size(877, 402);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SearchEntryKeyPressHandler);
            this.pnlTextBoxHost.ResumeLayout(false);
            this.pnlHost.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            this.pnlDebug.ResumeLayout(false);
            this.pnlDebug.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The links are refreshed before the delegate runs, so handlers see links that already
        /// match the new text. The delegate is optional and is skipped when null.
        /// </summary>
        private void NotifyDisplayAccessChange() {
            this.SetSearchAccess();
            if (this.DisplayAccessChanged != null) {
                this.DisplayAccessChanged();
            }
        }

        public void AppendText(int sessionID, string text) {
            // Appending also raises TextChanged, whose handler notifies again, so subscribers can
            // be called more than once per append.
            this.txtSQL.AppendText(text);
            this.NotifyDisplayAccessChange();
        }

        /// <summary>
        /// The text is inserted at the end and then selected to set its colour and font, so the
        /// styling applies only to the inserted text, not to earlier output (styling an empty
        /// selection before inserting is lost under Mono). If the user has moved the selection,
        /// this still appends at the end, and the caret is left there.
        /// </summary>
        public void AppendFormattedText(int sessionID, Font font, Color color, string text) {
            int start = this.txtSQL.Text.Length;
            this.txtSQL.SelectionStart = start;
            this.txtSQL.SelectedText = text;
            // The inserted length comes from the text length after insertion. With 10 characters
            // before and a 5-character insert, this selects 10 to 15.
            this.txtSQL.Select(start, this.txtSQL.Text.Length - start);
            this.txtSQL.SelectionColor = color;
            this.txtSQL.SelectionFont = font;
            this.txtSQL.Select(this.txtSQL.Text.Length, 0);
            this.NotifyDisplayAccessChange();
        }

        public void ClearOutput() {
            this.txtSQL.Clear();
            this.NotifyDisplayAccessChange();
        }

        /// <summary>
        /// Puts the selected text on the clipboard, or all of it when nothing is selected.
        /// </summary>
        public void CopyToClipboard() {
            Clipboard.SetText(this.HasSelected() ? this.txtSQL.SelectedText : this.txtSQL.Text);
        }

        public unsafe void RegisterSession(exch_server_login_t* login_info) {
        }

        public unsafe void DeactivateSession(exch_logout_t* logout_info) {
        }

        public string GetOutputText() {
            return this.txtSQL.Text;
        }

        public void SaveOutput(string fileName) {
            try {
                using StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8);
                // RichTextBox keeps line breaks as a bare \n, so they are widened to the platform
                // newline before writing. The file is overwritten, and this UTF-8 StreamWriter
                // writes a byte order mark.
                string text = this.txtSQL.Text.Replace("\n", Environment.NewLine);
                writer.Write(text);
            } catch (Exception exc) {
                MessageBox.Show(exc.Message, "Error saving file", MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
            }
        }

        public void SearchInOutput() {
            // The bar is opened only when hidden, so calling again keeps the typed term. Clearing
            // a non-empty box fires FindTextChangedHandler, which for empty text disables
            // Next/Prev and runs no search.
            if (!this.pnlSearch.Visible) {
                this.pnlSearch.Visible = true;
                this.txtFind.Clear();
                this.txtFind.Focus();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEmpty() {
            return !(this.txtSQL.TextLength > 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasSelected() {
            return (this.txtSQL.SelectionLength > 0);
        }

        public virtual DisplayControlAccessChangedDelegate DisplayAccessChanged {
            get { return this.m_DisplayAccessChanged; }
            set { this.m_DisplayAccessChanged = value; }
        }

        private void SetSearchAccess() {
            // Next/Prev are enabled only when there is both a search term and output to search.
            bool canSearch = (!string.IsNullOrEmpty(this.txtFind.Text) && !string.IsNullOrEmpty(this.txtSQL.Text));
            this.lblNext.Enabled = canSearch;
            this.lblPrev.Enabled = canSearch;
        }

        private void ShowNotFoundMessage() {
            // Clears the selection, tints the find box salmon when a term is present, and
            // force-resets the range to the whole text. The next search therefore wraps around
            // instead of failing again at the same point.
            this.txtSQL.DeselectAll();
            this.txtFind.BackColor = ((this.txtFind.Text.Length > 0) ? Color.Salmon : SystemColors.Window);
            this.ResetSearchStartPoint(true);
        }

        private void PrintPositions(int start, int end) {
            // Writes selection start, range start, range end, text length and direction into
            // lblDebug, whose panel is created hidden.
            this.lblDebug.Text = string.Format("{0}:{1}:{2}:{3}-{4}", new object[]
                                                                          {
                                                                              this.txtSQL.SelectionStart, start, end,
                                                                              this.txtSQL.Text.Length, this.m_Reverse
                                                                          });
        }

        /// <summary>
        /// When the direction flips, going backwards searches from 0 up to the start of the current
        /// selection, and going forwards searches from just after it. After a miss the whole text
        /// is searched instead. Example: with a 4-character match selected at 20, reverse gives 0
        /// to 20 and forward gives 24 to the end.
        /// </summary>
        private void PerformDirectionChange() {
            if (this.m_Reverse) {
                this.m_SearchStartPos = 0;
                this.m_SearchEndPos = (this.m_MatchFailed ? this.txtSQL.Text.Length : this.txtSQL.SelectionStart);
            } else {
                this.m_SearchEndPos = this.txtSQL.Text.Length;
                this.m_SearchStartPos = (this.m_MatchFailed ? 0 : (this.txtSQL.SelectionLength +
                                                                   this.txtSQL.SelectionStart));
            }
        }

        private void SetReverse([MarshalAs(UnmanagedType.U1)] bool newReverse) {
            bool oldReverse = this.m_Reverse;
            this.m_Reverse = newReverse;
            // Only an actual flip recomputes the range, so repeated clicks in one direction keep
            // the range that PerformSearch advanced.
            if (newReverse != oldReverse) {
                this.PerformDirectionChange();
            }
        }

        /// <summary>
        /// Anchors the range at the caret unless forced, or unless the caret sits at the edge the
        /// search would start from; then the whole text is covered. Example: forward with the caret
        /// at 100 of 100 characters gives 0 to 100, a wrap to the top, while the caret at 30 gives
        /// 30 to 100.
        /// </summary>
        private void ResetSearchStartPoint([MarshalAs(UnmanagedType.U1)] bool force) {
            if (this.m_Reverse) {
                this.m_SearchEndPos = ((this.txtSQL.SelectionStart != 0) && !force)
                                          ? this.txtSQL.SelectionStart
                                          : this.txtSQL.Text.Length;
                this.m_SearchStartPos = 0;
            } else {
                this.m_SearchStartPos = ((this.txtSQL.SelectionStart != this.txtSQL.Text.Length) && !force)
                                            ? this.txtSQL.SelectionStart
                                            : 0;
                this.m_SearchEndPos = this.txtSQL.Text.Length;
            }
            this.PrintPositions(this.m_SearchStartPos, this.m_SearchEndPos);
        }

        private void PerformSearch([MarshalAs(UnmanagedType.U1)] bool initiatedByIncremental) {
            RichTextBoxFinds options = RichTextBoxFinds.None;
            this.txtFind.BackColor = SystemColors.Window;
            if (this.txtFind.Text.Length == 0) {
                return;
            }
            if (this.chkMatchWholeWord.Checked) {
                options = RichTextBoxFinds.WholeWord;
            }
            if (this.chkMatchCase.Checked) {
                options |= RichTextBoxFinds.MatchCase;
            }
            if (this.m_Reverse) {
                options |= RichTextBoxFinds.Reverse;
            } else {
                // Forward searches always run to the current end, because output may have grown
                // since the range was set.
                this.m_SearchEndPos = this.txtSQL.Text.Length;
            }
            // Find returns the match index or -1, applying the WholeWord, MatchCase and Reverse
            // flags built above.
            int matchStart = this.txtSQL.Find(this.txtFind.Text, this.m_SearchStartPos, this.m_SearchEndPos, options);
            if (matchStart != -1) {
                this.m_MatchFailed = false;
                // Selecting the match raises SelectionChanged, which moves a range edge to the
                // match start. The branch below then sets the final edge.
                this.txtSQL.Select(matchStart, this.txtFind.Text.Length);
                this.PrintPositions(this.m_SearchStartPos, this.m_SearchEndPos);
                // In reverse, the next search ends before this match. When incremental, the start
                // stays on the match, so a longer typed term is tried at the same place. Otherwise
                // the start skips past the match: a 6-character term found at 40 makes the next
                // search begin at 46.
                if (this.m_Reverse) {
                    this.m_SearchEndPos = matchStart;
                } else if (initiatedByIncremental) {
                    this.m_SearchStartPos = matchStart;
                } else {
                    this.m_SearchStartPos = this.txtFind.Text.Length + matchStart;
                }
            } else {
                // This flag makes a later direction switch search the whole text.
                this.m_MatchFailed = true;
                this.ShowNotFoundMessage();
            }
        }

        private void HideSearchBar() {
            if (this.pnlSearch.Visible) {
                this.pnlSearch.Visible = false;
                this.txtSQL.Focus();
            }
        }

        private void FindTextChangedHandler(object sender, EventArgs e) {
            this.txtFind.BackColor = SystemColors.Window;
            this.SetSearchAccess();
            // Incremental typing always searches forward from the current range start. Otherwise
            // the range is only re-anchored at the caret, ready for Enter or Next.
            if (this.chkIncremental.Checked) {
                this.SetReverse(false);
                this.PerformSearch(true);
            } else {
                this.ResetSearchStartPoint(false);
            }
        }

        private void CloseSearchPaneHandler(object sender, EventArgs e) {
            this.HideSearchBar();
        }

        /// <summary>
        /// This handler is bound to both the find box and the control itself. Escape closes the bar
        /// from either, but Enter searches only from the find box, advancing past the current match
        /// like Next.
        /// </summary>
        private void SearchEntryKeyPressHandler(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\x1b') {
                this.HideSearchBar();
            }
            if ((e.KeyChar == '\r') && (sender == this.txtFind)) {
                this.SetReverse(false);
                this.PerformSearch(false);
            }
        }

        private void FindPrevHandler(object sender, EventArgs e) {
            this.SetReverse(true);
            this.PerformSearch(false);
        }

        private void FindNextHandler(object sender, EventArgs e) {
            this.SetReverse(false);
            this.PerformSearch(false);
        }

        /// <summary>
        /// Moving the caret moves the edge the search continues from: the end edge in reverse, the
        /// start edge otherwise. The next search therefore begins at the user's position.
        /// </summary>
        private void OutputSelectionChangedHandler(object sender, EventArgs e) {
            if (this.m_Reverse) {
                this.m_SearchEndPos = this.txtSQL.SelectionStart;
            } else {
                this.m_SearchStartPos = this.txtSQL.SelectionStart;
            }
        }

        private void OutputTextChangedHandler(object sender, EventArgs e) {
            this.NotifyDisplayAccessChange();
        }

        #region Dispose(bool)
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // The components container is disposed only on explicit disposal, and the finally
            // block makes the base disposal run even if that throws.
            if (disposing) {
                try {
                    this.DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
        #endregion

        #region Fields
        private Panel pnlTextBoxHost;
        private Panel pnlHost;
        private Panel pnlSearch;
        private Panel pnlDebug;
        private Label lblDebug;
        private CheckBox chkIncremental;
        private CheckBox chkMatchWholeWord;
        private CheckBox chkMatchCase;
        private LinkLabel lblPrev;
        private LinkLabel lblNext;
        private Label lblFind;
        private TextBox txtFind;
        private Panel panel1;
        private PictureBox pictureBox1;
        private Panel panel2;
        private RichTextBox txtSQL;

        private System.ComponentModel.Container components;

        private DisplayControlAccessChangedDelegate m_DisplayAccessChanged;
        /// <summary>
        /// These hold the current Find range in txtSQL. PerformSearch, the direction and reset
        /// methods and the selection handler all rewrite them.
        /// </summary>
        private int m_SearchStartPos;
        private int m_SearchEndPos;
        private bool m_Reverse;
        /// <summary>
        /// Set by a miss and cleared by a hit; it is read only when the direction flips.
        /// </summary>
        private bool m_MatchFailed;
        #endregion
    }
}
