/*
 * Builds the XML body of a file-statistics request from a user id, token and language, stamped
 * with the tick count taken when the object is created. ToString assembles a getfilestatistics
 * element holding userid, token, language and time children, keeps the resulting OuterXml in xstr
 * and returns that stored text on every later call.
 */
using System;
using System.Xml;
using log4net;

namespace GarnoVik
{
    public class ServiceGatewayGetFileStatisticsRequest
    {
        private static string ROOT = "getfilestatistics";

        /// <summary>
        /// Milliseconds since system start, read once in the constructor, so the time element stays
        /// the same however often ToString runs.
        /// </summary>
        private  long time;
        private  string uid, language, token;
        private  XmlDocument xdoc;
        private String xstr = "";

        public ServiceGatewayGetFileStatisticsRequest(string uid, string token,string language)
        {
            time = Environment.TickCount;
            this.uid = uid;
            this.token = token;
            this.language = language;
        }
        public override String ToString()
        {
            // An empty xstr means the XML has not been built yet. After the first call the
            // document is never rebuilt, so fields cannot change the returned text.
            if (xstr.Length == 0)
            {
                xdoc = new XmlDocument();
                
                XmlElement msgnode = xdoc.CreateElement(ROOT);
                msgnode.AppendChild(addTagValue(xdoc, "userid", uid));
                msgnode.AppendChild(addTagValue(xdoc, "token", token));
                msgnode.AppendChild(addTagValue(xdoc, "language", language));
                msgnode.AppendChild(addTagValue(xdoc, "time", time.ToString()));
                xdoc.AppendChild(msgnode);

                xstr = xdoc.OuterXml;
            }

            return xstr;
        }

        /// <summary>
        /// The value goes into a text node, so XmlDocument escapes characters such as &lt; and
        /// &amp; when OuterXml is produced.
        /// </summary>
        private  XmlElement addTagValue(XmlDocument xdoc, string tag, string txt)
        {
            XmlElement node = xdoc.CreateElement(tag);
            node.AppendChild(xdoc.CreateTextNode(txt));
            return node;
        }
    }
}
