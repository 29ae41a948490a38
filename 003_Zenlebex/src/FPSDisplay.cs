using UnityEngine;

/// <summary>
/// Debug overlay: shows the frame rate, smoothed over the recent frames.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    private float _deltaTime;

    void Update()
    {
        _deltaTime += (Time.deltaTime - _deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        if (_deltaTime > 0f)
        {
            GUILayout.Label(string.Format("{0:0.} FPS", 1f / _deltaTime));
        }
    }
}
