/*
 * Holds one process page's state: binary name, process id and user control are fixed at
 * construction, and a paused-output flag starts false and is the only field that changes.
 */
using System.Windows.Forms;

public class ProcessPageTag
{
    private string m_BinaryName;

    private int m_Pid;

    private bool m_OutputPaused;

    private UserControl m_Ctrl;

    public ProcessPageTag(string binaryName, int pid, UserControl ctrl)
    {
        m_BinaryName = binaryName;
        m_Pid = pid;
        m_Ctrl = ctrl;
        m_OutputPaused = false;
    }

    public string GetBinaryName()
    {
        return m_BinaryName;
    }

    public int GetPid()
    {
        return m_Pid;
    }

    public UserControl GetUserControl()
    {
        return m_Ctrl;
    }

    /// <summary>
    /// Each call flips the flag, so two calls restore the previous state.
    /// </summary>
    public void ToggleOutput()
    {
        m_OutputPaused = !m_OutputPaused;
    }

    public bool OutputPaused()
    {
        return m_OutputPaused;
    }
}
