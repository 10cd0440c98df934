using System;
using System.Windows.Forms;

namespace sqldbmon
{
    /// <summary>
    /// Shows the wait cursor over a control until disposed, then restores the control's cursor.
    /// </summary>
    public sealed class Hourglass : IDisposable
    {
        private readonly Control m_Control;
        private readonly Cursor m_Cursor;

        public Hourglass(Control control)
        {
            m_Control = control;
            m_Cursor = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            m_Control.Cursor = m_Cursor;
        }
    }
}
