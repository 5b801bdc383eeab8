// Stand-in for the storage service that GarnoVik (and through it DraveLor) talks to:
// the service portal, the service gateway, the info relay and the file relay,
// plus the CAS login that TalriLor.CasServer uses and the region call of TalriLor.RssService.
// One process on 127.0.0.1 answers them all and keeps users, folders and files in memory.
// XML bodies are encrypted with SimpleEncrypt both ways, as SimpleHttp.postData sends them.
// Start: mono out/StorageServer.exe <port> [userid=password ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using GarnoVik;
using Obsaza.Utility;

namespace StorageServer
{
	class Item
	{
		public string id, parent, owner, name;
		public bool isFolder;
		public byte[] data = new byte[0];
	}

	class Transfer
	{
		public Item file;
		public int count, size, next = 1;
		public MemoryStream data = new MemoryStream();
	}

	class StorageServer
	{
		static string host;
		static Dictionary<string, string> passwords = new Dictionary<string, string>();
		static HashSet<string> activatedMachines = new HashSet<string>();
		static Dictionary<string, string> tokens = new Dictionary<string, string>();	// token -> owner
		static Dictionary<string, string> tickets = new Dictionary<string, string>();	// granting ticket -> user
		static Dictionary<string, Item> items = new Dictionary<string, Item>();
		static Dictionary<string, Transfer> transfers = new Dictionary<string, Transfer>();
		static int lastID;

		static void Main(string[] args)
		{
			host = "127.0.0.1:" + int.Parse(args[0]);
			foreach (string pair in args.Skip(1))
				passwords[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://" + host + "/");
			listener.Start();
			Console.WriteLine("StorageServer listening on http://" + host + "/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				string[] path = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				byte[] reply;
				try
				{
					reply = Answer(path, body, context.Response);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					context.Response.StatusCode = 500;
					reply = new byte[0];
				}
				Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Response.StatusCode);
				context.Response.ContentLength64 = reply.Length;
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		}

		static byte[] Answer(string[] path, string body, HttpListenerResponse response)
		{
			string last = path.Length > 0 ? path[path.Length - 1] : "";
			if (path.Length > 1 && path[0] == "cas")
				return Cas(path, body, response);
			if (last == "getregion")
				return Text(RegionInfo.CurrentRegion.TwoLetterISORegionName);
			XmlDocument request = new XmlDocument();
			request.LoadXml(SimpleEncrypt.StringDecrypt(body));
			return Text(SimpleEncrypt.StringEncrypt(Handle(last, request.DocumentElement)));
		}

		/// <summary>
		/// cas/tickets takes username and password and answers a form whose action is the URL of
		/// a new granting ticket; posting to that URL gives a service ticket.
		/// </summary>
		static byte[] Cas(string[] path, string body, HttpListenerResponse response)
		{
			if (path.Length == 2)
			{
				Dictionary<string, string> form = body.Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2)
					.ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
				string user = form.ContainsKey("username") ? form["username"] : "";
				string pwd;
				if (passwords.TryGetValue(user, out pwd) && form.ContainsKey("password") && form["password"] == pwd)
				{
					string tgt = "TGT-" + NewID();
					tickets[tgt] = user;
					response.StatusCode = 201;
					return Text("<html><body><form action=\"http://" + host + "/cas/tickets/" + tgt + "\" method=\"POST\"><input type=\"submit\"/></form></body></html>");
				}
				response.StatusCode = 401;
				return Text("Bad credentials");
			}
			if (tickets.ContainsKey(path[2]))
				return Text("ST-" + NewID());
			response.StatusCode = 404;
			return Text("Not found");
		}

