using System;
using System.Reflection;
using System.Xml;
using log4net;

using Obsaza.Utility;
using VelteTro.Entity;

namespace GarnoVik
{
	/// <summary>
	/// Client for the folder service: finds, creates and lists folders. Like FileRelay, every
	/// request carries the token and the scrip of the last reply, so calls run one after another.
	/// An empty folder id stands for the user's top folder.
	/// </summary>
	public class InfoRelay
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private string infoRelayURL = "";
		private string tokenString = "";
		private string etagString;
		private string currentFolderID = "";
		public string userID;

		public InfoRelay(string infoRelayURL)
		{
			this.infoRelayURL = infoRelayURL;
		}

		public void setToken(string token)
		{
			tokenString = token;
		}

		/// <summary>
		/// The id of the folder named name under parentID, created when missing; it becomes the
		/// folder browseFolder lists. "" on any failure.
		/// </summary>
		public string getCurrentFolderID(string name, string parentID, MachineInfo mi)
		{
			XmlNode reply = post("/find/propfind/", "propfind", "<parent>" + parentID + "</parent><find>" + SimpleBase64.Encode(name) + "</find><type>system.folder</type>");
			if (reply != null && reply.SelectSingleNode("type").InnerText != "system.folder")
			{
				string unix_creationtime = Convert.ToString(Convert.ToUInt32((DateTime.UtcNow - FileRelay.unix_start_time).TotalSeconds));
				reply = post("/folder/create/", "create", "<parent>" + parentID + "</parent><display>" + SimpleBase64.Encode(name) +
					"</display><isencrypted>0</isencrypted><attribute><creationtime>" + unix_creationtime + "</creationtime><lastaccesstime>" + unix_creationtime +
					"</lastaccesstime><lastwritetime>" + unix_creationtime + "</lastwritetime></attribute><issharing>0</issharing>");
			}
			if (reply == null)
				return "";
			currentFolderID = reply.SelectSingleNode("id").InnerText;
			return currentFolderID;
		}

		/// <summary>
		/// "FOLDER" or "FILE" for the item with the given id, "" on failure.
		/// </summary>
		public string checkFolderOrFile(string id, MachineInfo mi)
		{
			XmlNode reply = post("/find/property/", "property", "<id>" + id + "</id>");
			if (reply == null)
				return "";
			return reply.SelectSingleNode("type").InnerText == "system.folder" ? "FOLDER" : "FILE";
		}

		/// <summary>
		/// Logs every folder and file under the current folder, one line each.
		/// </summary>
		public void browseFolder(MachineInfo mi)
		{
			XmlDocument doc = browse(currentFolderID, true);
			if (doc == null)
				return;
			foreach (XmlElement item in doc.SelectNodes("//folder|//file"))
			{
				string name = item.GetAttribute("display");
				for (XmlElement parent = (XmlElement)item.ParentNode; parent != doc.DocumentElement; parent = (XmlElement)parent.ParentNode)
					name = parent.GetAttribute("display") + "\\" + name;
				log.Info(item.Name + " " + item.GetAttribute("id") + " " + name + " " + item.GetAttribute("size"));
			}
		}

		/// <summary>
		/// Writes the folders and files directly in rootID to the XML file at path.
		/// </summary>
		public void browseFolderXML(string path, string rootID, MachineInfo mi)
		{
			save(path, browse(rootID, false));
		}

		/// <summary>
		/// Writes the whole tree under rootID, folders holding their content, to the XML file at path.
		/// </summary>
		public void utilityBrowseFolderXML(string path, string rootID, MachineInfo mi)
		{
			save(path, browse(rootID, true));
		}

		/// <summary>
		/// The items of a folder (id, display in Base64, type, size), or null on failure.
		/// </summary>
		internal XmlNodeList listFolder(string folderID)
		{
			XmlNode reply = post("/folder/list/", "list", "<folder>" + folderID + "</folder>");
			return reply == null ? null : reply.SelectNodes("item");
		}

		private XmlDocument browse(string folderID, bool recursive)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("browse");
			root.SetAttribute("id", folderID);
			doc.AppendChild(root);
			return fill(root, folderID, recursive) ? doc : null;
		}

		private bool fill(XmlElement parent, string folderID, bool recursive)
		{
			XmlNodeList items = listFolder(folderID);
			if (items == null)
				return false;
			foreach (XmlNode item in items)
			{
				bool isFolder = item.SelectSingleNode("type").InnerText == "system.folder";
				XmlElement node = parent.OwnerDocument.CreateElement(isFolder ? "folder" : "file");
				node.SetAttribute("id", item.SelectSingleNode("id").InnerText);
				node.SetAttribute("display", SimpleBase64.Decode(item.SelectSingleNode("display").InnerText));
				if (!isFolder)
					node.SetAttribute("size", item.SelectSingleNode("size").InnerText);
				parent.AppendChild(node);
				if (isFolder && recursive && !fill(node, node.GetAttribute("id"), true))
					return false;
			}
			return true;
		}

		private void save(string path, XmlDocument doc)
		{
			if (doc == null)
				return;
			doc.Save(path);
			log.Info(path + " Browsing successfully!");
		}

		/// <summary>
		/// Posts one request and keeps the reply's scrip. Returns the reply's root node, or null
		/// when the status is not 0; status 2 (bad token) also clears the token and scrip.
		/// </summary>
		private XmlNode post(string path, string root, string body)
		{
			if (string.IsNullOrEmpty(etagString))
				etagString = "system.new";
			string response = "";
			SimpleHttp postXml = SimpleHttp.getSimpleHttp();
			try
			{
				response = postXml.postData(infoRelayURL + path, "<" + root + "><token>" + tokenString + "</token><scrip>" + etagString + "</scrip><userid>" + userID + "</userid>" + body + "</" + root + ">");
			}
			catch (Exception)
			{
			}
			if (response.IndexOf("<status>0</status>") == -1)
			{
				if (response.IndexOf("<status>2</status>") != -1)
				{
					tokenString = "";
					etagString = "";
					log.Error("userid or password error!");
				}
				else
					log.Error("Folder ID or server error!");
				return null;
			}
			XmlDocument xdoc = new XmlDocument();
			xdoc.LoadXml(response);
			XmlNode reply = xdoc.SelectSingleNode(root);
			etagString = reply.SelectSingleNode("scrip").InnerText;
			return reply;
		}
	}
}
