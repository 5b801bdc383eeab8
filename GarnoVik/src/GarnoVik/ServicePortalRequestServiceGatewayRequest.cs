/*
 * Builds the XML body of a gateway request from a user id, a password value and a language, with a
 * fixed service element and the tick count taken at construction. ToString assembles the
 * requestservicegateway element on its first call, keeps its OuterXml in xstr and returns that
 * stored text from then on.
 */
using System;
using System.Xml;
using log4net;

namespace GarnoVik
{
    public class ServicePortalRequestServiceGatewayRequest
    {
        /// <summary>
        /// ROOT names the outer element; service is sent as "1" in every request this class builds.
        /// </summary>
        private static string ROOT = "requestservicegateway",
            service = "1";

        private long time;
        private string uid, pwd, language;
        private XmlDocument xdoc;
        private String xstr = "";

        public ServicePortalRequestServiceGatewayRequest(string uid, string pwd,string language)
        {
            this.language = language;
            this.time = Environment.TickCount;
            this.uid = uid;
            this.pwd = pwd;
        }

        public override string ToString()
        {
            // Builds only while the cached text is empty, so the time element keeps the
            // constructor's tick count and repeated calls return identical text.
            if (xstr.Length == 0)
            {
                this.xdoc = new XmlDocument();

              XmlElement msgnode = xdoc.CreateElement(ROOT);
              msgnode.AppendChild(addTagValue(xdoc, "userid", uid));
              msgnode.AppendChild(addTagValue(xdoc, "hashpwd", pwd));
              msgnode.AppendChild(addTagValue(xdoc, "language", language));
              msgnode.AppendChild(addTagValue(xdoc, "service", service));
              msgnode.AppendChild(addTagValue(xdoc, "time", time.ToString()));
              xdoc.AppendChild(msgnode);

                xstr = xdoc.OuterXml;
            }

            return xstr;
        }

        /// <summary>
        /// Text goes in as a text node, so XmlDocument escapes markup characters in uid, pwd and
        /// the other values.
        /// </summary>
        private  XmlElement addTagValue(XmlDocument xdoc, string tag, string txt)
        {
            XmlElement node = xdoc.CreateElement(tag);
            node.AppendChild(xdoc.CreateTextNode(txt));
            return node;
        }

    }
}
