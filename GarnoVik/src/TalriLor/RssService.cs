/*
 * Issues a GET to the base URL plus "getregion/", so the URL needs a trailing slash. The ticket,
 * status and errMsg fields go unused.
 */
using System;
using Obsaza.Utility;

namespace TalriLor
{
    public class RssService
    {
        private String url;
        private String ticket;
        public string status = "";
        public string errMsg = "";

        public RssService(String url, String ticket)
        {
            this.url = url;
            this.ticket = ticket;
        }

        public string GetRegion()
        {
            return SimpleHttp.SimplyGet(url+"getregion/");
        }
    }
}
