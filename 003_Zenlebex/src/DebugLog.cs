using UnityEngine;

/// <summary>
/// Debug overlay: shows the last message set in Log.
/// </summary>
public class DebugLog : MonoBehaviour
{
    public static string Log = string.Empty;

    void OnGUI()
    {
        GUILayout.Label(Log);
    }
}
