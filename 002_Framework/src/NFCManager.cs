/*
 * Bridges a Unity scene to an Android Java NFC plugin and polls two tag sources on timers from
 * Update: the phone's own NFC and a BLE-connected reader. Start creates the plugin class and sets
 * the init flag, and the EnableNFC and EnableBLENFC setters act only after that succeeds. Once a
 * timer passes its interval, the plugin is queried. BLE results are compared with the previous
 * poll's tag list to raise new-tag and lost-tag callbacks, while each new phone NFC tag raises a
 * byte-array callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;

public class NFCManager : MonoBehaviour {

	//可能結果
	public enum BLEState : int{
        INITIAL_FAIL = 0,		//初始化失敗
        INITIAL_SUCCESS = 1,	//初始化成功
        DEV_DISCONNECTED = 20,	//BLE設備連線失敗/已中斷
        DEV_CONNECTED = 21,		//BLE設備已連線
        TAG_NOT_DECTECED = 30,	//未偵測到TAG
        TAG_DECTECED = 31		//已偵測到TAG
	}	

	public delegate void NFCHandler(string tagUID);
	
    public delegate void UIDHandler(byte[] tagUID);
    
	public static NFCManager Instance;

	public bool EnableNFC
	{
		get
		{			
			return _enableNFCScanning;
		}
		set
		{
			if(_initOK)
			{
				if(_enableNFCScanning != value)
				{	
					// SetAndroidNFCScan updates _enableNFCScanning, so the getter reflects the
					// change. Zeroing the timer makes the first poll wait a full interval.
					SetAndroidNFCScan(value);
					_nfcUpdateTimer = 0;
					CommonLogger.Error("EnableNFC: " + _enableNFCScanning);
				}									
			}
			else
			{	
				CommonLogger.Error("NFCManager initialed fail.");
			}
		}
	}


	public bool EnableBLENFC
	{
		get
		{
			return _enableBLENFC;
		}
		set
		{
			if(_initOK)
			{
				if(_enableBLENFC != value)
				{
					// Stored before the connect or disconnect attempt and kept whatever its
					// outcome.
					_enableBLENFC = value;
					if(value)
					{
						ConnectBLENFC();
						_bleUpdateTimer = 0;
					}
					else
					{
						DisconnectBLENFC();
					}
				}
				CommonLogger.Error("EnableBLENFC: " + _enableBLENFC);
			}
			else
			{
				CommonLogger.Error("NFCManager initialed fail.");
			}
		}
	}


	bool _initOK = false;
	
	bool _enableBLENFC = false;	

	public float BLEUpdateInterval = 0.5f;

	float _bleUpdateTimer = 0;

	List<string> _bleTagList = new List<string>();

	List<string> _tempList = new List<string>();

	string _bleOutputStr = "Plugin not init.";

	string _bleLostStr = "Plugin not init.";

	string _nfcOutputStr = "Plugin not init.";


	public float NFCUpdateInterval = 0.5f;
	
	
	float _nfcUpdateTimer = 0;

	bool _enableBLENFCScanning = false;

	bool _enableNFCScanning = false;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		Enable();
	}
		
	
	void Enable()
	{
		_initOK = false;
		AndroidJNI.AttachCurrentThread();

		if(NFCPlugin == null)
		{
			NFCPlugin = new AndroidJavaClass("com.Zenlebex.TOB.NFCIntegration");
		}

		if(NFCPlugin != null)
		{
			_initOK = true;
			CommonLogger.Debug("NfcPlugin Init.");
		}
		else
		{
			// Turning the component off stops Unity from calling Update.
			enabled = false;
			CommonLogger.Error("NfcPlugin Init failed.");
		}
	}	

	void Disable()
	{				
		if(_initOK)
		{
			// Both setters only act when _initOK is true.
			EnableNFC = false;
			EnableBLENFC = false;
		}
		AndroidJNI.DetachCurrentThread();
		
		if(NFCPlugin != null)
		{
			NFCPlugin = null;
		}
	}

	protected static char[] hexArray = "0123456789ABCDEF".ToCharArray();
	
	/// <summary>
	/// Each byte becomes two uppercase hex digits, high nibble first; for example {0x04, 0xA1}
	/// gives "04A1".
	/// </summary>
	public string bytesToHex(byte[] bytes)
	{
		
		char[] hexChars = new char[bytes.Length * 2];
		for (int j=0; j<bytes.Length; j++)
		{
			int v = bytes[j] & 0xFF;
			hexChars[j * 2] = hexArray[v >> 4];
			hexChars[j * 2 + 1] = hexArray[v & 0x0F];
		}
		return new string(hexChars);
	}

	// Update is called once per frame
	void Update () {
		if(_initOK)
		{
			float deltaTime = Time.deltaTime;
			UpdateBLENFCScanning(deltaTime);
			UpdateNFCScanning(deltaTime);	
		}
	}

	public BLEState GetBLENFCState()
	{
		// The plugin's int is cast directly, and callers rely on the enum's numeric order for >=
		// checks.
		return (BLEState)NFCPlugin.CallStatic<int>("GetBLEState");
	}
	
	void ConnectBLENFC()
	{		
		// Any value of 1 or more passes, so every state except INITIAL_FAIL allows connecting.
		if(GetBLENFCState() >= BLEState.INITIAL_SUCCESS)
		{
			_bleTagList.Clear();
			NFCPlugin.CallStatic("ConnectBLEDevice");
			SetBLENFCScan(true);			
		}
		else
		{
			CommonLogger.Error("BLE Service initialed fail.");
		}
	}

	void DisconnectBLENFC()
	{		
		SetBLENFCScan(false);
		// Matches DEV_CONNECTED and both tag states (21, 30, 31).
		if(GetBLENFCState() >= BLEState.DEV_CONNECTED)
		{                      
			_bleTagList.Clear();
			NFCPlugin.CallStatic("DisconnectBLEDevice");			
		}
	}
	
	void SetBLENFCScan(bool scan)
	{				
		NFCPlugin.CallStatic("SetBLENFCScan", scan);
		_enableBLENFCScanning = scan;
	}

	void UpdateBLENFCScanning(float deltaTime)
	{		
		_bleUpdateTimer += deltaTime;

		if(_bleUpdateTimer < BLEUpdateInterval)		
			return;

		if(_enableBLENFCScanning && _bleUpdateTimer >= BLEUpdateInterval)
		{						
			BLEState state = GetBLENFCState();			
			_bleOutputStr = state.ToString() + " ";			
			if(state == BLEState.TAG_DECTECED)
			{
				
				string[] tags = NFCPlugin.CallStatic<string[]>("GetBLEUIDs");
				_bleOutputStr += "[" + tags.Length + "] ";
				foreach(string s in tags)
				{
					_bleOutputStr += "[" + s + "] ";
				}
												
				OnBLEUIDsRead(tags);
			}
			else if(state == BLEState.TAG_NOT_DECTECED)
			{
				// Every remembered tag is reported lost once, then the list is cleared so it is
				// not reported again.
				int count = _bleTagList.Count;
				if(OnLostUIDHandler != null)
				{
					for(int i = 0;i < count;i++)
					{
						OnLostUIDHandler(_bleTagList[i]);
					}
				}
				_bleTagList.Clear();
			}
			else if(state == BLEState.DEV_DISCONNECTED)
			{
				// Returns without subtracting the interval, so the timer stays above it and the
				// state is queried every frame until it changes.
				return;				
			}
						
			// Subtracting keeps the cadence: with an interval of 0.5 and a timer of 0.62, the next
			// poll comes 0.38 s later.
			_bleUpdateTimer -= BLEUpdateInterval;
		}		
	}

	/// <summary>
	/// Copies last poll's tags to _tempList and rebuilds _bleTagList from this poll. Tags absent
	/// from the copy are new; matched ones are removed from it, so only lost ones remain. Example:
	/// previous [A,B], current [B,C] gives C new and A lost (lost=1).
	/// </summary>
	void OnBLEUIDsRead(string[] tags)		
	{
		int total = tags.Length;
		int lost = _bleTagList.Count;
		_tempList.Clear();
		_tempList.AddRange(_bleTagList);
		_bleTagList.Clear();

		string line;
		//deal read tag
		for(int i = 0;i < total;i++)
		{
			line = tags[i];
			_bleTagList.Add(line);
			CommonLogger.Error("TAG Read: " + line);
			if(!_tempList.Contains(line))
			{
				if(OnNewUIDHandler != null)
				{
					OnNewUIDHandler(line);
				}
			}
			else
			{
				lost--;
				_tempList.Remove(line);
			}			
		}

		if(lost > 0)
		{
			// Only reset when something was lost; otherwise it keeps its earlier text.
			_bleLostStr = "[" + lost + "] ";
		}
		//deal lost tag
		for(int i = 0;i < lost;i++)
		{
			_bleLostStr += _tempList[i] + " ";
		}
		if(OnLostUIDHandler != null)
		{
			for(int i = 0;i < lost;i++)
			{
				OnLostUIDHandler(_tempList[i]);
			}
		}	
	}

	void SetAndroidNFCScan(bool scan)
	{
		NFCPlugin.CallStatic("SetAndroidNFCScan", scan);
		_enableNFCScanning = scan;
	}

	void UpdateNFCScanning(float deltaTime)
	{
		_nfcUpdateTimer += deltaTime;
		if(_enableNFCScanning && _nfcUpdateTimer >= NFCUpdateInterval)
		{
			// At most one tag is fetched per poll.
			if(NFCPlugin.CallStatic<bool>("hasNewTag"))
			{
				byte[] uid = NFCPlugin.CallStatic<byte[]>("getUID");
				OnNewIntent(uid);
			}           
			_nfcUpdateTimer -= NFCUpdateInterval;
		}

	}

	public UIDHandler OnNewIntentHandle;

	byte[] _tagUID;

	void OnNewIntent(byte[] value) {
		
		// A null UID is ignored, leaving the previous _tagUID and output text.
		if(value != null)
		{
			_nfcOutputStr = bytesToHex(value);
			_tagUID = value;

			if(OnNewIntentHandle != null)
			{
				OnNewIntentHandle(_tagUID);
			}
		}
	}

    /// <summary>
    /// Stays null until Enable runs in Start, and every plugin call goes through it.
    /// </summary>
    private AndroidJavaClass NFCPlugin;
    public NFCHandler OnNewUIDHandler;
    public NFCHandler OnLostUIDHandler;
}
