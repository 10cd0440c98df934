using System.Runtime.InteropServices;

namespace sqldbmon
{
    public enum log_level_e
    {
        LOG_INFORMATIONAL = 2
    }

    public enum sm_clienttype_e
    {
        clt_client = 0,
        clt_server = 1
    }

    /// <summary>
    /// One process of the native process list, an array of these 5248-byte entries. The managed
    /// code reads the port records at +1572 (seven of 524 bytes; a first int32 of 256 marks an
    /// Oracle server), their count at +5240 and the monitoring flag at +5244.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 5248)]
    public unsafe struct sm_procentry_t
    {
        [FieldOffset(0)] public uint pid;
        [FieldOffset(4)] public int active;
        [FieldOffset(8)] public sm_clienttype_e client_type;
        [FieldOffset(12)] public int is_64bit;
        [FieldOffset(16)] public fixed char binary[64];
        [FieldOffset(144)] public fixed char owner[64];
        [FieldOffset(272)] public fixed char path[260];
        [FieldOffset(792)] public fixed char cmdline[390];
        [FieldOffset(1572)] public fixed byte ports[3668];
        [FieldOffset(5240)] public uint port_count;
        [FieldOffset(5244)] public int monitoring;
    }

    /// <summary>
    /// A failed native call's error code and text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct win32_errdesc_t
    {
        public uint code;
        public fixed char message[256];
    }

    /// <summary>
    /// One Oracle server session's login, as OraSrvOutputControl.RegisterSession takes it; times
    /// are Unix seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct exch_server_login_t
    {
        public long session_id;
        public int sid;
        public int serial;
        public fixed char user_name[64];
        public fixed char machine[64];
        public fixed char application[64];
        public fixed char program[64];
        public fixed char os_user[64];
        public long login_time;
        public int successful;
    }

    /// <summary>
    /// A window handle; only used through pointers.
    /// </summary>
    public struct HWND__
    {
    }

    public struct _OSVERSIONINFOEXW
    {
    }
}

namespace std
{
    public struct fk
    {
    }
}
