using System;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace Reader3
{
	/// <summary>
	/// The texts of the user interface in the user's language, from the table shipped with the
	/// reader (res/messages.xml: each message holds one element per language, "JP" and "US").
	/// A language the table does not hold reads as "US".
	/// </summary>
	public class MessageService
	{
		private const string DEFAULT_LANG = "US";

		static MessageService s_MessageService;

		private Hashtable messages = new Hashtable();
		private string fontFace = "";

		public static MessageService Initialize(string langID)
		{
			s_MessageService = new MessageService(langID);
			return s_MessageService;
		}

		public static MessageService GetInstance()
		{
			return s_MessageService;
		}

		public MessageService(string langID)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Reader3.res.messages.xml"));
			XmlElement root = doc.DocumentElement;

			Hashtable fonts = new Hashtable();
			foreach (XmlNode node in root.SelectNodes("language"))
			{
				fonts[node.Attributes["id"].Value] = node.Attributes["font"].Value;
			}
			string lang = (langID == null) ? "" : langID.ToUpper();
			if (!fonts.ContainsKey(lang))
			{
				lang = DEFAULT_LANG;
			}
			fontFace = (string)fonts[lang];

			foreach (XmlNode node in root.SelectNodes("message"))
			{
				XmlElement text = node[lang];
				if (text != null)
				{
					messages[node.Attributes["id"].Value] = text.InnerText;
				}
			}
		}

		/// <summary>
		/// An id the table does not hold comes back as it is (chapter names pass through here).
		/// </summary>
		public string GetMessage(string id)
		{
			string text = (string)messages[id];
			return (text != null) ? text : id;
		}

		public string FontFace
		{
			get { return fontFace; }
		}
	}
}
