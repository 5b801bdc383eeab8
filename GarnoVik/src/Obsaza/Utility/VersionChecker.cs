/*
 * Compares dotted version strings numerically, one part at a time from the left.
 */
using System;

namespace Obsaza.Utility
{
    public class VersionChecker
    {
        /// <summary>
        /// Returns true when oldver is equal to or higher than newVer, and false when newVer is
        /// higher. Examples: ("1.2.3", "1.2.10") is false because 3 &lt; 10; ("1.3", "1.2.9") is
        /// true at the second part; ("1.2", "1.2.1") is false because oldver runs out of parts;
        /// ("1.2.1", "1.2") is true. A null or "0" newVer gives true, checked before oldver; a null
        /// or "0" oldver then gives false.
        /// </summary>
        public static Boolean isNew(String oldver, String newVer)
        {
            int[] oldverArr = parseVersionArr(oldver);
            int[] newverArr = parseVersionArr(newVer);

            if (newverArr == null)
            {
                return true;
            }
            if (oldverArr == null)
            {
                return false;
            }
            if (newverArr.Length == 1 && newverArr[0] == 0)
            {
                return true;
            }
            if (oldverArr.Length == 1 && oldverArr[0] == 0)
            {
                return false;
            }
            
            int i = 0;
            for (i = 0; i < newverArr.Length; i++)
            {
                if (oldverArr.Length < i + 1)
                {
                    return false;
                }
                if (oldverArr[i] > newverArr[i])
                {
                    return true;
                }
                if (oldverArr[i] < newverArr[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static int[] parseVersionArr(string val)
        {
            String[] strArr =null;
            int[] intArr = null;
            if (val == null)
            {
                return null;
            }
            strArr = val.Split(new char[] { '.' });
            intArr = new int[strArr.Length];
            for (int i = 0; i < strArr.Length; i++)
            {
                // Non-numeric parts, including empty ones such as the middle of "1..2", count as
                // 0.
                intArr[i] = parseInt(strArr[i]);
            }
            return intArr;
        }

        private static int parseInt(string val)
        {
            int i = 0;
            try
            {
                i = int.Parse(val);
            }
            catch (Exception)
            {
            }
            return i;
        }
    }
}
