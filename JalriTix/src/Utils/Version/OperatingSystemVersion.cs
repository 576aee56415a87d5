/*
 * Detects the running Windows version once and caches the result in a static field, which is
 * filled on the first read of Current. Detection calls GetVersionEx through P/Invoke, first with
 * the extended structure; if that returns false, it calls again with the basic one. Each nested
 * class or struct mirrors a native layout, so field order and sizes must stay as declared for
 * marshalling to work. The detected numbers, product type and version string are handed to an
 * OperatingSystemVersion constructor, and that instance becomes Current.
 */
using System;
using System.Runtime.InteropServices;

namespace JalriTix.Utils.Version
{
    public partial class OperatingSystemVersion : OSVersionInfo
    {
        /// <summary>
        /// Cache behind Current; it stays null until the first read, and later reads return the
        /// same instance.
        /// </summary>
        private static OperatingSystemVersion current;

        /// <summary>
        /// Lazily built, cached description of the operating system version; every read after the
        /// first returns the cached object without calling into kernel32 again.
        /// </summary>
        public static OperatingSystemVersion Current
        {
            get
            {
                // Only the first read runs detection; later reads go straight to the return.
                if (current == null)
                {
                    // A default instance is stored first, so if both GetVersionEx calls fail,
                    // Current still returns a non-null object built by the parameterless
                    // constructor.
                    current = new OperatingSystemVersion();

                    // Declare the OSVERSIONINFO struct.
                    OSVERSIONINFO osinfo = new OSVERSIONINFO();

                    // Declare the OSVERSIONINFOEX struct to receive product type.
                    OSVERSIONINFOEX osEx = new OSVERSIONINFOEX();

                    // Declare the SYSTEM_INFO struct object to receive platform info for x64 editions
                    SYSTEM_INFO sysinfo = new SYSTEM_INFO();

                    // Set the structure size of OSVERSIONINFOEX before calling GetVersionEx
                    osEx.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));

                    // Try calling GetVersionEx using the OSVERSIONINFOEX structure,
                    // which is supported on Windows 2000 or later.
                    // If that fails, then try using the OSVERSIONINFO structure.
                    if (NativeMethods.GetVersionEx(osEx))
                    {
                        // Passes the major and minor version, the service pack major number, the
                        // product type byte cast to ProductType and the CSD version string.
                        current = new OperatingSystemVersion(osEx.dwMajorVersion, osEx.dwMinorVersion, osEx.ServicePackMajor, (ProductType)osEx.wProductType, osEx.szCSDVersion);
                        NativeMethods.GetSystemInfo(ref sysinfo);
                    }
                    else
                    {
                        // If OSVERSIONINFOEX fails, set the structure size of OSVERSIONINFO before calling GetVersionEx
                        osinfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO));

