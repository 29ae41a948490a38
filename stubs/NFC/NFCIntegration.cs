// Stand-in for the device's NFC plug-in (the Java class com.Zenlebex.TOB.NFCIntegration): no
// reader hardware; it holds the tag presented to it until the game reads it, through the phone's
// own reader and through the BLE reader alike.
using System;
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

    /// <summary>Holds a card, its UID in hex, to the phone and to the BLE reader.</summary>
    public void Present(string hexUID)
    {
        _phoneTag = Convert.FromHexString(hexUID);
        _bleTags = new string[] { hexUID };
    }

    public int GetBLEState()
    {
        if (!_bleConnected) return InitialSuccess;
        return _bleTags.Length > 0 ? TagDetected : TagNotDetected;
    }

    public void ConnectBLEDevice() { _bleConnected = true; }

    public void DisconnectBLEDevice() { _bleConnected = false; }

    public void SetBLENFCScan(bool scan) { }

    public string[] GetBLEUIDs()
    {
        string[] tags = _bleTags;
        _bleTags = new string[0];
        return tags;
    }

    public void SetAndroidNFCScan(bool scan) { }

    public bool hasNewTag() { return _phoneTag != null; }

    public byte[] getUID()
    {
        byte[] uid = _phoneTag;
        _phoneTag = null;
        return uid;
    }
}
