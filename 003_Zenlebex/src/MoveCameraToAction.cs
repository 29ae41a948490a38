/*
 * Moves the main camera from its current pose to a position and rotation set in XML, over a set
 * time. FromXml reads the target and the duration. ProcessAction captures the camera's starting
 * pose and registers Update with the EventSystem. Update then blends toward the target each tick
 * until the elapsed time reaches the duration, marks the action finished and unregisters itself.
 * Reset, Remove and OnFinish drop the camera reference; Reset and Remove also unregister Update if
 * the action had started.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;
using Zenlebex.Framework.Logging;

/// <summary>
/// 动画时间轴动作
/// 使相机移动至某个位置 xml静态调用
/// </summary>
public class MoveCameraToAction : BaseAction
{
    /// <summary>
    /// 移动相机到某位置时间
    /// </summary>
    private float _time;

    /// <summary>
    /// Target point, applied as the camera's world position (transform.position).
    /// </summary>
    private Vector3 _localPosition;

    /// <summary>
    /// Target rotation, built with Quaternion.Euler from the Rotation attribute read as Euler
    /// angles in degrees.
    /// </summary>
    private Quaternion _localRotation;

    private Vector3 _camStartPos;

    private Quaternion _camStartRot;

    private Transform _targetCamera;

    /// <summary>
    /// Seconds elapsed since ProcessAction. It is capped at _time so the blend factor never goes
    /// above 1.
    /// </summary>
    private float _passedTime = 0f;

    public MoveCameraToAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch(node_attr.Name)
            {
                case "Position":
                    _localPosition = CommonUtility.ParseStringToVector3(node_attr.Value);
                    break;
                case "Rotation":
                    _localRotation = Quaternion.Euler(CommonUtility.ParseStringToVector3(node_attr.Value));
                    break;
                case "Time":
                    _time = float.Parse(node_attr.Value);
                    break;
                case "CanSkip":
                    _canSkip = bool.Parse(node_attr.Value);
                    break;
                default:
                    break;
            }
        }
        return base.FromXml(node);
    }

    /// <summary>
    /// The blend factor is _passedTime / _time. For example, with Time 2 and a 0.5 s delta, the
    /// first tick moves the camera a quarter of the way. When the action is skipped, the time is
    /// forced to the end, so this tick snaps the camera to the target and finishes.
    /// </summary>
    protected override void Update(float delta)
    {
        if (_isSkip)
        {
            _passedTime = _time;
        }
        _passedTime += delta;
        // The cap is applied after adding delta, so an overshoot or the skip case lands exactly on
        // factor 1, the target pose.
        if (_passedTime > _time)
        {
            _passedTime = _time;
        }
        _targetCamera.position = Vector3.Lerp(_camStartPos, _localPosition, _passedTime / _time);
        _targetCamera.rotation = Quaternion.Lerp(_camStartRot, _localRotation, _passedTime / _time);
        if (_passedTime >= _time)
        {
            IsFinish = true;
            EventSystem.RemoveUpdateCallbacks(Update);
        }
    }

    public override void ProcessAction()
    {
        // The camera and its start pose are taken when the action runs, not when it loads, so the
        // move begins from wherever the camera is at that moment.
        _targetCamera = Camera.main.transform;
        if (_targetCamera == null)
        {
            CommonLogger.Error("[CameraFollowAction.ProcessAction] Main Camera is not exist.");
            IsFinish = true;
            return;
        }
        _camStartPos = new Vector3(_targetCamera.transform.position.x, _targetCamera.transform.position.y, _targetCamera.transform.position.z);
        _camStartRot = new Quaternion(_targetCamera.transform.rotation.x, _targetCamera.transform.rotation.y, _targetCamera.transform.rotation.z, _targetCamera.transform.rotation.w);
        _passedTime = 0f;
        _isProcessing = true;
        EventSystem.AddUpdateCallbacks(Update);
    }

    public override void Reset()
    {
        // Update is unregistered only if ProcessAction got far enough to register it.
        if (_isProcessing)
        {
            EventSystem.RemoveUpdateCallbacks(Update);
        }
        if (_targetCamera != null)
        {
            _targetCamera = null;
        }
        _passedTime = 0f;
        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isProcessing)
        {
            EventSystem.RemoveUpdateCallbacks(Update);
        }
        if (_targetCamera != null)
        {
            _targetCamera = null;
        }
        base.Remove();
    }

    protected override void OnFinish()
    {
        if (_targetCamera != null)
        {
            _targetCamera = null;
        }
        base.OnFinish();
    }
}