		static string Handle(string command, XmlElement req)
		{
			string root = req.Name == "download" ? "trunk" : req.Name;
			string pwd;
			switch (command)
			{
				case "requestservicegateway":
					if (passwords.TryGetValue(Value(req, "userid"), out pwd) && pwd == Value(req, "hashpwd"))
						return Reply(root, "0", "<servicegateway>" + host + "</servicegateway>");
					return Reply(root, "2", "<errmsg>userid or password error</errmsg>");
				case "selfactivate":
					activatedMachines.Add(Value(req, "machineid"));
					return Reply(root, "0", "<servicegateway>" + host + "</servicegateway>");
				case "requesttoken":
					string uid = Value(req, "userid"), progkey = Value(req, "progkey");
					string user = uid == "auto" && Value(req, "hashpwd") == "auto" ?
						(activatedMachines.Contains(progkey) ? "auto:" + progkey : null) :
						(passwords.TryGetValue(uid, out pwd) && pwd == Value(req, "hashpwd") ? uid : null);
					if (user == null)
						return Reply("aaa", "2", "");
					string token = Guid.NewGuid().ToString("N");
					tokens[token] = user;
					return Reply("aaa", "0", "<token>" + token + "</token><inforelay>" + host + "</inforelay><filerelay>" + host + "</filerelay><rssrelay>" + host +
						"</rssrelay><contentrelay>" + host + "</contentrelay><package><display>Stand-in storage</display></package>");
			}

			string owner;
			if (!tokens.TryGetValue(Value(req, "token"), out owner))
				return Reply(root, "2", "");
			Item item = null;
			// The item a request names: a folder to look in, or the file or folder it is about.
			string id = Value(req, command == "list" || command == "allocate" ? "folder" : command == "property" ? "id" : command == "remove" || command == "bufferdownload" ? "fileid" : "parent");
			if (id != "" && !(items.TryGetValue(id, out item) && item.owner == owner))
				return Reply(root, "3", "");
			bool isFolder = id == "" || item.isFolder;
			if (command == "remove" && item == null || command == "bufferdownload" && isFolder
				|| (command == "propfind" || command == "create" || command == "list" || command == "allocate") && !isFolder)
				return Reply(root, "3", "");
			string name = SimpleBase64.Decode(Value(req, command == "propfind" ? "find" : "display"));
			Item same = Children(owner, id).FirstOrDefault(i => i.name == name);
			Transfer transfer;
			switch (command)
			{
				case "getfilestatistics":
					long all = items.Values.Where(i => i.owner == owner).Sum(i => (long)i.data.Length);
					return Reply(root, "0", string.Concat(Children(owner, "").Select(i => "<statistics><id>" + i.id + "</id><display>" + SimpleBase64.Encode(i.name) +
						"</display><total>" + Size(i) + "</total><percentage>" + (all == 0 ? 0 : Size(i) * 100 / all) + "</percentage></statistics>")));
				case "propfind":
					if (same == null || (Value(req, "type") == "system.folder") != same.isFolder)
						return Reply(root, "0", "<type>system.none</type>");
					return Reply(root, "0", "<type>" + Type(same) + "</type><id>" + same.id + "</id>");
				case "property":
					return Reply(root, "0", "<type>" + (isFolder ? "system.folder" : "system.file") + "</type>");
				case "list":
					return Reply(root, "0", string.Concat(Children(owner, id).Select(i => "<item><id>" + i.id + "</id><display>" + SimpleBase64.Encode(i.name) +
						"</display><type>" + Type(i) + "</type><size>" + Size(i) + "</size></item>")));
				case "create":
					if (same != null)
						return Reply(root, "214", "<id>" + same.id + "</id>");
					item = Add(new Item { parent = id, owner = owner, name = name, isFolder = true });
					return Reply(root, "0", "<id>" + item.id + "</id>");
				case "remove":
					Remove(item);
					return Reply(root, "0", "");
				case "allocate":
					if (same != null)
						return Reply(root, "214", "<fileid>" + same.id + "</fileid>");
					transfer = new Transfer { file = new Item { id = NewID(), parent = id, owner = owner, name = name }, count = int.Parse(Value(req, "count")), size = int.Parse(Value(req, "size")) };
					string transid = NewID();
					transfers[transid] = transfer;
					if (transfer.count == 0)
						Add(transfer.file);
					return Reply(root, "0", "<transid>" + transid + "</transid>");
				case "trunk":
					// Each chunk must come in order and match its CRC; the last one stores the file.
					if (!transfers.TryGetValue(Value(req, "transid"), out transfer) || transfer.file.owner != owner)
						return Reply(root, "3", "");
					byte[] data = Convert.FromBase64String(Value(req, "data"));
					if (Value(req, "sequence") != transfer.next.ToString() || Value(req, "crc") != CRC32.CalcCRC32Byte(data).ToString())
						return Reply(root, "4", "");
					transfer.data.Write(data, 0, data.Length);
					if (transfer.next++ == transfer.count)
					{
						transfers.Remove(Value(req, "transid"));
						if (transfer.data.Length != transfer.size)
							return Reply(root, "4", "");
						transfer.file.data = transfer.data.ToArray();
						Add(transfer.file);
					}
					return Reply(root, "0", "<fileid>" + transfer.file.id + "</fileid>");
				case "bufferdownload":
					int boff = Math.Min(int.Parse(Value(req, "boff")), item.data.Length);
					int blen = Math.Min(int.Parse(Value(req, "blen")), item.data.Length - boff);
					return Reply(root, "0", "<data>" + Convert.ToBase64String(item.data, boff, blen) + "</data><size>" + item.data.Length + "</size>");
			}
			return Reply(root, "1", "");
		}

		static string Reply(string root, string status, string inner)
		{
			return "<" + root + "><status>" + status + "</status><scrip>" + Guid.NewGuid().ToString("N") + "</scrip>" + inner + "</" + root + ">";
		}

		static string Value(XmlElement req, string tag)
		{
			XmlNode node = req.SelectSingleNode(tag);
			return node == null ? "" : node.InnerText;
		}

		static IEnumerable<Item> Children(string owner, string folderID)
		{
			return items.Values.Where(i => i.owner == owner && i.parent == folderID).ToList();
		}

		static long Size(Item item)
		{
			return item.isFolder ? Children(item.owner, item.id).Sum(i => Size(i)) : item.data.Length;
		}

		static string Type(Item item)
		{
			return item.isFolder ? "system.folder" : "system.file";
		}

		static Item Add(Item item)
		{
			if (item.id == null)
				item.id = NewID();
			items[item.id] = item;
			return item;
		}

		static void Remove(Item item)
		{
			foreach (Item child in Children(item.owner, item.id))
				Remove(child);
			items.Remove(item.id);
		}

		static string NewID()
		{
			return (++lastID).ToString();
		}

		static byte[] Text(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}
	}
}
