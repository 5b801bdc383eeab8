/*
 * Sends login and ticket requests over HTTP POST through SimpleHttp.getSimpleHttp and returns text
 * taken from the replies. GetTgt posts the stored uid and pwd and extracts the form action, while
 * getServiceTicket posts a single space to a caller-given URL. Any exception from a post is
 * swallowed, leaving an empty response.
 */
using System;

namespace TalriLor
{
    public class CasServer
    {
        private String url;
        private String uid;
        private String pwd;
        public String status = "";
        public String errMsg = "";

        public CasServer(String url, String uid, String pwd)
        {
            this.url = url;
            this.uid = uid;
            this.pwd = pwd;
        }

        /// <summary>
        /// The url parameter hides the url field, so the constructor's URL is ignored here. A
        /// failed post returns "".
        /// </summary>
        public String getServiceTicket(String url)
        {
            Obsaza.Utility.SimpleHttp http = Obsaza.Utility.SimpleHttp.getSimpleHttp();
            String response = "";
            try
            {
                response = http.postData(url, " ", false);
            }
            catch { }
            return response;
        }

        /// <summary>
        /// Posts the credentials and extracts the form action from the reply. For `action="abc"
        /// method` this returns "abc". Returns null when the reply has no action or extraction throws.
        /// </summary>
        public String GetTgt()
        {
            Obsaza.Utility.SimpleHttp http = Obsaza.Utility.SimpleHttp.getSimpleHttp();
            // A null uid or pwd makes Uri.EscapeDataString throw here, outside both try blocks.
            String command = "username=" + Uri.EscapeDataString(uid) + "&password=" + Uri.EscapeDataString(pwd);
            String response = "";
            try
            {
                response = http.postData(url, command, false);
            }
            catch { }
           
            try
            {
                // When "action=" is missing, IndexOf gives -1, so start is -1 + 7 = 6, which is
                // below 7 and returns null.
                int start = response.IndexOf("action=") + "action=".Length;
                if (start < "action=".Length) return null;
                int end = response.IndexOf("\" method", start);
                // The +1 skips the opening quote. If `" method` is absent, end is -1, the length
                // is negative, and Substring throws.
                response = response.Substring(start + 1, end - start - 1);
                return response;
            }
            catch { return null; }
        }
    }
}
