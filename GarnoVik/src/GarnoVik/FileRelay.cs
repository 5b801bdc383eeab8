/*
 * Moves files and folder trees between the local disk and a remote relay by posting XML bodies
 * over HTTP and reading status codes and values out of the XML replies. Every request carries the
 * token, the user ID and the current scrip held in etagString. Each successful reply returns a new
 * scrip, which the next request must send, so all methods share and advance that one value in call
 * order. downloadFile pulls a file in 16 KB blocks by offset. uploadFile allocates a transfer, may
 * remove an existing copy, then posts numbered chunks with a CRC each. The two folder methods
 * recurse through the tree and call the single-file methods for each file.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Reflection;
using log4net;

using Obsaza.Utility;
using VelteTro.Entity;

namespace GarnoVik
{
	/// <summary>
	/// _ApiException : Internal class for all Exception
	/// </summary>
	[Serializable]
	public class _ApiException : Exception
	{
		public _ApiException(string errorMessage)
			: base(errorMessage)
		{
		}

		public _ApiException(string errorMessage, Exception innerEx)
			: base(errorMessage, innerEx)
		{
		}

		/// <summary>
		/// Returns the message passed to the constructor, the same text as Message.
		/// </summary>
		public string ErrorMessage
		{
			get { return base.Message.ToString(); }
		}
	}

	/// <summary>
	/// Holds the session state (token, scrip, user ID) and the upload progress fields. Every method
	/// reads and replaces etagString, so calls on one instance must run one after another.
	/// </summary>
	public class FileRelay
	{
		/// <summary>
		/// One logger for the class, named after the declaring type.
		/// </summary>
		private static readonly ILog log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().
				DeclaringType);

		/// <summary>
		/// Base address for the file endpoints; paths such as "/file/allocate/" are appended to it.
		/// </summary>
		private string fileRelayURL = "";
		/// <summary>
		/// The info relay that folder lookups, creation and removal go to.
		/// </summary>
		public string infoRelayURL = "";
		/// <summary>
		/// Sent in every request. It is cleared after an auth failure (status 2) and after download
		/// errors, so setToken must be called again before further requests.
		/// </summary>
		private string tokenString = "";
		/// <summary>
		/// The running scrip. When it is null or empty, each transfer method starts with
		/// "system.new"; after that it is replaced from every successful reply.
		/// </summary>
		private string etagString;
		/// <summary>
		/// Epoch used to turn DateTime.UtcNow into whole seconds for the timestamps in upload and
		/// create requests.
		/// </summary>
		internal static DateTime unix_start_time = new DateTime(1970, 1, 1);
		/// <summary>
		/// Upload chunk size in kilobytes, so each chunk is 16 × 1024 = 16384 bytes.
		/// </summary>
		internal static int realTrunkSize = 16;
		public string userID;
		public string userLanguage = "en_US";
		/// <summary>
		/// Progress fields other code can poll while uploadFile runs; every exit path of uploadFile
		/// sets uploadingFlag back to false.
		/// </summary>
		public bool uploadingFlag = true;
		public string uploadingFileName = "";
		public float uploadingPercentage;
		public int usedQuota;
		/// <summary>
		/// These two flags decide what uploadFile does when the relay reports that the file already
		/// exists (status 214).
		/// </summary>
		public bool isOverWrite;
		public bool isDeleted;

		public FileRelay(string fileRelayURL)
		{
			this.fileRelayURL = fileRelayURL;
		}
		
		public void setToken(string token)
		{
			tokenString = token;
		}
       
		/// <summary>
		/// Creates or truncates downloadPath, then asks for one block per request at an increasing
		/// offset until the offset passes the size the server reports. It returns an empty string
		/// on every path, so the outcome shows only in the log and the written file.
		/// </summary>
		public string downloadFile(string downloadPath, string stringID, MachineInfo mi)
		{
			if (string.IsNullOrEmpty(etagString))
				etagString = "system.new";

			FileStream fs;
			BinaryWriter sw;

			try
			{
				fs = System.IO.File.Create(downloadPath);
				sw = new BinaryWriter(fs);
			}
			catch (Exception e)
			{
				// If the local file can't be created, the session token and scrip are dropped
				// before returning.
				log.Error("Filepath error!" + e.Message);
				tokenString = "";
				etagString = "";
				return "";
			}

			int boff = 0;			
			// Requested block length of 16384 bytes; fsize stays 0 until the first reply gives the
			// real size.
			int blen = 16 * 1024;
			int fsize = 0;
			do
			{
				string post_data = "<download><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><userid>" + userID + "</userid><fileid>" + stringID + "</fileid><blen>" + blen + "</blen><boff>" + boff + "</boff></download>";

				XmlDocument xdoc = new XmlDocument();
				String response = "";
				SimpleHttp postXml = SimpleHttp.getSimpleHttp();
				// A failed post leaves response empty, which then fails the status check below.
				try
				{
					response = postXml.postData(fileRelayURL + "/file/bufferdownload/", post_data);
				}
				catch(Exception)
				{
				}
				// Any reply without status 0 ends the download, closes the partial file and clears
				// the session.
				if (response.IndexOf("<status>0</status>") == -1)
				{
					log.Error("File ID or server error!");
					sw.Close();
					fs.Close();
					tokenString = "";
					etagString = "";
					return "";
				}
				else
				{
					xdoc.LoadXml(response);
					// The path is relative to the document, so it matches the root element only
					// when that root is named trunk.
					XmlNodeList trunk = xdoc.SelectNodes("trunk");
					etagString = trunk.Item(0).SelectNodes("scrip").Item(0).InnerText;
					string data_base64 = trunk.Item(0).SelectNodes("data").Item(0).InnerText;
					fsize = Convert.ToInt32(trunk.Item(0).SelectNodes("size").Item(0).InnerText);
					byte[] buffer = Convert.FromBase64String(data_base64);
					sw.Write(buffer);
					// Worked trace: with fsize 40000, requests go out at offsets 0, 16384 and
					// 32768, then 49152 > 40000 stops the loop. With fsize 32768, the condition <=
					// still sends a request at offset 32768.
					boff = boff + blen;
				}
			} while (boff <= fsize);
			sw.Close();
			fs.Close();
			log.Info(downloadPath + " Downloading successfully!");
			return "";
		}
		
		/// <summary>
		/// Downloads the folder's files and subfolders into downloadPath, listing each folder
		/// through the info relay.
		/// </summary>
		public void downloadFolder(string downloadPath, string stringID)
		{
			// Each call builds its own InfoRelay and gives it this instance's token and user ID
			// for the folder listing.
			InfoRelay infoRelay = new InfoRelay(infoRelayURL);
			infoRelay.setToken(tokenString);
			infoRelay.userID = userID;
			XmlNodeList items = infoRelay.listFolder(stringID);
			if (items == null)
			{
				log.Error("Folder ID or server error!");
				return;
			}
			// The local folder is created before its entries are written; if it already exists,
			// this has no effect.
			Directory.CreateDirectory(downloadPath);
			foreach (XmlNode item in items)
			{
				// Display names arrive SimpleBase64-encoded and are decoded before they are joined
				// to the local path.
				string itemPath = Path.Combine(downloadPath, SimpleBase64.Decode(item.SelectSingleNode("display").InnerText));
				string itemID = item.SelectSingleNode("id").InnerText;
				// Entries typed "system.folder" recurse into a subfolder path; every other entry
				// is fetched as a file with a null MachineInfo.
				if (item.SelectSingleNode("type").InnerText == "system.folder")
					downloadFolder(itemPath, itemID);
				else
					downloadFile(itemPath, itemID, null);
			}
		}
        
		/// <summary>
		/// Allocates a transfer for the file in parentFolderID, then posts the file in 16 KB
		/// chunks. Any exception inside the try ends the upload with a warning instead of reaching
		/// the caller.
		/// </summary>
		public void uploadFile(string fileFullPath, string parentFolderID)
		{
			if (string.IsNullOrEmpty(etagString))
				etagString = "system.new";

			string post_data;				
			string display_name = Path.GetFileName(fileFullPath);
			int file_size = 0;
			int tcount = 0;
			System.IO.FileInfo fileObj = new System.IO.FileInfo(fileFullPath);
			file_size = (int)fileObj.Length;
			fileObj = null;

			// Chunk count rounded up. For example, 40000 bytes gives 40000/16384 = 2 with a
			// remainder, so 3 chunks. The size was cast to int above, so a file must stay within int range.
			tcount = file_size / (realTrunkSize * 1024);
			if ((file_size % (realTrunkSize * 1024)) != 0) tcount ++;

			// Progress is reset before any request so that pollers see the new file name from the
			// start.
			uploadingFlag = true;
			uploadingFileName = display_name;
			uploadingPercentage = 0.0f;
			// Seconds since 1970 UTC. All three timestamps sent below use this one value.
			string unix_current_time = Convert.ToString(Convert.ToUInt32((DateTime.UtcNow - unix_start_time).TotalSeconds));

			try
			{
				XmlDocument xdoc = new XmlDocument();
				// The first allocate request asks for a new file ID. The size and chunk count let
				// the server expect tcount chunks.
				post_data = "<upload><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><folder>" + parentFolderID + "</folder><userid>" + userID +
				"</userid><fileid>system.new</fileid><display>" + SimpleBase64.Encode(display_name) +
				"</display><count>" + tcount + "</count><size>" + file_size + "</size><attribute><creationtime>" + unix_current_time + 
				"</creationtime><lastaccesstime>" + unix_current_time + "</lastaccesstime><lastwritetime>" + unix_current_time + "</lastwritetime></attribute></upload>";
				SimpleHttp postXml = SimpleHttp.getSimpleHttp();
				string response = postXml.postData(fileRelayURL + "/file/allocate/", post_data);

				// Status 2 is treated as an auth failure: the session is cleared and nothing is
				// sent.
				if (response.IndexOf("<status>2</status>") != -1)
				{
					tokenString = "";
					etagString = "";
					uploadingFlag = false;
					log.Error("userid or password error!");
					return;
				}
				else if (response.IndexOf("<status>214</status>") != -1)
				{
					xdoc.LoadXml(response);
					etagString = xdoc.SelectSingleNode("upload/scrip").InnerText;
					// The existing file is removed through the info relay, and the remove reply
					// supplies the next scrip. If only isDeleted is set, the file is removed and
					// the method still stops at the else branch below without uploading.
					if (isDeleted || isOverWrite)
					{
						xdoc = new XmlDocument();
						xdoc.LoadXml(response);
						InfoRelayRemoveRequest req = new InfoRelayRemoveRequest(tokenString, etagString, userID, xdoc.SelectSingleNode("upload/fileid").InnerText);
						response = postXml.postData(infoRelayURL + "/file/remove/", req.ToString());

						if (response.IndexOf("<status>0</status>") == -1)
						{
							xdoc = null;
							uploadingFlag = false;
							return;
						}
						xdoc.LoadXml(response);
						etagString = xdoc.SelectSingleNode("remove/scrip").InnerText;
					}
					// After a removal for overwrite, the same allocate request is sent again with
					// the new scrip.
					if (isOverWrite)
					{
						xdoc = new XmlDocument();
						post_data = "<upload><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><folder>" + parentFolderID + "</folder><userid>" + userID +
						"</userid><fileid>system.new</fileid><display>" + SimpleBase64.Encode(display_name) +
						"</display><count>" + tcount + "</count><size>" + file_size + "</size><attribute><creationtime>" + unix_current_time +
						"</creationtime><lastaccesstime>" + unix_current_time + "</lastaccesstime><lastwritetime>" + unix_current_time + "</lastwritetime></attribute></upload>";
						response = postXml.postData(fileRelayURL + "/file/allocate/", post_data);
						if (response.IndexOf("<status>0</status>") == -1)
						{
							xdoc = null;
							uploadingFlag = false;
							return;
						}
					}
					else
					{
						xdoc = null;
						log.Warn("File already existed error!");
						uploadingFlag = false;
						return;
					}
				}
				// This point is reached after the first allocate with any other status, or after a
				// re-allocate. Only status 0 lets chunks be sent.
				if (response.IndexOf("<status>0</status>") == -1)
				{
					xdoc = null;
					uploadingFlag = false;
					return;
				}
				else
				{
					xdoc.LoadXml(response);

					XmlNodeList upload = xdoc.SelectNodes("upload");
					etagString = upload.Item(0).SelectNodes("scrip").Item(0).InnerText;
					// transid ties every chunk below to this allocation.
					string transid = upload.Item(0).SelectNodes("transid").Item(0).InnerText;

					Guid guid = Guid.NewGuid();

					// Opening and closing the file once makes an unreadable file throw into the
					// catch before any chunk is posted.
					FileStream checkFs = System.IO.File.OpenRead(fileFullPath);
					checkFs.Close();

					// Sequence numbers start at 1. A 0-byte file gives tcount 0, so no chunk is
					// sent. Each pass reopens the file and seeks to (i-1)×16384; for 40000 bytes,
					// chunk 3 starts at 32768 and ReadBytes returns the last 7232 bytes.
					for (int i=1; i<=tcount; ++i)
					{
						FileStream fs = System.IO.File.OpenRead(fileFullPath);
						fs.Position = ((i-1) * (realTrunkSize * 1024));
						BinaryReader br = new BinaryReader(fs);
						byte[] data = br.ReadBytes(realTrunkSize * 1024);
						fs.Close();
						br.Close();
						string data_base64 = Convert.ToBase64String(data);						
						// The CRC is taken over the raw bytes, not the base64 text, and sent as a
						// decimal string.
						string crcStr = Convert.ToString(CRC32.CalcCRC32Byte(data));

						post_data = "<trunk><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><userid>" + userID +
						"</userid><transid>" + transid +
						"</transid><sequence>" + i + "</sequence><crc>" + crcStr + "</crc><data>" + data_base64 + "</data></trunk>";

						bool httptrunk=false;
						// postData catches its own errors and returns "", so this posts once; an
						// empty reply fails LoadXml below and ends the upload in the outer catch.
						while(httptrunk==false)
						{
							try
							{
								response = postXml.postData(fileRelayURL + "/file/trunk/", post_data);
								httptrunk=true;
							}
							catch(Exception)
							{
								System.Threading.Thread.Sleep(1000);
							}
						}
						
						xdoc.LoadXml(response);

						XmlNodeList trunk = xdoc.SelectNodes("trunk");
						// Each chunk reply gives the scrip the next chunk must send.
						etagString = trunk.Item(0).SelectNodes("scrip").Item(0).InnerText;
						string fileidStr = trunk.Item(0).SelectNodes("fileid").Item(0).InnerText;
						// Fraction from 0 to 1, for example 2/3 ≈ 0.667 after the second of three
						// chunks.
						uploadingPercentage = (float)i / tcount;
					}
					uploadingFlag = false;

					// Integer arithmetic: with usedQuota 5 and a 40000-byte file, 5000 − 40 =
					// 4960, then 4960/1000 = 4.
					int remainQuota = usedQuota * 1000 - file_size / 1000;
					usedQuota = remainQuota / 1000;
					
					xdoc = null;
					log.Info(fileFullPath + " Uploading successfully!");
				}
			}
			catch (Exception e)
			{
				uploadingFlag = false;
				log.Warn("Uploading general error! :" + e.Message);
			}
		}
		
		/// <summary>
		/// Finds the remote folder by name under parentFolderID or creates it, uploads the
		/// non-hidden files directly inside folderFullPath, then recurses into each subdirectory
		/// with that folder's ID as parent.
		/// </summary>
		public void uploadFolder(string folderFullPath, string parentFolderID, string remoteFolderName, MachineInfo mi)
		{
			string[] filesFullPathArray = new string[65535];
			string[] directoriesFullPath = new string[65535];
			string create_folder_name;
			string folder_id;
			string[] folderArray = new string[65535];

			if (string.IsNullOrEmpty(etagString))
				etagString = "system.new";

			// An empty remoteFolderName takes the last path segment, so "C:\data\photos" gives
			// "photos". A trailing separator makes that segment empty.
			if (remoteFolderName == "")
			{
				folderArray = folderFullPath.Split(new char[]{'\\', '/'});		
				create_folder_name = folderArray[folderArray.Length - 1];
			}
			else
			{
				folderArray = folderFullPath.Split(new char[]{'\\', '/'});
				create_folder_name = remoteFolderName;
			}

			string DesFolderPathTemp = "";
			// Joins segments from index 3 up to the one before the last. For "C:\a\b\c\d" that is
			// only "c", which gives "\c\".
			for (int i=3; i<folderArray.Length-1; i++)
			{
				DesFolderPathTemp = DesFolderPathTemp + "\\" + folderArray[i];
			}
			DesFolderPathTemp = DesFolderPathTemp + "\\";

			string propfind_data, response = "";
			XmlDocument xdoc = new XmlDocument();

			// Asks the info relay for a folder with this encoded name under the parent.
			propfind_data = "<propfind><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><userid>" + userID + "</userid><parent>" + parentFolderID +
				"</parent><find>" + SimpleBase64.Encode(create_folder_name) + "</find><type>system.folder</type></propfind>";
			SimpleHttp postXml = SimpleHttp.getSimpleHttp();
			try
			{
				response = postXml.postData(infoRelayURL + "/find/propfind/", propfind_data);
			}
			catch(Exception)
			{
			}
			// An empty reply from a failed post gets past this check, and LoadXml then throws out
			// of this method, since no catch surrounds it.
			if (response.IndexOf("<status>2</status>") != -1)
			{
				tokenString = "";
				etagString = "";
				filesFullPathArray = null;
				directoriesFullPath = null;
				folderArray = null;
				xdoc = null;
				return;
			}
			else
			{
				xdoc.LoadXml(response);
				XmlNodeList propfind = xdoc.SelectNodes("propfind");
				etagString = propfind.Item(0).SelectNodes("scrip").Item(0).InnerText;
				string type = propfind.Item(0).SelectNodes("type").Item(0).InnerText;
				// An existing folder is reused. Any other type leads to creating one with the same
				// name and the current time for all three timestamps.
				if (type == "system.folder")
				{
					folder_id = propfind.Item(0).SelectNodes("id").Item(0).InnerText;
				}
				else
				{
					string unix_creationtime = Convert.ToString(Convert.ToUInt32((DateTime.UtcNow - unix_start_time).TotalSeconds));
					string post_data = "<create><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><userid>" + userID + "</userid><parent>" + parentFolderID +
					"</parent><display>" + SimpleBase64.Encode(create_folder_name) +
					"</display><isencrypted>0</isencrypted><attribute><creationtime>" + unix_creationtime +
					"</creationtime><lastaccesstime>" + unix_creationtime + "</lastaccesstime><lastwritetime>" + unix_creationtime + "</lastwritetime></attribute><issharing>0</issharing></create>";
					try
					{
						response = postXml.postData(infoRelayURL + "/folder/create/", post_data);
					}
					catch(Exception)
					{
					}
					if (response.IndexOf("<status>2</status>") != -1)
					{
						tokenString = "";
						etagString = "";
						filesFullPathArray = null;
						directoriesFullPath = null;
						folderArray = null;
						xdoc = null;
						return;
					}
					else
					{
						xdoc.LoadXml(response);
						XmlNodeList create = xdoc.SelectNodes("create");
						etagString = create.Item(0).SelectNodes("scrip").Item(0).InnerText;
						folder_id = create.Item(0).SelectNodes("id").Item(0).InnerText;
					}
				}
				// Only files directly in this folder are listed; files with the Hidden attribute
				// are skipped.
				filesFullPathArray = Directory.GetFiles(folderFullPath, "*.*");
				for (int i=0; i<filesFullPathArray.Length; i++)
				{
					bool isHidden = (File.GetAttributes(filesFullPathArray[i]) & FileAttributes.Hidden) == FileAttributes.Hidden;
					if (isHidden == false)
						uploadFile(filesFullPathArray[i], folder_id);
				}
				directoriesFullPath = Directory.GetDirectories(folderFullPath, "*");
				for (int j=0; j<directoriesFullPath.Length; j++)
				{
					// Subfolders pass an empty remote name, so each keeps its own local name.
					uploadFolder(directoriesFullPath[j], folder_id, "", mi);
				}

				filesFullPathArray = null;
				directoriesFullPath = null;
				folderArray = null;
				xdoc = null;
			}
		}
	} // end of Class FileRelay
}
