/*
 * Maps the running Windows version and edition to an integer code. It takes the major and minor
 * version from Environment.OSVersion and looks for edition words in the WMI caption string. Major
 * 5 gives 0 or 1, and 6.0 gives 2 to 5. Any other 6.x gives 6 to 11, and every other major version
 * gives 999. The sign is then flipped on 64-bit systems.
 */
using System;

namespace VelteTro.Handler
{
    public class OSInfo
    {
      

        public static int GetOSCode()
        {
            int retCode = 0;
            OperatingSystem osInfo = System.Environment.OSVersion;

            string wmiDesc = WmiHandler.OperatingSystemCaption;
            bool is64Bit = OsBits.is64Bit();

            if (osInfo.Version.Major == 5)
            {
                 // IndexOf > 0 needs the word after the first character, so "Microsoft Windows XP
                 // Professional" gives 1, but a caption starting with the word would not match.
                 if (wmiDesc.IndexOf("Professional") > 0)
                {
                    retCode = 1;
                }
                else
                {
                    retCode = 0;
                }
            }
            else if (osInfo.Version.Major == 6)
            {
                // Any minor version other than 0, such as 6.1 or 6.2, takes the second branch.
                if (osInfo.Version.Minor == 0)
                {
                    //VISTA
                    if (wmiDesc.IndexOf("Basic") > 0)
                    {
                        retCode = 2;
                    }
                    else if (wmiDesc.IndexOf("Premium") > 0)
                    {
                        retCode = 3;
                    }
                    else if (wmiDesc.IndexOf("Business") > 0)
                    {
                        retCode = 4;
                    }
                    else if (wmiDesc.IndexOf("Ultimate") > 0)
                    {
                        retCode = 5;
                    }
                    else
                    {
                        // A Vista caption with no listed edition word gets the same code as Basic.
                        retCode = 2;
                    }
                }
                else
                {
                     //WIN7
                    if (wmiDesc.IndexOf("Starter") > 0)
                    {
                        retCode = 6;
                    }
                    else if (wmiDesc.IndexOf("Basic") > 0)
                    {
                        retCode = 7;
                    }
                    else if (wmiDesc.IndexOf("Premium") > 0)
                    {
                        retCode = 8;
                    }
                    else if (wmiDesc.IndexOf("Professional") > 0)
                    {
                        retCode = 9;
                    }
                    else if (wmiDesc.IndexOf("Enterprise") > 0)
                    {
                        retCode = 10;
                    }
                    else if (wmiDesc.IndexOf("Ultimate") > 0)
                    {
                        retCode = 11;
                    }
                    else
                    {
                        // An unmatched caption here gets the same code as Starter.
                        retCode = 6;
                    }
                }
            }
            else
            {
                retCode = 999;
            }

            if (is64Bit)
            {
                // For example, 64-bit with Professional in the 6.1 branch gives -9 and 999 gives
                // -999, but a code of 0 stays 0.
                retCode *= -1;
            }
                  

            return retCode;
        }


       
    }

}
