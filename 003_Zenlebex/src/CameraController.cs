using UnityEngine;

/// <summary>
/// Keeps the main camera looking at the character it follows (this object when none is set),
/// from Offset turned about the vertical by 90 degrees per CameraSetNum, and shakes it on request.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Transform character;
    public int CameraSetNum;
    public Vector3 Offset = new Vector3(0f, 10f, -8f);

    private float _shakeEndTime;
    private float _shakeAmount;

    void LateUpdate()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }
        Transform focus = character != null ? character : transform;
        Vector3 position = focus.position + Quaternion.Euler(0f, 90f * CameraSetNum, 0f) * Offset;
        if (Time.time < _shakeEndTime)
        {
            position += Random.insideUnitSphere * _shakeAmount;
        }
        camera.transform.position = position;
        camera.transform.LookAt(focus.position);
    }

    public void Shake(float time, float amount)
    {
        _shakeEndTime = Time.time + time;
        _shakeAmount = amount;
    }
}
