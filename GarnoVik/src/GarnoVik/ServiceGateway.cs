/*
 * Talks to a service gateway over HTTP and keeps the results in public fields. Each call builds a
 * request object, posts its text to a path under serviceGatewayURL, parses the XML reply, and
 * copies the nodes it finds into fields. requestToken uses the stored credentials and returns a
 * token. It also sets the relay URLs and packageDisplay. getFileStatistics takes a uid and token
 * from its caller and refills fileStatList. Both calls write the shared status field, so it holds
 * whatever the most recent reply set.
 */
using System;
using System.Xml;

namespace GarnoVik
{
    public class ServiceGateway
    {

        /// <summary>
        /// The logger is named after this class through reflection on the current method's
        /// declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        private string serviceGatewayURL = "";
        /// <summary>
        /// Both calls overwrite this only when their reply has a status node, so a reply without
        /// one leaves the other call's value in place.
        /// </summary>
        public string status = "";
        public string errMsg = "";

        /// <summary>
        /// Only requestToken sends these credentials.
        /// </summary>
        private string userID = "";
        private string userPassword = "";

        /// <summary>
        /// Holds ServiceGatewayFileStatistics items in an untyped ArrayList, so readers must cast
        /// each entry.
        /// </summary>
        public System.Collections.ArrayList fileStatList = new System.Collections.ArrayList();
        public string infoRelayURL = "";
        public string fileRelayURL = "";
        /// <summary>
        /// rssUrl and contentrelay start as the literal text of their own names until requestToken
        /// finds the matching node.
        /// </summary>
        public string rssUrl = "rssUrl";
        public string contentrelay = "contentrelay";
        public string packageDisplay = "";

        public ServiceGateway(string serviceGatewayURL, string userID, string userPassword)
        {
            this.serviceGatewayURL = serviceGatewayURL;
            this.userID = userID;
            this.userPassword = userPassword;
        }

        /// <summary>
        /// Results go into status and fileStatList. The return value is null on success and ""
        /// after any exception.
        /// </summary>
        public string getFileStatistics(string uid, string token, string language)
        {
            string response;
            // The result is null unless the catch sets it to "", so callers tell success from
            // failure by null.
            string result = null;
            XmlDocument xmlDoc = new XmlDocument();
            
            try
            {
                ServiceGatewayGetFileStatisticsRequest requestObj;
                requestObj = new ServiceGatewayGetFileStatisticsRequest(uid, token, language);

                Obsaza.Utility.SimpleHttp http = Obsaza.Utility.SimpleHttp.getSimpleHttp();
                // The request body is the request object's ToString text.
                response = http.postData(serviceGatewayURL + "/member/getfilestatistics/", requestObj.ToString());
                xmlDoc.LoadXml(response);

                XmlNode rootNode;
                // The root element must be named getfilestatistics, because any other root makes
                // rootNode null and the next line throws, which returns "".
                rootNode = xmlDoc.SelectSingleNode("getfilestatistics");
                XmlNode mainNode = rootNode.SelectSingleNode("status");
                // A missing status node leaves status at its previous value.
                if (mainNode != null)
                    status = mainNode.InnerText;
                // The list is cleared only when status is "0". On any other status it keeps the
                // earlier results.
                if (status == "0")
                {
                    XmlNodeList subNodes = rootNode.SelectNodes("statistics");
                    fileStatList.Clear();
                    foreach (XmlNode subNode in subNodes)
                    {
                        ServiceGatewayFileStatistics fileStat = new ServiceGatewayFileStatistics();
                        // A missing child node throws and is caught below, leaving the list partly
                        // filled.
                        fileStat.id = subNode.SelectSingleNode("id").InnerText;
                        fileStat.display = subNode.SelectSingleNode("display").InnerText;
                        // The display text arrives encoded and is passed through
                        // SimpleBase64.Decode before it is stored.
                        fileStat.display = Obsaza.Utility.SimpleBase64.Decode(fileStat.display);
                        // A non-numeric total becomes -1 through Convert2Long.
                        fileStat.total = Convert2Long(subNode.SelectSingleNode("total").InnerText);
                        // The percentage is kept as raw text with no numeric parsing.
                        fileStat.percentage = subNode.SelectSingleNode("percentage").InnerText;
                        fileStatList.Add(fileStat);
                    }
                }
                xmlDoc = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("requestToken error :" + ex.Message);
                result = "";
            }
            return result;
        }

