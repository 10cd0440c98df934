namespace sqldbmon
{
	public delegate void SqlMonEventStartDispatcherDelegate(int param1, int param2);
	/// <summary>
	/// Login and logout data arrive as native struct pointers, so these delegates need unsafe
	/// context.
	/// </summary>
	public unsafe delegate void SqlMonEventSessionStartDispatcherDelegate(int reserved, exch_server_login_t* login_info);
	public delegate void SqlMonEventDataDispatcherDelegate(string data, int size, int unk1, int type, int unk2);
	public unsafe delegate void SqlMonEventSessionEndDispatcherDelegate(int reserved, exch_logout_t* logout_info);
	public delegate void SqlMonEventEndDispatcherDelegate(int param1, int param2);
}
