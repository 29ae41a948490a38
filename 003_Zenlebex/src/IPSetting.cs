/*
 * Lets a tester change the server host and port at runtime through an immediate-mode GUI and then
 * reconnect. Start loads the Preloader scene when the GameSystem object is missing. It then splits
 * ConfigManager.IPAddress into host and port for the two text fields. Pressing the button writes
 * the edited values back through ConfigManager. It then reinitialises resource pools, copies the
 * new address and server name into Server and disconnects any connected login or game peer.
 */
using UnityEngine;
using Zenlebex.Framework;


/// <summary>
/// Server IP設定
/// </summary>
public class IPSetting : MonoBehaviour {

    private string _serverIP;
    private string _serverPort;
    public bool Show;

	// Use this for initialization
	void Start () {
        // 沒有經過開始場景
        GameObject EntryObject = GameObject.Find("GameSystem");
        if (EntryObject == null) {
            Application.LoadLevel("Preloader");
        }

        // The address must have the form host:port; empty pieces are dropped, so element 0 is the
        // host and element 1 the port.
        string[] ipInfo = ConfigManager.IPAddress.Split(":".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        _serverIP = ipInfo[0];
        _serverPort = ipInfo[1];
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// OnGUI function
    /// </summary>
    void OnGUI() {
        if (Show) {
            // Everything is drawn in a 500 by 500 area near the top left and only while Show is
            // set.
            GUILayout.BeginArea(new Rect(0, 10, 500, 500));
            GUILayout.Label("Server IP = " + ConfigManager.IPAddress, GUILayout.Width(500), GUILayout.Height(20));
            // Both fields cap input at 90 characters and are redrawn each frame from the private
            // fields, which keeps the edits.
            _serverIP = GUILayout.TextField(_serverIP, 90);
            _serverPort = GUILayout.TextField(_serverPort, 90);
            if (GUILayout.Button("Set & Continue", GUILayout.Height(20), GUILayout.Width(150))) {
                // The config must be updated first, since Restart reads the new address back from
                // ConfigManager.
                ResetConfig();
                Restart();
            }

            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// 更新server參數
    /// </summary>
    void ResetConfig() {
        ConfigManager.SetServerIP(_serverIP, _serverPort);
    }

    /// <summary>
    /// 重新啟動遊戲
    /// </summary>
    void Restart() {
        //重設Resources
        ResourceManager.InitPools();

        //將serverInfo帶入
        Server.LoginAddress = ConfigManager.IPAddress;
        Server.LoginServerName = ConfigManager.ServerName;

        // Only peers that are connected are disconnected, so a restart with no open connection is
        // harmless.
        if (Server.LoginPeer.IsConnected) {
            Server.LoginPeer.Disconnect();
        }

        if (Server.GamePeer.IsConnected) {
            Server.GamePeer.Disconnect();
        }
    }
}
