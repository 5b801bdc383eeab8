/*
 * Chooses a working HTTP proxy for a download from the current user's Internet Settings registry
 * keys. GetValidProxy wraps the search and returns the default proxy on any exception or when
 * nothing is found. GetUserProxyURL opens the keys and reads the SavedLegacySettings bytes.
 * According to flag bits in byte 8, it appends candidates to proxyList from WPAD discovery, from
 * the AutoConfigURL script and from the ProxyServer value, in that order. GetValidProxyCore then
 * pings each candidate and, when a URL is given, tries a real request through it; the first that
 * passes is returned with credentials from EnvService.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections;
using Microsoft.Win32;

namespace Reader3.DM
{
	/// <summary>
	/// reader3配布物で使用するプロキシサーバ関連
	/// </summary>
	/// <history>
	/// 2009.01.28 IEの自動カット設定でプロキシが適切に設定できない現象を修正
	/// 2009.03.16 GetServerResponse()にてプロキシサーバに適切なクレデンシャル情報を設定する為の改修実施
	/// </history>
	public class ReaderProxy
	{
		/// <summary>
		/// WPAD script URLs scraped from the SavedLegacySettings bytes; rebuilt by each GetWpadURL
		/// call.
		/// </summary>
		private ArrayList legacyWpadList;
		private String INTERNETSETTINGS = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
		private String CONNECTIONS = "\\Connections";
		private String USER_AGENT = "Mozilla/4.0 (compatible; MSIE 6.0; Win32)";
		/// <summary>
		/// Filled by InitProxyEnv from the registry "User Agent" value, or USER_AGENT when that
		/// value is missing.
		/// </summary>
		public String userAgent = "";

		/// <summary>
		/// Candidate "host[:port]" strings in the order they were found; recreated by every
		/// InitProxyEnv call, so each search starts empty.
		/// </summary>
		private ArrayList proxyList = null;
		private RegistryKey currentUser = null;
		private RegistryKey inetSettings = null;
		private RegistryKey connections = null;
		/// <summary>
		/// Raw SavedLegacySettings value; byte 8 holds the flags and the whole value is also
		/// scanned as text for WPAD URLs.
		/// </summary>
		private byte[] savedLegacyValue = null;
		private byte[] textbuffer = null;
		/// <summary>
		/// Proxies parsed from WPAD or AutoConfigURL scripts; ExtractConfigScript adds to it, and
		/// only a call with first set replaces it.
		/// </summary>
		private ArrayList proxyListScript = null;

		public ReaderProxy()
		{
		}

		/// <summary>
		/// プロキシサーバのアドレスを返す
		/// 見つからなければ既定のプロキシを返す。
		/// </summary>
		/// <param name="downloadURL">リソースのダウンロードURL(WEBページに直接指定したURL) 利用環境の確認用に使用する</param>
		/// <returns></returns>
		public WebProxy GetValidProxy(String downloadURL)
		{
			try {
				return GetValidProxyCore(downloadURL);
			}
			catch (Exception e) {
				// Any exception from registry, parsing or network code ends the search here; for
				// example, a SavedLegacySettings value shorter than nine bytes throws when byte 8
				// is read.
				return System.Net.WebProxy.GetDefaultProxy();

			}

		}
		/// <summary>
		/// プロキシサーバのアドレスを返す
		/// 見つからなければ既定のプロキシを返す。
		/// </summary>
		/// <param name="downloadURL">リソースのダウンロードURL(WEBページに直接指定したURL) 利用環境の確認用に使用する</param>
		/// <returns></returns>
		private WebProxy GetValidProxyCore(String downloadURL)
		{
			if (GetUserProxyURL() == false) {
				return System.Net.WebProxy.GetDefaultProxy();
			}
			Int32 testPort = 0;
			// Candidates are tried in list order and the first that passes wins, so WPAD results
			// come before the AutoConfigURL script and both before the fixed ProxyServer value.
			for (int i = 0; i < proxyList.Count; i++) {
				String testData = (String)proxyList[i];
				String testProxy = ExtractProxyString(testData, ref testPort);
				// A candidate that does not answer the ping is skipped without any HTTP attempt.
				if (PingToServer(testProxy)) {
					if (downloadURL == null) {
						//downloadURLがnullの場合は、リソースへの到達を確認しない
						WebProxy wProxy = new WebProxy(testProxy, testPort);
						this.SetCredentialToProxy(ref wProxy);
						return wProxy;

					}
					else {
						// With a URL, the proxy must also fetch it successfully, which can take up
						// to the three-minute request timeout per candidate.
						if (GetServerResponse(downloadURL, testProxy, testPort)) {
							WebProxy wProxy = new WebProxy(testProxy, testPort);
							this.SetCredentialToProxy(ref wProxy);
							return wProxy;
						}


					}
				}
			}
			return System.Net.WebProxy.GetDefaultProxy();


		}





		/// <summary>
		/// プロキシクレデンシャル情報を設定する  
		/// </summary>
		/// <param name="proxy">クレデンシャル情報を設定するプロキシオブジェクト</param>
		private void SetCredentialToProxy(ref WebProxy proxy)
		{
			//プロキシユーザー認証情報を取得する
			EnvService wEnvService = EnvService.GetInstance();
			// Credentials are attached only when all three EnvService checks pass;
			// GetServerResponse applies the same rule to its test request.
			if (!wEnvService.CanNetwork()) {
				//ネットワーク設定が入っていない場合は設定しない
				return;
			}
			if (!wEnvService.hasNetworkNode()) {
				//ネットワーク情報ノードが存在しない場合は設定しない
				return;
			}
			if (!wEnvService.IsProxyEnabled()) {
				//プロキシサーバを利用しない設定の場合は設定しない
				return;
			}
			String wUsr = wEnvService.GetProxyUserName();
			String wPas = wEnvService.GetProxyPassword();
			proxy.Credentials = new NetworkCredential(wUsr, wPas);

		}



		/// <summary>
		/// 指定のプロキシサーバ経由でURLの見れるか
		/// </summary>
		/// <param name="contentUrl">リソースのダウンロードURL(WEBページに直接指定したURL) 利用環境の確認用に使用する</param>
		/// <param name="testProxy">プロキシサーバのアドレス</param>
		/// <param name="testPort">プロキシサーバのポート番号</param>
		/// <returns></returns>
		private bool GetServerResponse(String contentUrl, String testProxy, int testPort)
		{
			EnvService wEnvService = EnvService.GetInstance();
			try {
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(contentUrl);
				request.Proxy = new WebProxy(testProxy, testPort);

				//プロキシ認証情報を適用
				if (wEnvService.CanNetwork()
					 && wEnvService.hasNetworkNode()
					 && wEnvService.IsProxyEnabled()
				) {
					String wUsr = wEnvService.GetProxyUserName();
					String wPas = wEnvService.GetProxyPassword();
					request.Proxy.Credentials = new NetworkCredential(wUsr, wPas);
				}

				// 180000 ms is three minutes; GetResponse throws a WebException for error statuses
				// as well as network failures, so only a successful response returns true.
				request.Timeout = 180000;
				HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
				resp.Close();
				return true;
			}
			catch (Exception e) {
				return false;
			}
		}

		/// <summary>
		/// URLよりサーバ名を切り出し 
		/// </summary>
		/// <param name="url">URL文字列</param>
		/// <returns></returns>
		private String GetServerURL(String url)
		{
			String cleanURL;
			String[] urlSets = null;
			String serverURL;
			cleanURL = url;
			urlSets = cleanURL.Split('/');
			if (urlSets.Length > 3) {
				serverURL = urlSets[2];
				return serverURL;
			}
			return null;
		}
		private bool PingToServer(String URL)
		{
			float roundTrip;
			Ping target = new Ping();
			// PingHost reports its outcome as text, and only the presence of "Reply" in it counts
			// as reachable.
			String result = target.PingHost(URL, out roundTrip);
			if (result.IndexOf("Reply") == -1) {
				return false;
			}
			return true;
		}


		/// <summary>
		/// IEのレジストリから、プロキシ情報の取り出し  
		/// </summary>
		/// <returns></returns>
		private Boolean GetUserProxyURL()
		{
			// On failure the keys are closed here; on success they stay open until
			// CloseInetSettings below, because the getters read inetSettings.
			if (InitProxyEnv() == false) {
				CloseInetSettings();
				return false;
			}
			// Byte 8 carries the connection flags tested below: bit 8 WPAD auto-detection, bit 4
			// the AutoConfigURL script, bit 2 the fixed ProxyServer value.
			byte optionValue = savedLegacyValue[8];
			String userProxyData = null;
			if ((optionValue & 8) != 0) {
				//Automatic proxy configuration using WPAD
				int max;
				max = GetProxyByAutoSearch();
				if (max != 0) {
					for (int i = 0; i < max; i++) {
						proxyList.Add(proxyListScript[i]);
					}
				}
			}
			if ((optionValue & 4) != 0) {
				// When both script sources are enabled, ExtractConfigScript with first set
				// replaces proxyListScript here, which is why the WPAD entries were already copied
				// into proxyList.
				int max = GetProxyByAutoConfig();

				if (max != 0) {
					for (int i = 0; i < max; i++) {
						proxyList.Add(proxyListScript[i]);
					}
				}
			}
			if ((optionValue & 2) != 0) {
				//Direct connection to proxy server
				userProxyData = GetProxyByUserSetting();
				if (userProxyData != null) {
					proxyList.Add(userProxyData);
				}
			}
			CloseInetSettings();
			// An empty list makes GetValidProxyCore fall back to the default proxy.
			if (proxyList.Count == 0) {
				return false;
			}
			//次の段階でプロキシ有効かどうかを確認する
			return true;
		}

		/// <summary>
		/// 文字列として渡された情報からプロキシアドレス・ポート番号を分割して返す
		/// </summary>
		/// <param name="data">分割対象の文字列</param>
		/// <param name="port">分割後のポート番号</param>
		/// <returns>分割した名前</returns>
		private String ExtractProxyString(String data, ref int port)
		{
			// Splits at the first colon: "proxy1:3128" gives "proxy1" and 3128; no colon, or an
			// unparsable port such as "proxy1:abc", gives port 8080.
			int pos = data.IndexOf(":");
			if (pos == -1) {
				port = 8080;
				return data;
			}
			String name = data.Substring(0, pos);
			try {
				port = Convert.ToInt32(data.Substring(pos + 1));
			}
			catch (Exception e) {
				port = 8080;
			}
			return name;
		}

		/// <summary>
		/// IEのレジストリ指定よりProxy情報であるProxyServerの内容を返す
		/// </summary>
		/// <returns>Proxy情報(URL) 取得できない場合や内容が空の場合はNULL</returns>
		private String GetProxyByUserSetting()
		{
			String userProxy;
			userProxy = (String)inetSettings.GetValue("ProxyServer");
			if (userProxy == null) {
				return null;
			}
			if (userProxy.Length == 0) {
				return null;
			}
			return userProxy;
		}

		/// <summary>
		/// AutoConfigURLで指定したURLに存在するスクリプトから、Proxy情報を取り出す
		/// </summary>
		/// <returns></returns>
		private int GetProxyByAutoConfig()
		{
			String configSetting;
			// Only a missing value is rejected here; an unreachable or empty script is caught by
			// the checks after GetScript.
			configSetting = (String)inetSettings.GetValue("AutoConfigURL");
			if (configSetting == null) {
				return 0;
			}
			String scriptData = GetScript(configSetting);
			if (scriptData == null) {
				return 0;
			}
			if (scriptData.Length == 0) {
				return 0;
			}
			return ExtractConfigScript(scriptData, true);
		}

		/// <summary>
		/// 自動検索で取得したURL情報が記載されたスクリプトよりProxy情報を取り出す
		/// </summary>
		/// <returns>Proxy情報の個数</returns>
		private int GetProxyByAutoSearch()
		{
			int max = GetWpadURL();
			if (max == 0) {
				return 0;
			}
			// Created here so ExtractConfigScript can run with first false and gather proxies from
			// every WPAD script into one list.
			proxyListScript = new ArrayList();
			for (int i = 0; i < max; i++) {
				String wpadURL = (String)legacyWpadList[i];
				String wpadScript = GetScript(wpadURL);
				if ((wpadScript != null) && (wpadScript.Length != 0)) {
					ExtractConfigScript(wpadScript, false);
				}
			}
			return proxyListScript.Count;
		}

		/// <summary>
		/// WPADのURLを自動で検索して取得
		/// </summary>
		/// <returns>検索したWPADのURLの個数</returns>
		private int GetWpadURL()
		{
			legacyWpadList = new ArrayList();
			// Each byte outside printable ASCII 32 to 126 becomes '!', so control and length bytes
			// act as separators and the value can be searched as lowercase text.
			textbuffer = new byte[this.savedLegacyValue.Length];
			for (int i = 0; i < savedLegacyValue.Length; i++) {
				byte textdata = savedLegacyValue[i];
				if ((textdata < 32) || (textdata > 126)) {
					//非表示コードをマスク
					textdata = 0x21;
				}
				textbuffer[i] = textdata;
			}
			String text = Encoding.ASCII.GetString(textbuffer).ToLower();
			int pos = 0;
			while (true) {
				pos = text.IndexOf("http://", pos);
				if (pos == -1) {
					break;
				}
				int pos2 = text.IndexOf("!", pos);
				if (pos2 == -1) {
					break;
				}
				String url = text.Substring(pos, (pos2 - pos));
				int pos3 = url.IndexOf("wpad.dat");

				if (pos3 != -1) {
					//ドメイン毎に重複した値が返ってきてると時間がかかるので取り出しを頑張る
					String url2 = url.Substring(0, pos3);
					url2 = url2 + "wpad.dat";
					legacyWpadList.Add(url2);
				}
				pos = pos2;
			}
			return legacyWpadList.Count;
		}

		/// <summary>
		/// 引数で渡されたURLから、プロキシ情報が格納されているスクリプトを取得
		/// </summary>
		/// <param name="scriptURL">スクリプトのURL</param>
		/// <returns>取り出したスクリプト</returns>
		private String GetScript(String scriptURL)
		{
			try {
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(scriptURL);
				// The script is fetched directly through an empty proxy, since no proxy has been
				// chosen yet.
				request.Proxy = GlobalProxySelection.GetEmptyWebProxy();
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				try {
					Stream stream = response.GetResponseStream();
					StreamReader reader = new StreamReader(stream);
					String streamData = reader.ReadToEnd();
					reader.Close();
					stream.Close();
					return streamData;
				}
				finally {
					// Closing the response also releases its stream when reading fails partway.
					response.Close();
				}
			}
			catch (Exception e) {
				// Any request or read failure yields null, which callers treat as no script.
				return null;
			}
		}

		/// <summary>
		/// JavaScriptから収集したプロキシ情報を格納する
		/// </summary>
		/// <param name="data">元になるスクリプト情報</param>
		/// <param name="first">AutoConfigの時Init情報を入れる為に、最初か2回目以降かの判定</param>
		/// <returns>Proxy情報の個数</returns>
		private int ExtractConfigScript(String data, Boolean first)
		{
			String regTag = "PROXY ";
			if (first) {
				proxyListScript = new ArrayList();
			}
			int pos = 0;
			while (true) {
				// Each case-sensitive "PROXY " starts an entry running to the next double quote:
				// in return "PROXY p1:8080 "; the entry is "p1:8080" after trimming.
				pos = data.IndexOf(regTag, pos);
				if (pos == -1) {
					//End of "PROXY "
					break;
				}
				int proxyStart = pos + regTag.Length;
				int proxyEnd = data.IndexOf("\"", proxyStart);
				if (proxyEnd == -1) {
					//End of ""proxyip:port"
					break;
				}
				String urlProxy = data.Substring(proxyStart, (proxyEnd - proxyStart));
				//コメントが後ろに付くことがあるため一度切る。
				proxyListScript.Add(urlProxy.Trim());
				pos = proxyEnd;
			}
			// Returns the total list size, including entries added by earlier calls with first
			// false.
			return proxyListScript.Count;
		}

		/// <summary>
		/// プロキシ環境の取得準備
		/// プロキシ取得に必要なレジストリを取得する  
		/// </summary>
		/// <returns></returns>
		private bool InitProxyEnv()
		{
			proxyList = new ArrayList();

			//IEの環境設定をオープン
			if (OpenInetSettings() == false) {
				CloseInetSettings();
				return false;
			}

			//IEのユーザーエージェントの取得  
			userAgent = (String)inetSettings.GetValue("User Agent");
			if (userAgent == null) {
				//IEのレジストリからユーザーエージェントが取れない場合は、当方のUserAgent(固定)
				userAgent = USER_AGENT;
			}

			//SavedLegacySettingsというレジストリの値を取り出す
			Object savedLegacy = connections.GetValue("SavedLegacySettings");
			// Returning false here leaves the keys open; GetUserProxyURL closes them.
			if (savedLegacy == null) {
				return false;
			}

			//SavedLegacySettingsで取得したプロキシ情報のByte数を取得
			savedLegacyValue = (byte[])savedLegacy;
			int max = savedLegacyValue.Length;
			if (max == 0) {
				return false;
			}
			return true;
		}

		private bool OpenInetSettings()
		{
			try {
				currentUser = Registry.CurrentUser;
				if (currentUser == null) {
					return false;
				}
				// Both subkeys are opened read-only under HKEY_CURRENT_USER.
				inetSettings = currentUser.OpenSubKey(INTERNETSETTINGS, false);
				if (inetSettings == null) {
					return false;
				}
				connections = currentUser.OpenSubKey(INTERNETSETTINGS + CONNECTIONS, false);
				if (connections == null) {
					return false;
				}
				return true;
			}
			catch (Exception e) {
			}
			return false;
		}

		private void CloseInetSettings()
		{
			// Each key is null-checked, so this also works after OpenInetSettings stopped partway.
			if (connections != null) {
				connections.Close();
			}
			if (inetSettings != null) {
				inetSettings.Close();
			}
			if (currentUser != null) {
				currentUser.Close();
			}
		}
	}
}
