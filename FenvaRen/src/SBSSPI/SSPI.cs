/*
 * Defines COM-visible, sequentially laid out structures whose field order mirrors the Windows SSPI
 * handle, buffer and identity records, so they can be passed to unmanaged code. SecurityBuffer
 * owns a block of unmanaged memory that its constructors allocate and Dispose releases.
 * SecurityBufferHelper only pairs a managed byte array with a buffer type, and
 * SecurityWinNTAuthIdentity stores strings together with their character lengths.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security;
using System.Security.Authentication;

namespace SBSSPI
{
    [ComVisible(true)]
    public class Unit : __Global
    {
    }

    [ComVisible(true), StructLayout(LayoutKind.Sequential)]
    public partial struct SecurityHandle
    {
        IntPtr dwLower;
        IntPtr dwUpper;

        /// <summary>
        /// Both halves of the handle get the same pointer value.
        /// </summary>
        public SecurityHandle(IntPtr Value)
        {
            dwLower = Value;
            dwUpper = Value;
        }
    }

    [ComVisible(true), StructLayout(LayoutKind.Sequential)]
    public struct SecurityBuffer : IDisposable
    {
        private const int SECBUFFER_TOKEN = 2;

        /// <summary>
        /// The order count, type, pointer is the unmanaged layout under LayoutKind.Sequential, so
        /// reordering these fields changes what native code reads.
        /// </summary>
        public int cbBuffer;
        public int BufferType;
        public IntPtr pvBuffer;

        [SecurityCritical]
        private void SCDispose()
        {
            // Resetting the pointer and count after freeing makes a second Dispose on the same
            // instance a no-op.
            if (pvBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pvBuffer);
                pvBuffer = IntPtr.Zero;
                cbBuffer = 0;
            }
        }

        /// <summary>
        /// The safe-critical wrapper lets the public Dispose reach the critical freeing code.
        /// </summary>
        [SecuritySafeCritical]
        private void SSCDispose()
        {
            SCDispose();
        }

        [SecurityCritical]
        public SecurityBuffer(int BufferSize)
        {
            cbBuffer = BufferSize;
            BufferType = SECBUFFER_TOKEN;
            // The block is allocated but not filled; the type is always the token constant.
            pvBuffer = Marshal.AllocHGlobal(BufferSize);
        }

        [SecurityCritical]
        public SecurityBuffer(byte[] Buffer)
        {
            // A null array gives a zero count and nothing is copied; a 16-byte array gives
            // cbBuffer 16 and 16 copied bytes.
            cbBuffer = Buffer == null ? 0 : Buffer.Length;
            BufferType = SECBUFFER_TOKEN;
            pvBuffer = Marshal.AllocHGlobal(cbBuffer);
            if (Buffer != null) Marshal.Copy(Buffer, 0, pvBuffer, cbBuffer);
        }

        [SecurityCritical]
        public SecurityBuffer(byte[] Buffer, int ABufferType)
        {
            cbBuffer = Buffer == null ? 0 : Buffer.Length;
            // Same as the array constructor, except the caller picks the buffer type.
            BufferType = ABufferType;
            pvBuffer = Marshal.AllocHGlobal(cbBuffer);
            if (Buffer != null) Marshal.Copy(Buffer, 0, pvBuffer, cbBuffer);
        }

        public void Dispose()
        {
            SSCDispose();
        }
    }

    [ComVisible(true), StructLayout(LayoutKind.Sequential)]
    public struct SecurityBufferHelper
    {
        public byte[] Buffer;
        public int BufferType;

        public SecurityBufferHelper(byte[] ABuffer, int ABufferType)
        {
            // Null and empty arrays are rejected alike.
            if ((ABuffer == null ? 0 : ABuffer.Length) == 0)
            {
                throw new ArgumentException("Buffer cannot be null or 0 length");
            }

            Buffer = ABuffer;
            BufferType = ABufferType;
        }
    }

    [ComVisible(true), StructLayout(LayoutKind.Sequential)]
    public struct SecurityWinNTAuthIdentity
    {
        private const uint SEC_WINNT_AUTH_IDENTITY_UNICODE = 2;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string User;
        public uint UserLength;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string Domain;
        public uint DomainLength;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string Password;
        public uint PasswordLength;
        public uint Flags;

        public SecurityWinNTAuthIdentity(string AUser, string ADomain, string APassword)
        {
            User = AUser;
            // Lengths are string.Length, a character count rather than bytes: "user" gives 4; null
            // gives 0.
            UserLength = (uint)(AUser == null ? 0 : AUser.Length);
            Domain = ADomain;
            DomainLength = (uint)(ADomain == null ? 0 : ADomain.Length);
            Password = APassword;
            PasswordLength = (uint)(APassword == null ? 0 : APassword.Length);
            Flags = SEC_WINNT_AUTH_IDENTITY_UNICODE;
        }//fn constructor
    }//struct SecurityWinNTAuthIdentity
}
