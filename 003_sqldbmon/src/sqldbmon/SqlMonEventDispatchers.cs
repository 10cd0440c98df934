/*
 * Signatures for dispatching monitor events per process: start, session start with login data,
 * text data, session end with logout data, and end.
 */
namespace sqldbmon
{
	public delegate void SqlMonEventStartDispatcherDelegate(int pid, int session_id);
	public unsafe delegate void SqlMonEventSessionStartDispatcherDelegate(int pid, exch_server_login_t* login_info);
	/// <summary>
	/// Carries the event text with its token type, Unicode flag and session ID.
	/// </summary>
	public delegate void SqlMonEventDataDispatcherDelegate(string eventText, int pid, int token_type, int has_unicode, int session_id);
	public unsafe delegate void SqlMonEventSessionEndDispatcherDelegate(int pid, exch_logout_t* logout_info);
	public delegate void SqlMonEventEndDispatcherDelegate(int pid, int session_id);
}
