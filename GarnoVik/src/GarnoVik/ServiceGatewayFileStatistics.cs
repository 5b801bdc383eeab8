/*
 * Plain holder for one file statistic: id, display text, percentage and total.
 */
using log4net;

namespace GarnoVik
{
    public class ServiceGatewayFileStatistics
    {
        public long total = 0;
        public string id = "", display = "", percentage = "";
    }
}
