// Stand-in for the device's NFC plug-in (the Java class com.Zenlebex.TOB.NFCIntegration): no
// reader hardware; the phone's own reader reads a presented tag once, while the BLE reader keeps
// detecting the cards laid on it until they are taken off.
using System;
using System.Linq;
using UnityEngine;

public class NFCIntegration
{
    public const string JavaClassName = "com.Zenlebex.TOB.NFCIntegration";

    // The plug-in's BLE states, as the game's NFCManager.BLEState numbers them.
    const int InitialSuccess = 1;
    const int TagNotDetected = 30;
    const int TagDetected = 31;

    private byte[] _phoneTag;
    private string[] _bleTags = new string[0];
    private bool _bleConnected;

    public static NFCIntegration Instance { get; private set; }

    /// <summary>Makes the plug-in class available to AndroidJavaClass.</summary>
    public static void Register()
    {
        Instance = new NFCIntegration();
        AndroidJavaObject.RegisterStandIn(JavaClassName, Instance);
    }

    /// <summary>Holds a card, its UID in hex, to the phone and lays it on the BLE reader.</summary>
    public void Present(string hexUID)
    {
        _phoneTag = Convert.FromHexString(hexUID);
        if (Array.IndexOf(_bleTags, hexUID) < 0) _bleTags = _bleTags.Append(hexUID).ToArray();
    }

    /// <summary>Takes the cards off the BLE reader.</summary>
    public void TakeOff() { _bleTags = new string[0]; }

    public int GetBLEState()
    {
        if (!_bleConnected) return InitialSuccess;
        return _bleTags.Length > 0 ? TagDetected : TagNotDetected;
    }

    public void ConnectBLEDevice() { _bleConnected = true; }

    public void DisconnectBLEDevice() { _bleConnected = false; }

    public void SetBLENFCScan(bool scan) { }

    public string[] GetBLEUIDs() { return _bleTags; }

    public void SetAndroidNFCScan(bool scan) { }

    public bool hasNewTag() { return _phoneTag != null; }

    public byte[] getUID()
    {
        byte[] uid = _phoneTag;
        _phoneTag = null;
        return uid;
    }
}
