// Stand-in for the Windows API Code Pack's PropertyKey and SystemProperties, which NuGet does not
// serve. Only the AppUserModel ID key is kept (a shell property key, PKEY_AppUserModel_ID).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>A shell property key (PROPERTYKEY): format id and property id.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PropertyKey
    {
        private Guid formatId;
        private int propertyId;

        public PropertyKey(Guid formatId, int propertyId)
        {
            this.formatId = formatId;
            this.propertyId = propertyId;
        }

        public Guid FormatId => formatId;

        public int PropertyId => propertyId;
    }

    public static class SystemProperties
    {
        public static class System
        {
            public static class AppUserModel
            {
                public static PropertyKey ID => new PropertyKey(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 5);
            }
        }
    }
}
