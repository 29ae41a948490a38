/*
 * Moves the main camera over a set time from where it stands to a pose fixed relative to the PVE
 * team leader, then holds it there. FromXml reads the offsets and the duration. ProcessAction
 * records the start pose, computes the target and hooks Update into the event system's update
 * callbacks. Update then interpolates each frame until the time runs out. Reset, Remove and
 * OnFinish unhook the callback where needed and drop the cached camera transform.
 */
using System.Xml;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;

public class CameraFollowAction : BaseAction
{
    /// <summary>
    /// Duration in seconds. At zero, the first Update clamps elapsed time to zero and finishes at
    /// once.
    /// </summary>
    private float _time = 0.0f;
    private Vector3 _positionOffset = Vector3.zero;
    private Vector3 _rotationOffset = Vector3.zero;
    private Vector3 _targetPosition = Vector3.zero;
    private Quaternion _targetRotation = Quaternion.identity;

    private Vector3 _camStartPos = Vector3.zero;
    private Quaternion _camStartRot = Quaternion.identity;

    private Transform _targetCamera = null;

    private float _passedTime = 0.0f;
    
    public CameraFollowAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "PositionOffset":
                    _positionOffset = CommonUtility.ParseStringToVector3(attribute.Value);
                    break;
                case "RotationOffset":
                    _rotationOffset = CommonUtility.ParseStringToVector3(attribute.Value);
                    break;
                case "Time":
                    _time = float.Parse(attribute.Value);
                    break;
                case "CanSkip":
                    _canSkip = bool.Parse(attribute.Value);
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    protected override void Update(float delta)
    {
        // Skipping jumps elapsed time to the end, so the camera snaps to the target on this frame.
        if (_isSkip)
        {
            _passedTime = _time;
        }

        _passedTime += delta;
        
        // Passed time clamp
        if (_passedTime > _time)
        {
            _passedTime = _time;
        }

        // At the end the exact target pose is written, so the last frame does not stop short of it
        // through interpolation.
        if (_passedTime >= _time)
        {
            _targetCamera.position = _targetPosition;
            _targetCamera.rotation = _targetRotation;
            
            IsFinish = true;
            EventSystem.RemoveUpdateCallbacks(Update);
        }
        else
        {
            // The fraction is elapsed over total time. For example, with Time 2 and 0.5 seconds
            // passed, the camera sits a quarter of the way from start to target.
            _targetCamera.position = Vector3.Lerp(_camStartPos, _targetPosition, _passedTime / _time);
            _targetCamera.rotation = Quaternion.Lerp(_camStartRot, _targetRotation, _passedTime / _time);
        }
    }

    public override void ProcessAction()
    {
        _targetCamera = Camera.main.transform;
        // Without a camera the action logs an error and finishes at once, and Update is never
        // registered.
        if (_targetCamera == null)
        {
            CommonLogger.Error("[CameraFollowAction.ProcessAction] Main Camera is not exist.");
            IsFinish = true;
            return;
        }

        _camStartPos = new Vector3(_targetCamera.transform.position.x, _targetCamera.transform.position.y, _targetCamera.transform.position.z);
        _camStartRot = new Quaternion(_targetCamera.transform.rotation.x, _targetCamera.transform.rotation.y, _targetCamera.transform.rotation.z, _targetCamera.transform.rotation.w);

        // The offset is in the leader's local space, so TransformPoint turns it into a world
        // position that follows the leader's facing.
        _targetPosition = GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].transform.TransformPoint(_positionOffset);
        // The Euler offset is applied after the leader's rotation, so it is relative to the
        // leader's own orientation.
        _targetRotation = GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].transform.rotation * Quaternion.Euler(_rotationOffset);

        _passedTime = 0.0f;

        _isProcessing = true;
        EventSystem.AddUpdateCallbacks(Update);
    }

    public override void Reset()
    {
        // Update is unhooked only if ProcessAction registered it. Elapsed time is zeroed so a
        // rerun starts from the beginning.
        if (_isProcessing)
        {
            EventSystem.RemoveUpdateCallbacks(Update);
        }

        if (_targetCamera != null)
        {
            _targetCamera = null;
        }

        _passedTime = 0.0f;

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
