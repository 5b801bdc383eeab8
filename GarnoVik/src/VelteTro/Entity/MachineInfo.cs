using System;

namespace VelteTro.Entity
{
    /// <summary>
    /// What identifies this machine to the service: filled by MachineInfoHandler.getMachineInfo.
    /// </summary>
    public class MachineInfo
    {
        public string CpuID = "";
        public string MacAddress = "";
        public string Manufacturer = "";
        public string ProductName = "";
        public string MachineID = "";
        public string UUID = "";
        public string version = "";
    }
}
