// Real implementation (no stand-in): a block of zeroed unmanaged memory owned by this object.
using System;
using System.Runtime.InteropServices;

namespace ValriVik.HostUtilities
{
    /// <summary>
    /// Owns <c>size</c> bytes of zeroed unmanaged memory at <see cref="Buffer"/>; Dispose frees it.
    /// </summary>
    public class SafeBuffer : IDisposable
    {
        private bool _disposed;

        public SafeBuffer(uint size)
        {
            Buffer = Marshal.AllocHGlobal((int)size);
            Marshal.Copy(new byte[size], 0, Buffer, (int)size);
        }

        public IntPtr Buffer { get; private set; }

        /// <summary>
        /// Frees the buffer. Subclasses that override it call the base.
        /// </summary>
        protected virtual void DisposeManaged()
        {
            if (Buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Buffer);
                Buffer = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            DisposeManaged();
        }
    }
}
