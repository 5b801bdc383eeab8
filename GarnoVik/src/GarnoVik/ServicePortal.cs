/*
 * Each public call builds an XML request, posts it to the portal URL plus a path, and reads the
 * reply's root element of the same name through the shared post. post always tries to overwrite
 * status, and overwrites errMsg and serviceGatewayURL only when the reply has them, so a field
 * absent from a reply keeps its value from an earlier call. No exception leaves this class: a
 * failure only puts its message in errMsg.
 */
using System;
using System.Security;
using System.Xml;
using VelteTro.Entity;

namespace GarnoVik
{
    /// <summary>
    /// Client for the service portal, which names the service gateway of a user or, after
    /// self-activation, of this machine. Results go into status, errMsg and serviceGatewayURL.
    /// </summary>
    public class ServicePortal
    {
        private string servicePortalURL = "";
        private string userID = "";
        private string userPassword = "";
        /// <summary>
        /// Both requests read userLanguage when they are built, so it must be set before calling
        /// them.
        /// </summary>
        public string userLanguage = "en_US";
        public string status = "";
        public string errMsg = "";
        public string serviceGatewayURL = "";

        public ServicePortal(string servicePortalURL, string userID, string userPassword)
        {
            this.servicePortalURL = servicePortalURL;
            this.userID = userID;
            this.userPassword = userPassword;
        }

        public void requestServiceGateway()
        {
            // The request object turns the id, password and language into the XML body.
            ServicePortalRequestServiceGatewayRequest requestObj = new ServicePortalRequestServiceGatewayRequest(userID, userPassword, userLanguage);
            post("/member/requestservicegateway/", "requestservicegateway", requestObj.ToString());
        }

        /// <summary>
        /// Activates this machine by its hardware identity; the gateway then accepts "auto" as
        /// user and password with the machine id as program key.
        /// </summary>
        public void selfActivate(MachineInfo mi)
        {
            // SecurityElement.Escape keeps &, <, > and quotes in hardware strings from breaking
            // the XML; userLanguage and the tick count are inserted as they are.
            string request = "<selfactivate><cpuid>" + SecurityElement.Escape(mi.CpuID) + "</cpuid><mac>" + SecurityElement.Escape(mi.MacAddress) +
                "</mac><manufacturer>" + SecurityElement.Escape(mi.Manufacturer) + "</manufacturer><product>" + SecurityElement.Escape(mi.ProductName) +
                "</product><machineid>" + SecurityElement.Escape(mi.MachineID) + "</machineid><uuid>" + SecurityElement.Escape(mi.UUID) +
                "</uuid><language>" + userLanguage + "</language><time>" + Environment.TickCount + "</time></selfactivate>";
            post("/member/selfactivate/", "selfactivate", request);
        }

        private void post(string path, string root, string request)
        {
            try
            {
                Obsaza.Utility.SimpleHttp http = Obsaza.Utility.SimpleHttp.getSimpleHttp();
                // A network error, a reply that is not XML, or a missing root or status node all
                // throw here and land in the catch, which leaves status unchanged.
                string response = http.postData(servicePortalURL + path, request);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(response);
                XmlNode rootNode = xmlDoc.SelectSingleNode(root);
                status = rootNode.SelectSingleNode("status").InnerText;
                XmlNode mainNode = rootNode.SelectSingleNode("errmsg");
                if (mainNode != null)
                    errMsg = mainNode.InnerText;
                mainNode = rootNode.SelectSingleNode("servicegateway");
                if (mainNode != null)
                    serviceGatewayURL = "http://" + mainNode.InnerText;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
        }
    }
}
