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
	internal unsafe static int pcbs_dump_core(sm_procentry_t* p0, win32_errdesc_t* p1) => NativeHost.pcbs_dump_core(p0, p1);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_scan_for_processes(sm_procentry_t* p0, uint p1, int p2, uint* p3, win32_errdesc_t* p4) => NativeHost.pcbs_scan_for_processes(p0, p1, p2, p3, p4);

	[DllImport("kernel32.dll", EntryPoint = "LocalFree", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void* LocalFree(void* p0);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_deinstrument(sm_procentry_t* p0, win32_errdesc_t* p1) => NativeHost.pcbs_deinstrument(p0, p1);

	[SuppressUnmanagedCodeSecurity]
	internal static void smipc_finalize() => NativeHost.smipc_finalize();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void split_path(char* p0, char* p1, uint p2, char* p3, uint p4);

	[SuppressUnmanagedCodeSecurity]
	internal static void smipc_close_connection(uint p0) => NativeHost.smipc_close_connection(p0);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_start_monitoring(sm_procentry_t* p0, log_level_e p1, int p2, win32_errdesc_t* p3) => NativeHost.pcbs_start_monitoring(p0, p1, p2, p3);

	[SuppressUnmanagedCodeSecurity]
	internal static int IsXpertEnabled() => NativeHost.IsXpertEnabled();

	[SuppressUnmanagedCodeSecurity]
	internal static int smipc_exists(uint p0) => NativeHost.smipc_exists(p0);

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
	internal unsafe static int pcbs_stop_monitoring(sm_procentry_t* p0, win32_errdesc_t* p1) => NativeHost.pcbs_stop_monitoring(p0, p1);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static int pcbs_launch_process(char* p0, char* p1, uint* p2, log_level_e p3, win32_errdesc_t* p4) => NativeHost.pcbs_launch_process(p0, p1, p2, p3, p4);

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
	internal unsafe static int save_process_list(char* p0, a.ad* p1, uint p2, win32_errdesc_t* p3) => NativeHost.save_process_list(p0, p1, p2, p3);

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
	internal unsafe static int check_installation_integrity(win32_errdesc_t* p0) => NativeHost.check_installation_integrity(p0);

	[SuppressUnmanagedCodeSecurity]
	internal unsafe static uint check_dual_running(win32_errdesc_t* p0) => NativeHost.check_dual_running(p0);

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
	internal static void OptInReactive([MarshalAs(UnmanagedType.U1)] bool p0) => NativeHost.OptInReactive(p0);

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
			(IntPtr)((void*)login_info)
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
			(IntPtr)((void*)logout_info)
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
		return TimeZoneInfo.ConvertTimeFromUtc(dateTime.AddSeconds((double)timestamp), TimeZoneInfo.Local);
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
		DateTime loginTime2 = s2.GetLoginTime();
		DateTime loginTime1 = s1.GetLoginTime();
		int num = -1;
		// When s1 is not later it must be equal, because the earlier case already returned. ~(-1)
		// is 0, which marks a tie.
		if (!(loginTime1 > loginTime2))
		{
			num = ~num;
		}
		return num;
	}

	/// <summary>
	/// Writes 1 for true and 0 for false. bool.TryParse ignores case and surrounding whitespace.
	/// Null, empty or any other text also writes 0, so a failed parse looks the same as false.
	/// </summary>
	internal unsafe static void ParseBoolean(string s, int* value)
	{
		int num;
		bool parsed;
		if (bool.TryParse(s, out parsed))
		{
			int num2;
			if (!parsed)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			num = num2;
			*value = num;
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
		int result;
		if (!int.TryParse(s, out parsed))
		{
			result = 0;
		}
		else
		{
			result = parsed;
		}
		*value = result;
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
		double num;
		// Uses the current culture. Null input reads as empty text, which fails and writes 0.
		if (double.TryParse(normalized, out num))
		{
			*value = num;
			return;
		}
		*value = 0.0;
	}

	/// <summary>
	/// Whether usage data is being collected; changed only through QuestRISetEnabled.
	/// </summary>
	internal static bool ov;

	/// <summary>
	/// Opts in to usage data and starts its collection.
	/// </summary>
	internal static void vi([MarshalAs(UnmanagedType.U1)] bool aValue)
	{
		OptInReactive(aValue);
		StartReactive();
	}

	/// <summary>
	/// Stops usage data collection.
	/// </summary>
	internal static void vj()
	{
		StopReactive();
	}

	/// <summary>
	/// Converts the flag to 0 or 1 for callers that expect an int.
	/// </summary>
	internal static int QuestRIGetEnabled()
	{
		int result;
		if (ov)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Runs the switch when the requested state differs from the stored one. It also runs whenever
	/// IsInternetAvailable returns false, even if the state is unchanged. The stored flag is
	/// updated only after vj or vi has been called.
	/// </summary>
	internal static void QuestRISetEnabled([MarshalAs(UnmanagedType.U1)] bool aValue)
	{
		if (aValue != ov || !IsInternetAvailable())
		{
			// false calls vj and true calls vi, passing the new value.
			if (!aValue)
			{
				vj();
			}
			else
			{
				vi(aValue);
			}
			ov = aValue;
		}
	}

	/// <summary>
	/// Calls vj only while the flag is set. Unlike QuestRISetEnabled, this leaves the flag
	/// unchanged.
	/// </summary>
	internal static void QuestRIStop()
	{
		if (ov)
		{
			vj();
		}
	}

	/// <summary>
	/// Ignores all of its arguments and has no effect.
	/// </summary>
	internal unsafe static void QuestRIFeatureValue(char* name, char* key, char* aValue)
	{
	}
}
