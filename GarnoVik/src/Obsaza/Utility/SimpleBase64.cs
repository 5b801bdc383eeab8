using System;
using System.Text;

namespace Obsaza.Utility
{
    public class SimpleBase64
    {
        public static String Encode(Byte[] weba1)
        {
            String W = null;
            try
            {
                W = Convert.ToBase64String(weba1, 0, weba1.Length);
                if ((!(weba1 == null)) & weba1.Length > 0)
                {
                    System.Array.Clear(weba1, 0, weba1.Length - 1);
                }
                weba1 = null;

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                weba1 = null;
                W = "";
            }
            return W;
        }

        public static String Encode(String WEStr)
        {
            return Encode(Encoding.UTF8.GetBytes(WEStr));
        }

        public static String Decode(String WEStr)
        {
            String W = null;
            Byte[] weba1;
            try
            {
                weba1 = Convert.FromBase64String(WEStr);
                W = Encoding.UTF8.GetString(weba1, 0, weba1.Length);
                if ((!(weba1 == null)) && weba1.Length > 0)
                {
                    System.Array.Clear(weba1, 0, weba1.Length - 1);
                }
                weba1 = null;


            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
                weba1 = null;
                W = "";
            }
            return W;
        }
    }
}
