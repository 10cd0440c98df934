using System.Windows.Forms;

namespace sqldbmon
{
    /// <summary>
    /// The About box: the program's name and version.
    /// </summary>
    public static class AboutDlg
    {
        public static void ShowAboutDialog(IWin32Window owner)
        {
            MessageBox.Show(owner, string.Format("{0}\nVersion {1}", Application.ProductName, Application.ProductVersion),
                "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
