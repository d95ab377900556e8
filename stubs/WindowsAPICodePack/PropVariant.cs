// Stand-in for the Windows API Code Pack's MS.WindowsAPICodePack.Internal.PropVariant, which
// NuGet does not serve. Only a string value is needed (the AppUserModel ID of a shortcut).
using System;
using System.Runtime.InteropServices;

namespace MS.WindowsAPICodePack.Internal
{
    /// <summary>A PROPVARIANT holding a string (VT_LPWSTR), laid out as the shell reads it.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public sealed class PropVariant : IDisposable
    {
        private const ushort VT_LPWSTR = 31;

        [FieldOffset(0)]
        private ushort valueType;

        [FieldOffset(8)]
        private IntPtr ptr;

        // PROPVARIANT is 24 bytes on 64-bit Windows.
        [FieldOffset(16)]
        private IntPtr padding;

        public PropVariant(string value)
        {
            valueType = VT_LPWSTR;
            ptr = Marshal.StringToCoTaskMemUni(value);
        }

        public void Dispose()
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(ptr);
                ptr = IntPtr.Zero;
            }
        }
    }
}
