/*
 * Contract for an output pane that takes per-session text, plain or with a font and colour, tracks
 * sessions through unmanaged login and logout structures, and offers clear, save, copy, search and
 * a display-access-changed callback.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace sqldbmon
{
	public delegate void DisplayControlAccessChangedDelegate();

	public unsafe interface ISqlMonOutput
	{
		void AppendText(int sessionID, string text);
		void AppendFormattedText(int sessionID, Font font, Color color, string text);
		void ClearOutput();
		void SaveOutput(string fileName);
		void CopyToClipboard();
		void SearchInOutput();
		void RegisterSession(exch_server_login_t* login_info);
		void DeactivateSession(exch_logout_t* logout_info);
		/// <summary>
		/// Marshalled as a one-byte value instead of the default four-byte Win32 BOOL.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsEmpty();
		[return: MarshalAs(UnmanagedType.U1)]
		bool HasSelected();
		string GetOutputText();

		DisplayControlAccessChangedDelegate DisplayAccessChanged
		{
			get;
			set;
		}
	}
}
