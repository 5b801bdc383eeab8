using System;
using System.Collections.Generic;
using System.Management;
using Obsaza.Utility;
using VelteTro.Entity;

namespace VelteTro.Handler
{
   public class MachineInfoHandler
    {
       /// <summary>
       /// Field separator is the control character U+0002, which ordinary hardware strings are
       /// unlikely to contain.
       /// </summary>
       private const char spliter2 = '\u0002';

       public static MachineInfo getMachineInfo()
       {
           MachineInfo mi = new MachineInfo();
           string mstr = "";
           mstr = RegistryHandler.GetBriveriaBrivetixArenaValue("MachineInfo");
           string pahex = RegistryHandler.GetBriveriaBrivetixArenaValue("ProductKey");
           // The product key is stored as hex RC4 ciphertext; decrypting it yields the password
           // for the outer layer of the cached string.
           string paPassword = Rc4.DeHexRC4(pahex, "PRODUCT_KEY_SECRET");
           // Two decryption layers: first with the product-key password, then with SimpleEncrypt's
           // default, the reverse of the two-step encryption used when the string is written
           // below.
           mstr = SimpleEncrypt.StringDecrypt(SimpleEncrypt.StringDecrypt(mstr, paPassword));
           // Six or more fields count as a valid stored string, and extra fields are ignored.
           // Anything else rebuilds every value from WMI.
           if (mstr.Split(spliter2).Length >= 6)
           {
               mi.CpuID = mstr.Split(spliter2).GetValue(0).ToString();
               mi.MacAddress = mstr.Split(spliter2).GetValue(1).ToString();
               mi.Manufacturer = mstr.Split(spliter2).GetValue(2).ToString();
               mi.ProductName = mstr.Split(spliter2).GetValue(3).ToString();
               mi.MachineID = mstr.Split(spliter2).GetValue(4).ToString();
               mi.UUID = mstr.Split(spliter2).GetValue(5).ToString();
           }
           else
           {
               mstr = "";
               mi.CpuID = getCpuID();
               mi.MacAddress = getMacAddress();
               mi.Manufacturer = getManufacturer();
               mi.ProductName = getProductName();
               mi.MachineID = getMachineID();
               // When the system manufacturer does not contain the vendor name checked here
               // (case-insensitively), the baseboard's manufacturer, product and serial number
               // replace the three system values.
               if (mi.Manufacturer.ToLower().IndexOf("briveria") < 0)
               {
                   mi.Manufacturer = getMBManufacturer();
                   mi.ProductName = getMBProductName();
                   mi.MachineID = getMBMachineID();
               }
               mi.UUID = getUUID();
               // Fields in the fixed order CpuID, MacAddress, Manufacturer, ProductName,
               // MachineID, UUID, matching the indexes read above.
               mstr = "" + mi.CpuID + "" + spliter2 + "" + mi.MacAddress + "" + spliter2 + "" + mi.Manufacturer + "" + spliter2 + "" + mi.ProductName + "" + spliter2 + "" + mi.MachineID + "" + spliter2 + "" + mi.UUID;
               // Encrypted with the default first and the product-key password second, so the read
               // path above can peel the layers in reverse.
               mstr = SimpleEncrypt.StringEncrypt(SimpleEncrypt.StringEncrypt(mstr), paPassword);

               RegistryHandler.SetBriveriaBrivetixArenaValue("MachineInfo", mstr);
           }
           // Runs on both paths, after any write of the stored string.
           RegistryHandler.OverrideMachineInfo(mi);
           return mi;
       }
       /// <summary>
       /// Shared by all helpers, so each WMI class object is created once. Win32_BaseBoard,
       /// Win32_ComputerSystem and Win32_ComputerSystemProduct are each reused by more than one
       /// helper.
       /// </summary>
       private static Dictionary<string, ManagementClass> classCache = new Dictionary<string, ManagementClass>();
       /// <summary>
       /// Returns ProcessorId. With several processors the last instance enumerated wins, and no
       /// instances gives an empty string. Any exception, such as a null property value, gives
       /// "unknow".
       /// </summary>
       static string getCpuID()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_Processor"))
               {
                   mc = classCache["Win32_Processor"];
               }
               else
               {
                   mc = new ManagementClass("Win32_Processor");
                   classCache.Add("Win32_Processor",mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["ProcessorId"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }

       /// <summary>
       /// Manufacturer of the last Win32_BaseBoard instance.
       /// </summary>
       static string getMBManufacturer()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_BaseBoard"))
               {
                   mc = classCache["Win32_BaseBoard"];
               }
               else
               {
                   mc = new ManagementClass("Win32_BaseBoard");
                   classCache.Add("Win32_BaseBoard", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["Manufacturer"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }
       /// <summary>
       /// Manufacturer of the last Win32_ComputerSystem instance.
       /// </summary>
       static string getManufacturer()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_ComputerSystem"))
               {
                   mc = classCache["Win32_ComputerSystem"];
               }
               else
               {
                   mc = new ManagementClass("Win32_ComputerSystem");
                   classCache.Add("Win32_ComputerSystem", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["Manufacturer"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }

       /// <summary>
       /// Product of the last Win32_BaseBoard instance, used as the product name when the baseboard
       /// values are chosen.
       /// </summary>
       static string getMBProductName()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_BaseBoard"))
               {
                   mc = classCache["Win32_BaseBoard"];
               }
               else
               {
                   mc = new ManagementClass("Win32_BaseBoard");
                   classCache.Add("Win32_BaseBoard", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["Product"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }
       /// <summary>
       /// Model of the last Win32_ComputerSystem instance, used as the product name.
       /// </summary>
       static string getProductName()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_ComputerSystem"))
               {
                   mc = classCache["Win32_ComputerSystem"];
               }
               else
               {
                   mc = new ManagementClass("Win32_ComputerSystem");
                   classCache.Add("Win32_ComputerSystem", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["Model"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }

       /// <summary>
       /// Takes the first adapter whose Description contains "10/100" or "Ethernet" after its first
       /// character, and returns that adapter's MAC with the colons removed, so 17 characters
       /// become 12. No match returns an empty string. A null Description or MACAddress on any
       /// adapter checked throws, and the method returns "unknow".
       /// </summary>
       static string getMacAddress()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_NetworkAdapter"))
               {
                   mc = classCache["Win32_NetworkAdapter"];
               }
               else
               {
                   mc = new ManagementClass("Win32_NetworkAdapter");
                   classCache.Add("Win32_NetworkAdapter", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               string str = "";
               foreach (ManagementObject mo1 in moc)
               {
                   str = mo1.Properties["Description"].Value.ToString();
                   if (str.IndexOf("10/100") > 0 || str.IndexOf("Ethernet") > 0)
                   {
                       strID = mo1.Properties["MACAddress"].Value.ToString();
                       strID = strID.Replace(@":", "");
                       break;
                   }
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }

       /// <summary>
       /// SerialNumber of the last Win32_BaseBoard instance, used as the machine id.
       /// </summary>
       static string getMBMachineID()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_BaseBoard"))
               {
                   mc = classCache["Win32_BaseBoard"];
               }
               else
               {
                   mc = new ManagementClass("Win32_BaseBoard");
                   classCache.Add("Win32_BaseBoard", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["SerialNumber"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }

       /// <summary>
       /// IdentifyingNumber of the last Win32_ComputerSystemProduct instance.
       /// </summary>
       static string getMachineID()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_ComputerSystemProduct"))
               {
                   mc = classCache["Win32_ComputerSystemProduct"];
               }
               else
               {
                   mc = new ManagementClass("Win32_ComputerSystemProduct");
                   classCache.Add("Win32_ComputerSystemProduct", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["IdentifyingNumber"].Value.ToString();
               }
               moc = null;
               mc = null;
               return strID;
           }
           catch
           {
               return "unknow";
           }
       }

       /// <summary>
       /// Reads the UUID and reverses the byte order of each dash-separated group except the last,
       /// two hex digits at a time. Example: 00112233-4455-6677-8899-AABBCCDDEEFF becomes
       /// 33221100-5544-7766-9988-AABBCCDDEEFF.
       /// </summary>
       static string getUUID()
       {
           try
           {
               String strID = "";
               ManagementClass mc;
               if (classCache.ContainsKey("Win32_ComputerSystemProduct"))
               {
                   mc = classCache["Win32_ComputerSystemProduct"];
               }
               else
               {
                   mc = new ManagementClass("Win32_ComputerSystemProduct");
                   classCache.Add("Win32_ComputerSystemProduct", mc);
               }
               ManagementObjectCollection moc = mc.GetInstances();
               foreach (ManagementObject mo1 in moc)
               {
                   strID = mo1.Properties["UUID"].Value.ToString();
               }
               string[] uidArr = null;
               int i = 0, j = 0;

               {
                   // An empty UUID splits into one empty group, so the loop is skipped and an
                   // empty string is returned.
                   uidArr = strID.Split(new char[] { '-' });
                   strID = "";
                   for (i = 0; i <= uidArr.Length - 2; i++)
                   {
                       for (j = 1; j <= uidArr[i].Length / 2; j++)
                       {
                           strID += uidArr[i].Substring(uidArr[i].Length - j * 2, 2);
                       }
                       strID += "-";
                   }
                   strID += uidArr[uidArr.Length - 1];
                   moc = null;
                   mc = null;
                   return strID;
               }

           }
           catch
           {
               return "unknow";
           }
       }
    }
}
