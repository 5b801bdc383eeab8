/*
 * Builds the XML body of a remove request: a <remove> root holding token, scrip, userid and
 * fileid, serialized on the first ToString and returned from the cache on later calls.
 */
using System;
using System.Xml;

namespace GarnoVik
{
    public class InfoRelayRemoveRequest
    {
        private static string ROOT = "remove";

        private string token, scrip, userid, fileid;
        private XmlDocument xdoc;
        private String xstr = "";

        public InfoRelayRemoveRequest(string token, string scrip, string userid, string fileid)
        {
            this.token = token;
            this.scrip = scrip;
            this.userid = userid;
            this.fileid = fileid;
        }

        public override String ToString()
        {
            // An empty xstr means not yet built; the output always has a root element, so once
            // built it is never empty again.
            if (xstr.Length == 0)
            {
                xdoc = new XmlDocument();

                XmlElement msgnode = xdoc.CreateElement(ROOT);
                msgnode.AppendChild(addTagValue(xdoc, "token", token));
                msgnode.AppendChild(addTagValue(xdoc, "scrip", scrip));
                msgnode.AppendChild(addTagValue(xdoc, "userid", userid));
                msgnode.AppendChild(addTagValue(xdoc, "fileid", fileid));
                xdoc.AppendChild(msgnode);

                xstr = xdoc.OuterXml;
            }

            return xstr;
        }

        private XmlElement addTagValue(XmlDocument xdoc, string tag, string txt)
        {
            XmlElement node = xdoc.CreateElement(tag);
            // A text node lets XmlDocument escape characters such as < and & in the value when
            // OuterXml is written.
            node.AppendChild(xdoc.CreateTextNode(txt));
            return node;
        }
    }
}
