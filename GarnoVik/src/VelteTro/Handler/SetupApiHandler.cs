/*
 * Lists every device SetupAPI reports through the Win32DeviceMgmt calls and reads class and device
 * names for each one. ProcessorName returns the friendly name, or else the description, of the
 * last device whose class name is "Processor". GetAllDeviceClasses prints class and device details
 * for each device to the console. Both follow the same order: SetupDiGetClassDevsEx, then
 * SetupDiEnumDeviceInfo at indexes 0, 1, 2 and so on until ERROR_NO_MORE_FILES, then
 * SetupDiDestroyDeviceInfoList. The string helpers call their API twice, first with a
 * zero-capacity buffer to learn the size required.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace VelteTro.Handler
{
    public class SetupApiHandler
    {
        public static string ProcessorName()
        {
            IntPtr classGuid = IntPtr.Zero;
            string pszEnumerator = null;
            IntPtr pNewDevInfoSet = IntPtr.Zero;
            string machineName = null;

            // A null class GUID and enumerator with DIGCF_ALLCLASSES request devices of every
            // class, and the null machine name targets the local machine.
            int dwFlags = Win32DeviceMgmt.DIGCF_ALLCLASSES;

        
             pNewDevInfoSet = Win32DeviceMgmt.SetupDiGetClassDevsEx(
                classGuid,
                pszEnumerator,
                IntPtr.Zero,
                dwFlags,
                IntPtr.Zero,
                machineName,
                IntPtr.Zero);

              if (pNewDevInfoSet == IntPtr.Zero)
              {
                  return "";
              }

              int success;
              string processorName = "";

              int devIndex = 0;

              // The loop ends only on ERROR_NO_MORE_FILES.
              while (true)
              {
                  Win32DeviceMgmt.SP_DEVINFO_DATA data = new Win32DeviceMgmt.SP_DEVINFO_DATA();

                  // SetupAPI expects cbSize to hold the marshalled size of the struct, so each
                  // fresh struct sets it before the call.
                  data.cbSize = Marshal.SizeOf(data);
                  data.ClassGuid = Guid.Empty;
                  data.DevInst = 0;

                  success = Win32DeviceMgmt.SetupDiEnumDeviceInfo(pNewDevInfoSet,  devIndex, ref data);

                  if (success == 0)
                  {
                      int error = Win32DeviceMgmt.GetLastError();
                      if (error == Win32DeviceMgmt.ERROR_NO_MORE_FILES)
                      {
                          break; // no more devices
                      }
                      else
                      {
                          // Any other failure still advances the index, so that slot is skipped
                          // and not retried forever.
                          devIndex++;
                      }
                  }
                  else
                  {
                      // processorName is overwritten on each match, so with several Processor
                      // devices the last one listed wins, and with none the result is "".
                      if ("Processor" == GetClassNameFromGuid(data.ClassGuid))
                      {
                          processorName = GetDeviceName(pNewDevInfoSet, data);
                      }

                      devIndex++;
                  }
              }

              // The list is freed only after the loop. The early return above has no list to free.
              Win32DeviceMgmt.SetupDiDestroyDeviceInfoList(pNewDevInfoSet);
          

            return processorName;
        }


        /// <summary>
        /// Walks the same enumeration as ProcessorName but writes each device's fields to the
        /// console. It ends by blocking on Console.ReadKey, so it needs an interactive console.
        /// </summary>
        private static void GetAllDeviceClasses()
        {
            IntPtr classGuid = IntPtr.Zero;
            string pszEnumerator = null;
            IntPtr pNewDevInfoSet = IntPtr.Zero;
            string machineName = null;

            int dwFlags = Win32DeviceMgmt.DIGCF_ALLCLASSES;


            pNewDevInfoSet = Win32DeviceMgmt.SetupDiGetClassDevsEx(
               classGuid,
               pszEnumerator,
               IntPtr.Zero,
               dwFlags,
               IntPtr.Zero,
               machineName,
               IntPtr.Zero);

            if (pNewDevInfoSet == IntPtr.Zero)
            {
                Console.WriteLine("Failed to get device information list");
                return;
            }

            int success;


            int devIndex = 0;

            while (true)
            {
                Win32DeviceMgmt.SP_DEVINFO_DATA data = new Win32DeviceMgmt.SP_DEVINFO_DATA();

                data.cbSize = Marshal.SizeOf(data);
                data.ClassGuid = Guid.Empty;
                data.DevInst = 0;

                success = Win32DeviceMgmt.SetupDiEnumDeviceInfo(pNewDevInfoSet, devIndex, ref data);

                if (success == 0)
                {
                    int error = Win32DeviceMgmt.GetLastError();
                    if (error == Win32DeviceMgmt.ERROR_NO_MORE_FILES)
                    {
                        Console.WriteLine("No more devices in list");
                        Console.WriteLine("***********************");
                        break; // no more devices
                    }
                    else
                    {
                        devIndex++;
                    }
                }
                else
                {
                    Console.WriteLine("Device: {0}", devIndex);
                    Console.WriteLine("\tGuid={0}", data.ClassGuid);
                    Console.WriteLine("\tName={0}", GetClassNameFromGuid(data.ClassGuid));
                    Console.WriteLine("\tDescription={0}", GetClassDescriptionFromGuid(data.ClassGuid));
                    Console.WriteLine("\tInstance Id={0}", GetDeviceInstanceId(pNewDevInfoSet, data));
                    Console.WriteLine("\tDeviceDisp={0}", GetDeviceName(pNewDevInfoSet, data));

                    devIndex++;
                }
            }

            Win32DeviceMgmt.SetupDiDestroyDeviceInfoList(pNewDevInfoSet);

            Console.ReadKey();
        }

        /// <summary>
        /// The first call's result is ignored and only fills requiredSize. The second call uses a
        /// buffer of exactly that capacity, and only a return of 1 yields the name, otherwise "".
        /// </summary>
        private static string GetClassNameFromGuid(Guid guid)
        {
            StringBuilder buf = new StringBuilder(0);

            int fRes, size = 0, requiredSize = 0;

            fRes = Win32DeviceMgmt.SetupDiClassNameFromGuid(ref guid, buf, size, ref requiredSize);

            buf = new StringBuilder(requiredSize);
            size = requiredSize;

            fRes = Win32DeviceMgmt.SetupDiClassNameFromGuid(ref guid, buf, size, ref requiredSize);

            if (fRes == 1)
                return buf.ToString();

            return string.Empty;
        }

        private static string GetDeviceName(IntPtr pNewDevInfoSet, Win32DeviceMgmt.SP_DEVINFO_DATA devInfoData)
        {
            // Both property reads share one fixed 1024-byte buffer. The fallback read's result is
            // not checked.
            UInt32 BUFSIZE = 1024;
            UInt32 RequiredSize = 0;
            UInt32 RegType;
            Byte[] DescrBuffer = new Byte[BUFSIZE];
            
            // get the friendly name
            if (! Win32DeviceMgmt.SetupDiGetDeviceRegistryProperty( pNewDevInfoSet, ref devInfoData, 0x0C /*SPDRP_FRIENDLYNAME*/, out RegType, DescrBuffer, BUFSIZE, out RequiredSize))
            {
                // If can't get friendly name try device description
                Win32DeviceMgmt.SetupDiGetDeviceRegistryProperty( pNewDevInfoSet, ref devInfoData, 0 /*SPDRP_DEVICEDESC*/, out RegType, DescrBuffer, BUFSIZE, out RequiredSize);
            }
            // The whole 1024-byte buffer is decoded and RequiredSize is ignored; the '\0' padding
            // after the name is trimmed, so it is "" if both lookups fail.
            return System.Text.Encoding.Default.GetString(DescrBuffer).TrimEnd('\0');

        }

        /// <summary>
        /// This follows the same two-call sizing as GetClassNameFromGuid, returning "" unless the
        /// second call returns 1.
        /// </summary>
        private static string GetClassDescriptionFromGuid(Guid guid)
        {
            StringBuilder buf = new StringBuilder(0);

            int fRes, size = 0, requiredSize = 0;

            fRes = Win32DeviceMgmt.SetupDiGetClassDescription(ref guid, buf, size, ref requiredSize);

            buf = new StringBuilder(requiredSize);
            size = requiredSize;

            fRes = Win32DeviceMgmt.SetupDiGetClassDescription(ref guid, buf, size, ref requiredSize);

            if (fRes == 1)
                return buf.ToString();

            return string.Empty;
        }

        /// <summary>
        /// DeviceInfoData is a by-value copy, so passing it by ref affects only this copy. The
        /// sizing follows the same two-call pattern.
        /// </summary>
        private static string GetDeviceInstanceId(IntPtr DeviceInfoSet, Win32DeviceMgmt.SP_DEVINFO_DATA DeviceInfoData)
        {
            StringBuilder buf = new StringBuilder(0);

            int fRes, size = 0, requiredSize = 0;

            fRes = Win32DeviceMgmt.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData, buf, size, ref requiredSize);

            buf = new StringBuilder(requiredSize);
            size = requiredSize;

            fRes = Win32DeviceMgmt.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData, buf, size, ref requiredSize);

            if (fRes == 1)
                return buf.ToString();

            return string.Empty;
        }

       
        
    }
}