        private void logit(String logstr)
        {
        }

        /// <summary>
        /// Returns the token, "" on any failure, or null if the reply has no token node. The relay
        /// URLs, status and packageDisplay are stored as side effects.
        /// </summary>
        public string requestToken(VelteTro.Entity.MachineInfo mi, String progkey)
        {
            logit("RT1");
            string response;
            // This stays null when the reply has no token node, which is how that case differs
            // from the "" set on an exception.
            string tokenString = null;
            logit("RT2");
            XmlDocument xmlDoc = new XmlDocument();
            logit("RT3");

            try
            {
                logit("RT4");

                ServiceGatewayRequestTokenRequest requestObj;
                logit("RT5");
                requestObj = new ServiceGatewayRequestTokenRequest(userID, userPassword, progkey);
                logit("RT5-srt" + requestObj.ToString());
                Obsaza.Utility.SimpleHttp http = Obsaza.Utility.SimpleHttp.getSimpleHttp();
                logit("RT6");

                response = http.postData(serviceGatewayURL + "/member/requesttoken/", requestObj.ToString());
                logit("RT7");
                xmlDoc.LoadXml(response);
                logit("RT8");
                XmlNode rootNode, subNode;
                // The root element must be named aaa, or rootNode is null and the next line
                // throws, returning "".
                rootNode = xmlDoc.SelectSingleNode("aaa");

                XmlNode mainNode = rootNode.SelectSingleNode("status");
                if (mainNode != null)
                    status = mainNode.InnerText;
                // Fields set before a later exception keep their new values even though the method
                // then returns "".
                mainNode = rootNode.SelectSingleNode("token");
                if (mainNode != null)
                    tokenString = mainNode.InnerText;

                mainNode = rootNode.SelectSingleNode("inforelay");
                if (mainNode != null)
                    infoRelayURL = "http://" + mainNode.InnerText + "/";
                mainNode = rootNode.SelectSingleNode("filerelay");
                if (mainNode != null)
                    fileRelayURL = "http://" + mainNode.InnerText + "/";
                mainNode = rootNode.SelectSingleNode("rssrelay");
                if (mainNode != null)
                    rssUrl = "http://" + mainNode.InnerText + "/";
                mainNode = rootNode.SelectSingleNode("contentrelay");
                if (mainNode != null)
                    contentrelay = "http://" + mainNode.InnerText + "/";
                // package/display is required. If it is missing, the exception replaces an already
                // parsed token with "".
                subNode = rootNode.SelectSingleNode("package");
                packageDisplay = subNode.SelectSingleNode("display").InnerText;
                logit("RT9");
                xmlDoc = null;
            }
            catch (Exception ex)
            {
                logit("RT-ex:" + ex.Message);
                Console.WriteLine("requestToken error :" + ex.Message);
                tokenString = "";
            }
            logit("RT-end");
            logit("RT-tokenString:" + tokenString);
            return tokenString;
        }

        /// <summary>
        /// Only FormatException maps to -1. Null or out-of-range input throws to the caller.
        /// </summary>
        public long Convert2Long(string text)
        {
            try
            {
                // long.Parse uses the current culture, e.g. "42" gives 42 and "abc" gives -1. In
                // getFileStatistics an overflowing total is caught there and makes that call
                // return "".
                return long.Parse(text);
            }
            catch (FormatException)
            {
                return -1;
            }
        }

        /// <summary>
        /// Only FormatException maps to 0. Other parse exceptions reach the caller.
        /// </summary>
        public float Convert2Float(string text)
        {
            try
            {
                // The text is parsed as a double and then cast, so "1e300" becomes float infinity
                // instead of throwing.
                return (float)Double.Parse(text);
            }
            catch (FormatException)
            {
                return 0;
            }
        }
    }
}
