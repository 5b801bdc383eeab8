// Example of the GarnoVik.dll calls no program here makes: CAS login and region (TalriLor), the
// gateway's per-folder statistics, the system information and OS code (VelteTro).
// Usage: GarnoVikExample.exe user password [portal URL]; without a URL it takes, as DraveLor does,
// the registry value ServicePortalURL under HKCU\software\briveria\BRIVERIA Vibe.
using System;
using GarnoVik;
using TalriLor;
using VelteTro.Entity;
using VelteTro.Handler;

class GarnoVikExample
{
	static void Main(string[] args)
	{
		string uid = args[0], pwd = args[1];
		string portal = args.Length > 2 ? args[2] : RegistryHandler.GetBriveriaBrivetixArenaValue("ServicePortalURL");

		// 1. CAS: the granting ticket, a service ticket with it, then the region.
		CasServer cas = new CasServer(portal + "/cas/tickets", uid, pwd);
		string tgt = cas.GetTgt();
		string ticket = cas.getServiceTicket(tgt);
		Console.WriteLine("TGT: " + tgt + "\nService ticket: " + ticket);
		Console.WriteLine("Region: " + new RssService(portal + "/", ticket).GetRegion());

		// 2. The gateway and a token through the portal, as DraveLor gets them; then the statistics.
		ServicePortal sp = new ServicePortal(portal, uid, pwd);
		sp.requestServiceGateway();
		MachineInfo mi = MachineInfoHandler.getMachineInfo();
		ServiceGateway gateway = new ServiceGateway(sp.serviceGatewayURL, uid, pwd);
		string token = gateway.requestToken(mi, mi.MachineID);
		if (string.IsNullOrEmpty(token)) { Console.WriteLine("No token: " + sp.errMsg); return; }
		gateway.getFileStatistics(uid, token, sp.userLanguage);
		foreach (ServiceGatewayFileStatistics s in gateway.fileStatList)
			Console.WriteLine("Folder " + s.id + " " + s.display + ": " + s.total + " bytes, " + s.percentage + "%");

		// 3. This machine.
		Console.WriteLine(new SystemInfo().toXmlString());
		Console.WriteLine("OS code: " + OSInfo.GetOSCode());
	}
}
