using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
namespace Zenlebex.Framework
{
	[Serializable]
	public class ConfigData
	{
		public static string FileName = "Config";
		public static string Ext = ".xml";
		#if UNITY_ANDROID || !(UNITY_WEBGL || UNITY_EDITOR)
			public static string Path = UnityEngine.Application.streamingAssetsPath + "/";
		#elif UNITY_WEBGL
			public static string Path = "RemoteResource/";
		#else
			public static string Path = UnityEngine.Application.streamingAssetsPath + "/";
		#endif

		public bool IsInit;

		private Dictionary<string, string> _settingDatas;
		public Dictionary<string, string> SettingDatas
		{
			get {
				if(_settingDatas == null)
				{
					this.Load();
					if(_settingDatas == null)
					{
						_settingDatas = new Dictionary<string, string>();
					}
				}

				return this._settingDatas;
			}
		}

		public void Load (MemoryStream ms)
		{
			_settingDatas = new Dictionary<string, string>();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(ms);
			XmlNode rootNode = xmlDoc.DocumentElement;
			foreach (XmlNode dataNode in rootNode)
			{
				SettingDatas.Add(dataNode.Name, dataNode.InnerText);
			}
			IsInit = true;
		}
		public void Load ()
		{
			string LoginStr = Path + FileName + Ext;
			if ( File.Exists(LoginStr))
			{
				FileStream fs = new FileStream(LoginStr, FileMode.Open, FileAccess.Read);
				byte[] bytes = new byte[fs.Length];
				fs.Read(bytes, 0, (int)fs.Length);

				MemoryStream ms = new MemoryStream(bytes);

				Load(ms);
				fs.Close();
			}

		}

		public void Save ()
		{
			string path = Path + FileName + Ext;
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = xmlDoc.CreateElement("Config");
			xmlDoc.AppendChild(rootNode);
			foreach (string key in SettingDatas.Keys)
			{
				rootNode.AppendChild(CreateNode(xmlDoc, key, SettingDatas[key]));
			}
			
			if (File.Exists(path)) 
			{
				File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
			} 
			
			xmlDoc.Save(path);
		}
		
		private XmlNode CreateNode (XmlDocument xmlDoc, string name, string value)
		{
			XmlNode node = xmlDoc.CreateElement(name);
			node.InnerText = value;
			return node;
		}
	}
	
	public class ConfigManager
	{
		private static ConfigData _config;

		public static bool _chooseSecond = false;
		public static void Init (MemoryStream ms)
		{
			Config.Load(ms);
			chooseSecond = false;
		}


		public static bool IsInit
		{
			get {return _config != null && _config.IsInit;}
		}
		public static bool chooseSecond
		{
			get{ return _chooseSecond; }
			set{ _chooseSecond = value; }
		}

		#region 

		private static ConfigData Config
		{
			get 
			{
				if (_config == null)
				{
					_config = new ConfigData();
				}
				return _config;
			}
		}
		private static string GetStringProperty (string name, string defaultValue)
		{
			if (Config.SettingDatas.ContainsKey(name))
			{
				return Config.SettingDatas[name];
			}
			return defaultValue;
		}
		
		private static int GetIntProperty (string name, int defaultValue)
		{
			if (Config.SettingDatas.ContainsKey(name))
			{
				return int.Parse(Config.SettingDatas[name]);
			}
			return defaultValue;
		}

		public static string BundleVersion
		{
			get { return GetStringProperty("BundleVersion", "0,0,0"); }
		}
		public static bool IsStandalone
		{
			get 
			{ 
				if(Config.SettingDatas.ContainsKey("IsStandalone"))
				{
					return bool.Parse(Config.SettingDatas["IsStandalone"]);
				}

				return false;
			}
		}
		public static ResourceModeType ResourceMode
		{
			get 
			{
				if(Config.SettingDatas.ContainsKey("ResourceMode"))
				{
					return (ResourceModeType)Enum.Parse(typeof(ResourceModeType), Config.SettingDatas["ResourceMode"]);
				}

				return ResourceModeType.Remote;
			}
		}
		public static string Scene
		{
			get
			{
				return GetStringProperty ("Scene", "Login");
			}
		}
		public static uint PlayerID
		{
			get
			{
				if(Config.SettingDatas.ContainsKey("PlayerID"))
				{
					return uint.Parse( Config.SettingDatas["PlayerID"]);
				}

				return 50051028;
			}
		}
		public static string WebIPAddress
		{
			get
			{
				if(chooseSecond)
					return GetStringProperty ("SecondWebServerIP", "127.0.0.1");
				else
					return GetStringProperty ("WebServerIP", "127.0.0.1");
			}
		}
		public static string SecondAssetRemotePath
		{
			get
			{
				return GetStringProperty ("SecondAssetRemotePath", "  ");
			}
		}

		public static LocalizeVersionType LocalizeVersion
		{
			get
			{
				if(Config.SettingDatas.ContainsKey("LocalizeVersion"))
				{
					return (LocalizeVersionType)Enum.Parse(typeof(LocalizeVersionType), Config.SettingDatas["LocalizeVersion"]);
				}
				
				return LocalizeVersionType.CH;
			}
		}
		public static string UpdateVersionURL
		{
			get
			{
				return GetStringProperty ("UpdateVersionURL", "https://play.google.com/store");
			}
		}
		public static string IPAddress
		{
			get
			{
				if(chooseSecond)
					return GetStringProperty ("SecondServerIP", "127.0.0.1") + ":" + GetStringProperty ("SecondPort", "5058");
				else
					return GetStringProperty ("ServerIP", "127.0.0.1") + ":" + GetStringProperty ("Port", "5058");
			}
		}
		public static string ServerName
		{
			get
			{
				return GetStringProperty ("ServerName", "Login");
			}
		}
		public static string GameVersion
		{
			get
			{
				return GetStringProperty ("GameVersion", "v1.0");
			}
		}
		public static void SetServerIP( string ip , string port)
		{
			Config.SettingDatas["ServerIP"] = ip;
			Config.SettingDatas["Port"] = port;
		}
		public static string FlurryAPIKey
		{
			get
			{
				return GetStringProperty ("FlurryAPIKey", string.Empty);
			}
		}
		public static string TalkingData_AppID
		{
			get
			{
				return GetStringProperty ("TalkingData_AppID", string.Empty);
			}
		}
		public static string TalkingData_ChannelID
		{
			get
			{
				return GetStringProperty ("TalkingData_ChannelID", string.Empty);
			}
		}
		public static int PartytrackAndroidAppID
		{
			get
			{
				return GetIntProperty ("PartytrackAndroidAppID", 0);
			}
		}
		public static string PartytrackAndroidKey
		{
			get
			{
				return GetStringProperty ("PartytrackAndroidKey", string.Empty);
			}
		}
		public static int PartytrackIOSAppID
		{
			get
			{
				return GetIntProperty ("PartytrackIOSAppID", 0);
			}
		}
		public static string PartytrackIOSKey
		{
			get
			{
				return GetStringProperty ("PartytrackIOSKey", string.Empty);
			}
		}
		#endregion
	}
}
