/*
 * Runs a command-line client that signs in to a storage service and then uploads, downloads or
 * browses files and folders. Main reads the arguments and obtains a service gateway, either by
 * self-activation or with a user ID and password. It then gets a token from that gateway and
 * stores the token, user ID and relay URLs in static fields. Each command builds its relays from
 * those fields through newInfoRelay and newFileRelay. Progress and status are reported through
 * RegistryHandler.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using VelteTro.Entity;
using VelteTro.Handler;
namespace DraveLor
{
	class Commander
	{
		/// <summary>
		/// Upload and photoupload create programPath and uploadPath before transferring anything.
		/// </summary>
		static private string programPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\BrivetixStorageCommandlineTool";
		static private string trunkPath = programPath + "\\Trunk";
		static private string uploadPath = programPath + "\\Workarea";
		static private string notUploadedPath = programPath + "\\Upload to Brivetix Storage\\Not uploaded files";
		/// <summary>
		/// Used as the portal address unless the registry setting read in Main is non-empty.
		/// </summary>
		static private string servicePortalURL = "http://sp.storage-portal.example";
		static private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		static private string versionString = "2.0.0";
		/// <summary>
		/// These are set in Main once a token is obtained, and the relay factories copy them into
		/// each relay, so no relay should be built before that point.
		/// </summary>
		static private string infoRelayURL, fileRelayURL, token, userID;
		static private bool overWrite;

		[STAThread]
		private static void Main(string[] args)
		{
			BasicConfigurator.Configure();

			/* format:
			 *	xMagic user pass operate filefullpath homeRootFolderID
			 *	
			 */

			if (args.Length < 5)
			{
				// Fewer than five arguments only prints usage and sets the PARAMETER status; the
				// sixth argument is optional.
				PrintManual();
				return;
			}

			MachineInfo mi = MachineInfoHandler.getMachineInfo();
			RegistryHandler.ResetFileProgress();
			string portalSetting = RegistryHandler.GetBriveriaBrivetixArenaValue("ServicePortalURL");
			// An empty registry value means no setting, so the default address is kept.
			if (portalSetting != "") servicePortalURL = portalSetting;

			string uid = args[0];
			string pwd = args[1];
			string cmd = args[2];
			string targetPath = args[3];
			string rootFolderID = args[4];
			string serviceGateway = "";
			// When both the user ID and the password are "auto", the gateway comes from
			// machine-based activation; "auto" is still stored as userID further down.
			if ((uid == "auto") && (pwd == "auto")) {
				serviceGateway = selfActivate(mi);
			} else {
				serviceGateway = requestServiceGateway(uid, pwd);
			}

			// Both gateway paths return null on failure, and Main stops with a warning.
			if ((serviceGateway == null) || (serviceGateway.Length == 0)) {
				log.Warn("Can Not Get ServiceGateway");
				return;
			}
			GarnoVik.ServiceGateway gateway = new GarnoVik.ServiceGateway(serviceGateway, uid, pwd);
			token = gateway.requestToken(mi, mi.MachineID);
			if (string.IsNullOrEmpty(token)) {
				log.Warn("Can Not Get Token");
				return;
			}
			userID = uid;
			infoRelayURL = gateway.infoRelayURL;
			fileRelayURL = gateway.fileRelayURL;
			// For example, the arguments tom tom123 upload c:\a.jpg "My Photo" /o give overWrite =
			// true; the match is exact, so "/O" leaves it false.
			overWrite = args.Length > 5 && args[5] == "/o";
			log.Info("Welcome to use DraveLor Commander! version:" + versionString);
			switch (cmd)
			{
				case "upload":
					upload(targetPath, rootFolderID, mi);
					break;
				case "photoupload":
					photoupload(targetPath, rootFolderID, mi);
					break;
				case "photobrowse":
					photobrowse(mi);
					break;
				// For download, args[4] is the remote item ID and args[3] the local destination,
				// the opposite roles from upload.
				case "download":
					download(rootFolderID, targetPath, mi);

					break;
				case "browse":
					GarnoVik.InfoRelay browserRelay = newInfoRelay();
          browserRelay.browseFolderXML(targetPath, rootFolderID, mi);
					break;
				case "utilitybrowse":
					GarnoVik.InfoRelay utilBrowserRelay = newInfoRelay();
					utilBrowserRelay.utilityBrowseFolderXML(targetPath, rootFolderID, mi);
					break;
				default:
					log.Warn("Parameter fail, no valid command!");
					break;
			}
			// This also runs after a command returns early, but not after Main's own early
			// returns.
			RegistryHandler.SetProcessing(false);
			log.Info("Complete!");

		}
		static void PrintManual()
		{
			
				Console.WriteLine("Arguments: userid password command fullfilepath(or fullfolderpath) rootfolder");
				Console.WriteLine("Add /o in the end to override existed file");
				Console.WriteLine("Ex: VelteTro tom tom123 upload e:\\photos \"My Photo\"");
				Console.WriteLine("Ex: VelteTro tom tom123 upload c:\\a.jpg \"My Photo\" /o");
				Console.WriteLine("NOTE: Fill \"auto\" in userid and password for automatic activation!");
				Console.WriteLine("Ex: VelteTro auto auto upload c:\\a.jpg \"My Photo\"");

			RegistryHandler.SetStatus(RegistryHandler.STATUS.PARAMETER);
			
		}
		/// <summary>
		/// Asks the info relay whether the ID names a folder: "FOLDER" downloads the whole folder,
		/// and any other answer downloads a single file.
		/// </summary>
		static void download(string rootID, string downloadFilePath, MachineInfo mi)
		{
			GarnoVik.FileRelay fileRelay = newFileRelay();
      GarnoVik.InfoRelay infoRelay = newInfoRelay();
      RegistryHandler.SetProcessing(true);
      if (infoRelay.checkFolderOrFile(rootID, mi) == "FOLDER") {
        fileRelay.downloadFolder(downloadFilePath, rootID);
        return;
      }
      fileRelay.downloadFile(downloadFilePath, rootID, mi);
		}
		/// <summary>
		/// Resolves the named root folder (default "My Photos") at top level by passing an empty
		/// parent ID. An empty ID sets ACTIVATION_FAIL and stops. Otherwise a directory is uploaded
		/// with an empty third argument, and a single file goes straight into that root.
		/// </summary>
		static void upload(string uploadFilePath, string rootFolder, MachineInfo mi)
		{

			if (!Directory.Exists(uploadFilePath) && !File.Exists(uploadFilePath))
			{
				log.Warn("File or Folder not existed");
				RegistryHandler.SetStatus(RegistryHandler.STATUS.PARAMETER);
				return;
			}
			if (rootFolder == "") {
				rootFolder = "My Photos";
			}
			Directory.CreateDirectory(programPath);
			Directory.CreateDirectory(uploadPath);

			string uploadParentFolderID;
			GarnoVik.InfoRelay infoRelay = newInfoRelay();
			GarnoVik.FileRelay fileRelay = newFileRelay();
			
			uploadParentFolderID = infoRelay.getCurrentFolderID(rootFolder, "", mi);
			if (uploadParentFolderID == "")
			{
				log.Warn("Parameter fail!");
				RegistryHandler.SetStatus(RegistryHandler.STATUS.ACTIVATION_FAIL);
				return;
			}
			RegistryHandler.SetProcessing(true);

			//UL file dstFolderID
			if (Directory.Exists(uploadFilePath))
			{
				//file to LorraVel
				fileRelay.uploadFolder(uploadFilePath, uploadParentFolderID, "", mi);

			}
			else
			{
				fileRelay.uploadFile(uploadFilePath, uploadParentFolderID);


			}
		}
		/// <summary>
		/// Always uses "My Photos" as the base folder, and rootFolder names a place beneath it. For
		/// example, photoupload c:\a.jpg "Trip" resolves the "My Photos" ID, then the ID of "Trip"
		/// under it, and uploads the file there. For a directory, rootFolder is passed to
		/// uploadFolder instead.
		/// </summary>
		static void photoupload(string uploadFilePath, string rootFolder, MachineInfo mi)
		{
			if (!Directory.Exists(uploadFilePath) && !File.Exists(uploadFilePath))
			{
				log.Warn("File or Folder not existed");
				RegistryHandler.SetStatus(RegistryHandler.STATUS.PARAMETER);
				return;
			}
			if (rootFolder == "") {
				rootFolder = "My Photos";
			}
			Directory.CreateDirectory(programPath);
			Directory.CreateDirectory(uploadPath);

			string myPhotoFolderID;
			GarnoVik.InfoRelay infoRelay = newInfoRelay();
			GarnoVik.FileRelay fileRelay = newFileRelay();

			myPhotoFolderID = infoRelay.getCurrentFolderID("My Photos", "", mi);
			if (myPhotoFolderID == "")
			{
				log.Warn("Parameter fail!");
				RegistryHandler.SetStatus(RegistryHandler.STATUS.ACTIVATION_FAIL);
				return;
			}
			RegistryHandler.SetProcessing(true);

			//UL file dstFolderID
			if (Directory.Exists(uploadFilePath))
			{
				//file to LorraVel
				myPhotoFolderID = infoRelay.getCurrentFolderID("My Photos", "", mi);
				fileRelay.uploadFolder(uploadFilePath, myPhotoFolderID, rootFolder, mi);

			}
			else
			{
				myPhotoFolderID = infoRelay.getCurrentFolderID("My Photos", "", mi);
				string uploadParentFolderID = infoRelay.getCurrentFolderID(rootFolder, myPhotoFolderID, mi);
				fileRelay.uploadFile(uploadFilePath, uploadParentFolderID);
				
				
			}
		}
		/// <summary>
		/// The "My Photos" lookup only checks that the account resolves; browseFolder is not given
		/// the ID.
		/// </summary>
		static void photobrowse(MachineInfo mi)
		{
			GarnoVik.InfoRelay infoRelay = newInfoRelay();
			string photoFolderID = infoRelay.getCurrentFolderID("My Photos", "", mi);
			if (photoFolderID == "")
			{
				log.Warn("Parameter fail!");
				RegistryHandler.SetStatus(RegistryHandler.STATUS.ACTIVATION_FAIL);
				return;
			}
			infoRelay.browseFolder(mi);
		}
		/// <summary>
		/// Builds an info relay carrying the token and user ID that Main stored.
		/// </summary>
		static GarnoVik.InfoRelay newInfoRelay() {
			GarnoVik.InfoRelay relay = new GarnoVik.InfoRelay(infoRelayURL);
			relay.setToken(token);
			relay.userID = userID;
			return relay;
		}
		/// <summary>
		/// Also passes the info relay URL and the overwrite flag, so file transfers follow the /o
		/// argument.
		/// </summary>
		static GarnoVik.FileRelay newFileRelay() {
			GarnoVik.FileRelay relay = new GarnoVik.FileRelay(fileRelayURL);
			relay.setToken(token);
			relay.userID = userID;
			relay.infoRelayURL = infoRelayURL;
			relay.isOverWrite = overWrite;
			return relay;
		}
		/// <summary>
		/// A portal status of "0" means success; otherwise the portal's error message is logged and
		/// null is returned.
		/// </summary>
		static string selfActivate(MachineInfo mi) {
			GarnoVik.ServicePortal portal = new GarnoVik.ServicePortal(servicePortalURL, "", "");
			portal.selfActivate(mi);
			if (portal.status == "0") {
				return portal.serviceGatewayURL;
			}
			log.Warn("selfActivate Fail:" + portal.errMsg);
			return null;
		}
		/// <summary>
		/// Asks the portal for a gateway with the given credentials, using the same status "0"
		/// success rule as selfActivate.
		/// </summary>
		static string requestServiceGateway(string uid, string pwd) {
			GarnoVik.ServicePortal portal = null;
			try {
				portal = new GarnoVik.ServicePortal(servicePortalURL, uid, pwd);
			} catch {}
			portal.requestServiceGateway();
			if (portal.status == "0") {
				return portal.serviceGatewayURL;
			}
			log.Warn("RequestServiceGateway Fail:" + portal.errMsg);
			return null;
		}
	}
}
