/*
 * Declares the setupapi.dll calls for walking devices: SetupDiGetClassDevsEx returns a device
 * information set, SetupDiEnumDeviceInfo steps through it by increasing index until it fails with
 * ERROR_NO_MORE_FILES, the class, instance-id and registry-property calls query one element, and
 * SetupDiDestroyDeviceInfoList releases the set. SetLastError = true keeps each failure code for
 * GetLastError.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VelteTro.Handler
{
    /// <summary>
    /// The setupapi.dll device enumeration that SetupApiHandler uses.
    /// </summary>
    public class Win32DeviceMgmt
    {
        /// <summary>
        /// Asks for devices of every setup class, so the class GUID pointer can be IntPtr.Zero.
        /// </summary>
        public const int DIGCF_ALLCLASSES = 0x00000004;
        public const int ERROR_NO_MORE_FILES = 259;

        [StructLayout(LayoutKind.Sequential)]
        public struct SP_DEVINFO_DATA
        {
            /// <summary>
            /// cbSize must hold Marshal.SizeOf of this struct before it is passed in; the size
            /// differs between 32- and 64-bit processes because Reserved is pointer-sized.
            /// </summary>
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern IntPtr SetupDiGetClassDevsEx(IntPtr ClassGuid, string Enumerator, IntPtr hwndParent, int Flags, IntPtr DeviceInfoSet, string MachineName, IntPtr Reserved);

        /// <summary>
        /// Returns nonzero on success and 0 past the last device, with ERROR_NO_MORE_FILES as the
        /// error.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, int MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiClassNameFromGuid(ref Guid ClassGuid, StringBuilder ClassName, int ClassNameSize, ref int RequiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiGetClassDescription(ref Guid ClassGuid, StringBuilder ClassDescription, int ClassDescriptionSize, ref int RequiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiGetDeviceInstanceId(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, StringBuilder DeviceInstanceId, int DeviceInstanceIdSize, ref int RequiredSize);

        /// <summary>
        /// When the buffer is too small the call fails and reports the size it needs in
        /// RequiredSize.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, uint Property, out uint PropertyRegDataType, byte[] PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize);

        public static int GetLastError()
        {
            // Marshal.GetLastWin32Error returns the code saved right after the last SetLastError
            // call, which the runtime could otherwise overwrite before a native GetLastError runs.
            return Marshal.GetLastWin32Error();
        }
    }
}
