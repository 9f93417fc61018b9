/*
 * Gathers facts about the running Windows machine: the all-users desktop folder, a computer name,
 * a readable OS name and the OS bit width. Folder and architecture lookups go through P/Invoke
 * into shell32, shfolder and kernel32. Before major version 6 the older CSIDL folder call is used,
 * and from 6 on the known-folder call. GetAllUsersDesktopFolder and ComputerName fall back to the
 * current user's desktop directory and to Environment.MachineName when their lookup fails.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Albenor.Common.Update.Source
{
    class EnvironmentInfo
    {
        #region native Funktionen

        /// <summary>
        /// Buffer capacity, in characters, for the folder-path calls.
        /// </summary>
        private const int MAX_PATH = 260;
        private const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        private const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        private const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        private const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;

        // https://docs.microsoft.com/de-de/windows/win32/api/shlobj_core/nf-shlobj_core-shgetknownfolderpath
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint SHGetKnownFolderPath(ref Guid rfid, uint dwFlags, IntPtr hToken, out StringBuilder path);

        // Member of CSIDL
        // https://docs.microsoft.com/de-de/windows/win32/shell/csidl?redirectedfrom=MSDN
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);

        /// <summary>
        /// Fields must keep this order and these sizes to match the native structure that
        /// GetNativeSystemInfo fills. The unnamed reserved field keeps pageSize and the fields
        /// after it at their native offsets.
        /// </summary>
        private struct SYSTEM_INFO
        {
            public ushort processorArchitecture;
            ushort reserved;
            public uint pageSize;
            public IntPtr minimumApplicationAddress;
            public IntPtr maximumApplicationAddress;
            public IntPtr activeProcessorMask;
            public uint numberOfProcessors;
            public uint processorType;
            public uint allocationGranularity;
            public ushort processorLevel;
            public ushort processorRevision;
        }

        [DllImport("kernel32.dll")]
        private static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        #endregion native Funktionen

        /// <summary>
        /// Any exception from either native path is traced and replaced by the current user's
        /// desktop directory, so callers get a path instead of an exception.
        /// </summary>
        public static string GetAllUsersDesktopFolder()
        {
            try
            {
                // Versions below 6 only offer the CSIDL call; 6 and later use known folders.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    return GetAllUsersDesktopFolderPath();
                }
                else
                {
                    return GetSharedDesktop();
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex);
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
        }

        private static string GetAllUsersDesktopFolderPath()
        {
            var sb = new StringBuilder(MAX_PATH);
            const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;
            // Owner window and token are zero, and flag 0 asks for the folder's current path
            // rather than its default.
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, sb);
            return sb.ToString();
        }

        private static string GetSharedDesktop()
        {
            const uint KF_FLAG_DEFAULT = 0x00000000;
            var sb = new StringBuilder(MAX_PATH);

            //C4AA340D-F20F-4863-AFEF-F87EF2E6BA25 Öffentlicher Desktop als GUID
            var FOLDERID_SharedDesktop = new Guid(0xC4AA340D, 0xF20F, 0x4863, 
                0xAF, 0xEF, 0xF8, 0x7E, 0xF2, 0xE6, 0xBA, 0x25);

            // Because the parameter is out, sb is replaced by whatever the call returns rather
            // than filled in place.
            SHGetKnownFolderPath(ref FOLDERID_SharedDesktop, KF_FLAG_DEFAULT, IntPtr.Zero, out sb);
            return sb.ToString();
        }

        /// <summary>
        /// A non-empty ComputerName entry from the V6 configuration wins. A failing read or an
        /// empty entry falls back to Environment.MachineName.
        /// </summary>
        public static string ComputerName
        {
            get
            {
                string result;
                try
                {
                    result = V6ConfigReader.Instance.GetValue("ComputerName");
                }
                catch (Exception)
                {
                    result = null;
                }
                if (string.IsNullOrEmpty(result))
                {
                    result = Environment.MachineName;
                }
                return result;
            }
        }

        /// <summary>
        /// Maps known major/minor pairs to a product name and appends any service pack in
        /// parentheses; for example, 5.1 with Service Pack 3 gives Microsoft Windows XP (Service
        /// Pack 3). Any other pair, including 6.2 and later, returns OperatingSystem.ToString()
        /// without the Microsoft Windows prefix.
        /// </summary>
        public static string GetOSInfo()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Microsoft Windows ");
            var version = Environment.OSVersion;
            switch (version.Version.Major)
            {
                case 4:
                    switch (version.Version.Minor)
                    {
                        case 0:
                            // Version 4.0 is shared by NT 4.0 and Windows 95, and the platform ID
                            // tells them apart.
                            sb.Append(version.Platform == PlatformID.Win32NT ? "NT 4.0" : "95");
                            break;
                        case 10:
                            sb.Append("98");
                            break;
                        case 90:
                            sb.Append("Me");
                            break;
                        default: 
                            return version.ToString();
                    }
                    break;
                case 5:
                    switch (version.Version.Minor)
                    {
                        case 0:
                            sb.Append("2000");
                            break;
                        case 1:
                            sb.Append("XP");
                            break;
                        case 2:
                            sb.Append("Server 2003");
                            break;
                        default: 
                            return version.ToString();
                    }
                    break;
                case 6:
                    switch (version.Version.Minor)
                    {
                        case 0:
                            sb.Append("Vista");
                            break;
                        case 1:
                            sb.Append("7");
                            break;
                        default:
                            return version.ToString();
                    }
                    break;
                default: 
                    return version.ToString();
            }
            string servicePack = version.ServicePack;
            if (!string.IsNullOrEmpty(servicePack))
            {
                sb.Append(' ');
                sb.Append('(');
                sb.Append(servicePack);
                sb.Append(')');
            }
            return sb.ToString();
        }

        /// <summary>
        /// GetNativeSystemInfo reports the operating system's architecture even when this process
        /// runs as 32-bit under WOW64, so the text describes the OS, not the process. Only x86 and
        /// x64 are named; IA64 and every other value give (unbekannt).
        /// </summary>
        public static string GetPlatform()
        {
            var info = new SYSTEM_INFO();
            GetNativeSystemInfo(ref info);
            switch (info.processorArchitecture)
            {
                case PROCESSOR_ARCHITECTURE_INTEL:
                    return "32 Bit-Betriebssystem";
                case PROCESSOR_ARCHITECTURE_AMD64:
                    return "64 Bit-Betriebssystem";
            }

            return "(unbekannt)";
        }
    }
}
