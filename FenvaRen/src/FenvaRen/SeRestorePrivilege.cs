using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace FenvaRen
{
    /// <summary>
    /// Enables SeRestorePrivilege on the process token for the life of the object (so the owner of
    /// a file can be set to another account), and turns it off again when disposed if it was off.
    /// </summary>
    class SeRestorePrivilege : IDisposable
    {
        /// <summary>
        /// Needed to enable or disable a privilege on the token.
        /// </summary>
        const uint TOKEN_ADJUST_PRIVILEGES = 0x20;
        /// <summary>
        /// Needed because the call also asks for the previous state of the privilege.
        /// </summary>
        const uint TOKEN_QUERY = 0x8;
        const uint SE_PRIVILEGE_ENABLED = 0x2;

        /// <summary>
        /// Holds exactly one privilege entry, so PrivilegeCount must stay 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TOKEN_PRIVILEGES newState, int bufferLength, ref TOKEN_PRIVILEGES previousState, out int returnLength);

        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);

        IntPtr m_token;
        /// <summary>
        /// Lists only the privileges that the constructor actually changed. It stays empty when
        /// SeRestorePrivilege was already on.
        /// </summary>
        TOKEN_PRIVILEGES m_previous;

        public SeRestorePrivilege()
        {
            if (!OpenProcessToken(System.Diagnostics.Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out m_token))
                throw new Win32Exception();
            TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
            int len;
            // AdjustTokenPrivileges still returns true when the token lacks the privilege. It then
            // sets ERROR_NOT_ALL_ASSIGNED, so a nonzero last error is also treated as failure.
            if (!LookupPrivilegeValue(null, "SeRestorePrivilege", out tp.Luid)
                || !AdjustTokenPrivileges(m_token, false, ref tp, Marshal.SizeOf(typeof(TOKEN_PRIVILEGES)), ref m_previous, out len)
                || Marshal.GetLastWin32Error() != 0)
            {
                // The error code is read before the handle is closed, so the exception reports the
                // failing call.
                int error = Marshal.GetLastWin32Error();
                CloseHandle(m_token);
                throw new Win32Exception(error);
            }
        }

        public void Dispose()
        {
            if (m_token != IntPtr.Zero)
            {
                // Restores only when the constructor changed the state, so a privilege that was
                // already on stays on.
                if (m_previous.PrivilegeCount > 0)
                {
                    TOKEN_PRIVILEGES unused = new TOKEN_PRIVILEGES();
                    int len;
                    AdjustTokenPrivileges(m_token, false, ref m_previous, Marshal.SizeOf(typeof(TOKEN_PRIVILEGES)), ref unused, out len);
                }
                CloseHandle(m_token);
                // Clearing the handle makes a second Dispose do nothing.
                m_token = IntPtr.Zero;
            }
        }
    }
}
