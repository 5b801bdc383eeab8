/*
 * Builds the XML body of a token request: a <requesttoken> root holding userid, hashpwd, progkey
 * and time, serialized on the first ToString and returned from the cache afterwards.
 */
using System;
using System.Xml;

namespace GarnoVik
{
    public class ServiceGatewayRequestTokenRequest
    {
        private static string ROOT = "requesttoken";

        private long time;
        private string uid, pwd, progkey;
        private XmlDocument xdoc;
        private String xstr = "";

        public ServiceGatewayRequestTokenRequest(string uid, string pwd, string progkey)
        {
            // Environment.TickCount is taken when the object is created, not when it is
            // serialized; it is an int of milliseconds since system start that can be negative
            // after wrapping, and widening to long keeps that sign.
            time = Environment.TickCount;
            this.uid = uid;
            this.pwd = pwd;
            this.progkey = progkey;
        }

        public override String ToString()
        {
            if (xstr.Length == 0)
            {
                xdoc = new XmlDocument();

                XmlElement msgnode = xdoc.CreateElement(ROOT);
                msgnode.AppendChild(addTagValue(xdoc, "userid", uid));
                // The pwd argument is written unchanged under the hashpwd tag; nothing here hashes
                // it.
                msgnode.AppendChild(addTagValue(xdoc, "hashpwd", pwd));
                msgnode.AppendChild(addTagValue(xdoc, "progkey", progkey));
                msgnode.AppendChild(addTagValue(xdoc, "time", time.ToString()));
                xdoc.AppendChild(msgnode);

                xstr = xdoc.OuterXml;
            }

            return xstr;
        }

        private XmlElement addTagValue(XmlDocument xdoc, string tag, string txt)
        {
            XmlElement node = xdoc.CreateElement(tag);
            node.AppendChild(xdoc.CreateTextNode(txt));
            return node;
        }
    }
}