                        // Try calling GetVersionEx using the OSVERSIONINFO structure.
                        if (NativeMethods.GetVersionEx(osinfo))
                        {
                            // The basic structure has no product type field, so
                            // ProductType.Workstation is passed as a fixed value and the version
                            // string as null.
                            current = new OperatingSystemVersion(osinfo.dwMajorVersion, osinfo.dwMinorVersion, osinfo.dwMajorVersion, ProductType.Workstation, null);
                            NativeMethods.GetSystemInfo(ref sysinfo);
                        }

                    }
                }
                return current;
            }
        }

        /// <summary>
        /// Sequential layout makes the marshaller place fields in declared order, and CharSet.Auto
        /// picks the platform string encoding; being a class, it is passed by reference, so [In,
        /// Out] lets GetVersionEx write into it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class OSVERSIONINFO
        {
            /// <summary>
            /// Must hold the marshalled size of this class before the call; the fallback branch
            /// sets it with Marshal.SizeOf.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            /// <summary>
            /// ByValTStr with SizeConst 128 marshals the string as an inline fixed buffer of 128
            /// characters rather than as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        /// <summary>
        /// Holds the kernel32 imports; the two GetVersionEx overloads differ only in the structure
        /// they marshal.
        /// </summary>
        private class NativeMethods
        {
            // x64 only
            // Kernel32.dll and SystemInfo are required for x64 platform detection.
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            internal static extern void GetSystemInfo([MarshalAs(UnmanagedType.Struct)]
        ref SYSTEM_INFO lpSystemInfo);

            /// <summary>
            /// SetLastError = true keeps the Win32 error code readable through
            /// Marshal.GetLastWin32Error after a false return.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool GetVersionEx([In, Out] OSVERSIONINFO osVerInfo);


            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool GetVersionEx([In, Out] OSVERSIONINFOEX osVerInfo);

        } 
        #region Nested Types

        /// <summary>
        /// Extends the basic layout with service pack, suite mask and product type fields; all
        /// fields must keep their declared order because marshalling is sequential.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class OSVERSIONINFOEX
        {
            /// <summary>
            /// Set to the size of this extended class before the first call, so GetVersionEx
            /// receives the extended structure rather than the basic one.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            /// <summary>
            /// Of the extra fields, only ServicePackMajor and wProductType are passed on to the
            /// constructor.
            /// </summary>
            public short ServicePackMajor;
            public short ServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;

        }

        /// <summary>
        /// SUITE MASKS
        /// </summary>
        private class VER_SUITES
        {
            /// <summary>
            /// These two values exceed 16 bits and are therefore typed uint, while the suite flags
            /// below fit in ushort.
            /// </summary>
            public const uint VER_SERVER_NT = 0x80000000;
            public const uint VER_WORKSTATION_NT = 0x40000000;
            /// <summary>
            /// Each suite flag is a single bit, so several can be set together in wSuiteMask and
            /// tested one by one with a bitwise AND.
            /// </summary>
            public const ushort VER_SUITE_SMALLBUSINESS = 0x00000001;
            public const ushort VER_SUITE_ENTERPRISE = 0x00000002;
            public const ushort VER_SUITE_BACKOFFICE = 0x00000004;
            public const ushort VER_SUITE_COMMUNICATIONS = 0x00000008;
            public const ushort VER_SUITE_TERMINAL = 0x00000010;
            public const ushort VER_SUITE_SMALLBUSINESS_RESTRICTED = 0x00000020;
            public const ushort VER_SUITE_EMBEDDEDNT = 0x00000040;
            public const ushort VER_SUITE_DATACENTER = 0x00000080;
            public const ushort VER_SUITE_SINGLEUSERTS = 0x00000100;
            public const ushort VER_SUITE_PERSONAL = 0x00000200;
            public const ushort VER_SUITE_BLADE = 0x00000400;
            public const ushort VER_SUITE_EMBEDDED_RESTRICTED = 0x00000800;
        }

        /// <summary>
        /// Candidate values for the byte-sized wProductType field, declared as byte constants.
        /// </summary>
        private class VER_NT_WORKSTATION
        {
            public const byte VER_NT_WORKSTATION_1 = 1;
            public const byte VER_NT_DOMAIN_CONTROLLER_2 = 2;
            public const byte VER_NT_SERVER_3 = 3;

        }

        /// <summary>
        /// Unlike VER_SUITES, none of these values is a single bit, so they only make sense as
        /// whole-value comparisons, not as masks.
        /// </summary>
        private class VER_SUITES2
        {
            public const ushort VER_SUITE_SMALLBUSINESS = 0x00000000;
            public const ushort VER_SUITE_ENTERPRISE = 0x00000006;
            public const ushort VER_SUITE_TERMINAL = 0x00000009;
            public const ushort VER_SUITE_DATACENTER = 0xFFFF;
        }

        /// <summary>
        /// Explicit layout places dwOemId and wProcessorArchitecture both at offset 0, so they
        /// share memory; on little-endian hosts wProcessorArchitecture is the low 16 bits of
        /// dwOemId and wReserved the high 16.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct _uni
        {
            [FieldOffset(0)]
            internal uint dwOemId;
            [FieldOffset(0)]
            internal ushort wProcessorArchitecture;
            [FieldOffset(2)]
            internal ushort wReserved;
        }


        /// <summary>
        /// SYSTEM_INFO - Based on winnt.h
        /// </summary>
        private struct SYSTEM_INFO
        {
            /// <summary>
            /// Field order follows the native SYSTEM_INFO; the IntPtr fields take 4 or 8 bytes
            /// depending on process bitness, so the struct size differs between 32- and 64-bit
            /// processes.
            /// </summary>
            internal _uni uni;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public IntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }


        /// <summary>
        /// PROCESSOR_ARCHITECTURE
        /// </summary>
        private class PROCESSOR_ARCHITECTURE
        {
            /// <summary>
            /// Architecture codes as int constants, with the numeric value repeated at the end of
            /// each name.
            /// </summary>
            public const int PROCESSOR_ARCHITECTURE_INTEL_0 = 0;
            public const int PROCESSOR_ARCHITECTURE_IA32_ON_WIN64_1 = 1;
            public const int PROCESSOR_ARCHITECTURE_IA64_2 = 2;
            public const int PROCESSOR_ARCHITECTURE_AMD64_3 = 3;
        }
        #endregion
    }
}
