using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using sqldbmon;

internal partial class Module1
{
	[SuppressUnmanagedCodeSecurity]
	internal static uint WM_BRING_TO_FRONT() => NativeHost.WM_BRING_TO_FRONT();

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_dump_core(sm_procentry_t* entry, win32_errdesc_t* error) => NativeHost.pcbs_dump_core(entry, error);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_scan_for_processes(sm_procentry_t* list, uint capacity, int showAll, uint* count, win32_errdesc_t* error) => NativeHost.pcbs_scan_for_processes(list, capacity, showAll, count, error);

	[DllImport("kernel32.dll", EntryPoint = "LocalFree", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void* LocalFree(void* p0);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_deinstrument(sm_procentry_t* entry, win32_errdesc_t* error) => NativeHost.pcbs_deinstrument(entry, error);

	[SuppressUnmanagedCodeSecurity]
	internal static void smipc_finalize() => NativeHost.smipc_finalize();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void split_path(char* p0, char* p1, uint p2, char* p3, uint p4);

	[SuppressUnmanagedCodeSecurity]
	internal static void smipc_close_connection(uint pid) => NativeHost.smipc_close_connection(pid);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_start_monitoring(sm_procentry_t* entry, log_level_e level, int server, win32_errdesc_t* error) => NativeHost.pcbs_start_monitoring(entry, level, server, error);

	[SuppressUnmanagedCodeSecurity]
	internal static int IsXpertEnabled() => NativeHost.IsXpertEnabled();

	[SuppressUnmanagedCodeSecurity]
	internal static int smipc_exists(uint pid) => NativeHost.smipc_exists(pid);

	[DllImport("msvcrt.dll", EntryPoint = "tolower", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int tolower(int p0);

	[DllImport("user32.dll", EntryPoint = "LockWindowUpdate", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int LockWindowUpdate(HWND__* p0);

	[DllImport("kernel32.dll", EntryPoint = "GetTempPathW", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint GetTempPathW(uint p0, char* p1);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_stop_monitoring(sm_procentry_t* entry, win32_errdesc_t* error) => NativeHost.pcbs_stop_monitoring(entry, error);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_launch_process(char* exeName, char* arguments, uint* pid, log_level_e level, win32_errdesc_t* error) => NativeHost.pcbs_launch_process(exeName, arguments, pid, level, error);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void get_cmdline_args_only(char* p0, char* p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	internal static void smipc_initialize() => NativeHost.smipc_initialize();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", EntryPoint = "_wcsnicmp", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern int wcsnicmp(char* p0, char* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int save_process_list(char* fileName, sm_procentry_t* list, uint count, win32_errdesc_t* error) => NativeHost.save_process_list(fileName, list, count, error);

	[DllImport("user32.dll", EntryPoint = "SetForegroundWindow", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int SetForegroundWindow(HWND__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void sqlmon_log_init_appdata(char* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int OraCharsetToUtf16(sbyte* p0, uint p1, char* p2, uint p3, short p4);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int check_installation_integrity(win32_errdesc_t* error) => NativeHost.check_installation_integrity(error);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static uint check_dual_running(win32_errdesc_t* error) => NativeHost.check_dual_running(error);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt.dll", EntryPoint = "_wcsicmp", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern int wcsicmp(char* p0, char* p1);

	[DllImport("msvcrt.dll", EntryPoint = "wcsncpy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* wcsncpy(char* p0, char* p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void CollectSysteProfile(long p0);

	[SuppressUnmanagedCodeSecurity]
	internal static void StartReactive() => NativeHost.StartReactive();

	[DllImport("kernel32.dll", EntryPoint = "VerifyVersionInfoW", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int VerifyVersionInfoW(_OSVERSIONINFOEXW* p0, uint p1, ulong p2);

	[DllImport("msvcrt.dll", EntryPoint = "_time64", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern long _time64(long* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SendEventEvent(long p0, char* p1, char* p2, char* p3, std.fk* p4);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", EntryPoint = "GetLastError", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern uint GetLastError();

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInternetAvailable() => NativeHost.IsInternetAvailable();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AppStopEvent(long p0, std.fk* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(uint p0);

	[SuppressUnmanagedCodeSecurity]
	internal static void OptInReactive([MarshalAs(UnmanagedType.U1)] bool optIn) => NativeHost.OptInReactive(optIn);

	[SuppressUnmanagedCodeSecurity]
	internal static void StopReactive() => NativeHost.StopReactive();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AppStartEvent(long p0, std.fk* p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// Posts to the main form's UI thread without waiting. The pid is cast to int, so values above
	/// int.MaxValue arrive negative.
	/// </summary>
	internal static void report_event_start(uint pid, int session_id)
	{
		MainForm mainForm = MainForm.GetMainForm();
		mainForm.BeginInvoke(new SqlMonEventStartDispatcherDelegate(mainForm.DispatchEventStart), new object[]
		{
			(int)pid,
			session_id
		});
	}

	/// <summary>
	/// Queued the same way as the start event. A start and an end for one pid reach the form in the
	/// order they were posted.
	/// </summary>
	internal static void report_event_end(uint pid, int session_id)
	{
		MainForm mainForm = MainForm.GetMainForm();
		mainForm.BeginInvoke(new SqlMonEventEndDispatcherDelegate(mainForm.DispatchEventEnd), new object[]
		{
			(int)pid,
			session_id
		});
	}

	/// <summary>
	/// Only the pointer is queued, not the data it points to. The login record must stay valid
	/// until DispatchSessionStart runs on the UI thread, which can be after this method returns.
	/// </summary>
	internal unsafe static void report_event_session_start(uint pid, exch_server_login_t* login_info)
	{
		MainForm mainForm = MainForm.GetMainForm();
		mainForm.BeginInvoke(new SqlMonEventSessionStartDispatcherDelegate(mainForm.DispatchSessionStart), new object[]
		{
			(int)pid,
			(IntPtr)login_info
		});
	}

	/// <summary>
	/// As with session start, the logout record is read later on the UI thread, so its memory must
	/// outlive this call.
	/// </summary>
	internal unsafe static void report_event_session_end(uint pid, exch_logout_t* logout_info)
	{
		MainForm mainForm = MainForm.GetMainForm();
		mainForm.BeginInvoke(new SqlMonEventSessionEndDispatcherDelegate(mainForm.DispatchSessionEnd), new object[]
		{
			(int)pid,
			(IntPtr)logout_info
		});
	}

	/// <summary>
	/// Posts one piece of captured statement text to the main form's UI thread without waiting.
	/// token_type 0 is a keyword, 1 a string literal and any other value plain text.
	/// </summary>
	internal static void report_event_data(uint pid, string text, int token_type, int has_unicode, int session_id)
	{
		MainForm mainForm = MainForm.GetMainForm();
		mainForm.BeginInvoke(new SqlMonEventDataDispatcherDelegate(mainForm.DispatchCapturedEvent), new object[]
		{
			text,
			(int)pid,
			token_type,
			has_unicode,
			session_id
		});
	}

	/// <summary>
	/// The UTC offset is the one in force at the timestamp's own date, so daylight saving on that
	/// date is applied. Example: in a zone one hour ahead of UTC, timestamp 3600 gives
	/// 1970-01-01 02:00.
	/// </summary>
	internal static DateTime UnixTimeToLocalDateTime(int timestamp)
	{
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		return TimeZoneInfo.ConvertTimeFromUtc(dateTime.AddSeconds(timestamp), TimeZoneInfo.Local);
	}

	/// <summary>
	/// Comparison for sorting sessions newest first. It returns 1 when s1 logged in earlier, -1
	/// when later, and 0 when the times are equal.
	/// </summary>
	internal static int CompareByLoginTimeDescending(OracleServerSession s1, OracleServerSession s2)
	{
		if (s1.GetLoginTime() < s2.GetLoginTime())
		{
			return 1;
		}
		// When s1 is not later it must be equal, because the earlier case already returned.
		return s1.GetLoginTime() > s2.GetLoginTime() ? -1 : 0;
	}

	/// <summary>
	/// Writes 1 for true and 0 for false. bool.TryParse ignores case and surrounding whitespace.
	/// Null, empty or any other text also writes 0, so a failed parse looks the same as false.
	/// </summary>
	internal unsafe static void ParseBoolean(string s, int* value)
	{
		bool parsed;
		if (bool.TryParse(s, out parsed))
		{
			*value = parsed ? 1 : 0;
			return;
		}
		*value = 0;
	}

	/// <summary>
	/// Text that fails to parse writes 0, so callers cannot tell it apart from a real "0". This
	/// covers null, empty, non-numeric text and values outside the int range such as "3000000000".
	/// </summary>
	internal unsafe static void ParseInteger(string s, int* value)
	{
		int parsed;
		if (!int.TryParse(s, out parsed))
		{
			*value = 0;
		}
		else
		{
			*value = parsed;
		}
	}

	/// <summary>
	/// The current culture's NumberFormat is used both to rewrite the separators and inside
	/// double.TryParse, so the two stay consistent.
	/// </summary>
	internal unsafe static void ParseDouble(string s, double* value)
	{
		NumberFormatInfo numberFormat = Thread.CurrentThread.CurrentCulture.NumberFormat;
		// Both '.' and ',' become the culture's decimal separator, so "1.5" and "1,5" both read as
		// 1.5. A string holding both, such as "1,234.5", ends up with two decimal separators,
		// fails to parse and yields 0.
		string normalized = (s ?? string.Empty).Replace(".", numberFormat.NumberDecimalSeparator).Replace(",", numberFormat.NumberDecimalSeparator);
		double parsed;
		// Uses the current culture. Null input reads as empty text, which fails and writes 0.
		if (double.TryParse(normalized, out parsed))
		{
			*value = parsed;
			return;
		}
		*value = 0.0;
	}

	/// <summary>
	/// Whether usage data is being collected; changed only through QuestRISetEnabled.
	/// </summary>
	internal static bool reactiveEnabled;

	/// <summary>
	/// Opts in to usage data and starts its collection.
	/// </summary>
	internal static void EnableReactive([MarshalAs(UnmanagedType.U1)] bool aValue)
	{
		OptInReactive(aValue);
		StartReactive();
	}

	/// <summary>
	/// Stops usage data collection.
	/// </summary>
	internal static void DisableReactive()
	{
		StopReactive();
	}

	/// <summary>
	/// Converts the flag to 0 or 1 for callers that expect an int.
	/// </summary>
	internal static int QuestRIGetEnabled()
	{
		return reactiveEnabled ? 1 : 0;
	}

	/// <summary>
	/// Runs the switch when the requested state differs from the stored one. It also runs whenever
	/// IsInternetAvailable returns false, even if the state is unchanged. The stored flag is
	/// updated only after DisableReactive or EnableReactive has been called.
	/// </summary>
	internal static void QuestRISetEnabled([MarshalAs(UnmanagedType.U1)] bool aValue)
	{
		if (aValue != reactiveEnabled || !IsInternetAvailable())
		{
			// false calls DisableReactive and true calls EnableReactive, passing the new value.
			if (!aValue)
			{
				DisableReactive();
			}
			else
			{
				EnableReactive(aValue);
			}
			reactiveEnabled = aValue;
		}
	}

	/// <summary>
	/// Calls DisableReactive only while the flag is set. Unlike QuestRISetEnabled, this leaves the flag
	/// unchanged.
	/// </summary>
	internal static void QuestRIStop()
	{
		if (reactiveEnabled)
		{
			DisableReactive();
		}
	}

	/// <summary>
	/// Ignores all of its arguments and has no effect.
	/// </summary>
	internal unsafe static void QuestRIFeatureValue(char* name, char* key, char* aValue)
	{
	}
}
