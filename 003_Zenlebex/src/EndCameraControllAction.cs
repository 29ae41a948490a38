/*
 * Returns the main camera to the pose stored in StartCameraControllAction, either by interpolating
 * over Time seconds or by finishing at once, and hands camera control back to the team's
 * CameraController. When Lerp is set, ProcessAction records the start pose and hooks Update.
 * Update moves the camera and unhooks itself at the end. OnFinish re-enables the controller and
 * clears StartCameraControllAction.IsControlling. Remove does the same if control is still held.
 */
using System.Xml;
using UnityEngine;
using Zenlebex.Sqs.Common;

public class EndCameraControllAction : BaseAction
{
    private bool _lerp;
    private float _time;

    private Transform _targetCamera = null;
    private Vector3 _startPos = Vector3.zero;
    private Quaternion _startRot = Quaternion.identity;

    private float _passedTime = 0.0f;

    public EndCameraControllAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        //Empty
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "Lerp":
                    _lerp = bool.Parse(attribute.Value);
                    break;
                case "Time":
                    _time = float.Parse(attribute.Value);
                    // Attributes are read in document order, so Time is forced to 1 only when Lerp
                    // was already read as false.
                    if (!_lerp)
                    {
                        _time = 1.0f;
                    }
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
        // Skipping sets elapsed time to the end, so this frame writes the original pose and
        // finishes.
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

        // The pose is written before the end check. For example, with Time 1 and 0.25 seconds
        // passed, the camera is a quarter of the way back. At the end the fraction is exactly 1.
        _targetCamera.position = Vector3.Lerp(_startPos, StartCameraControllAction.OriginalPosition, _passedTime / _time);
        _targetCamera.rotation = Quaternion.Lerp(_startRot, StartCameraControllAction.OriginalRotation, _passedTime / _time);

        if (_passedTime >= _time)
        {
            IsFinish = true;
            // Cleared here so a later Reset neither unhooks again nor re-enables the controller.
            _isProcessing = false;
            EventSystem.RemoveUpdateCallbacks(Update);
        }
    }

    public override void ProcessAction()
    {
        _targetCamera = Camera.main.transform;

        if (_lerp)
        {
            _startPos = Camera.main.transform.position;
            _startRot = Camera.main.transform.rotation;

            EventSystem.AddUpdateCallbacks(Update);
            _isProcessing = true;
        }
        else
        {
            // Without Lerp the camera is not moved here. The action only completes.
            IsFinish = true;
        }
    }

    public override void Reset()
    {
        // Here the controller is restored only after an interrupted interpolation.
        if (_isProcessing)
        {
            EventSystem.RemoveUpdateCallbacks(Update);
            _isProcessing = false;

            // Open camera controller
            CameraController cameraController = GameNetwork.PVETeam.TeamController.gameObject.GetComponent<CameraController>();
            if (cameraController != null)
            {
                cameraController.enabled = true;
            }
        }

        _targetCamera = null;
        _passedTime = 0.0f;

        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isProcessing)
        {
            EventSystem.RemoveUpdateCallbacks(Update);
        }

        // Control is handed back if it is still held, even when this action never ran.
        if (StartCameraControllAction.IsControlling)
        {
            // Open camera controller
            CameraController cameraController = GameNetwork.PVETeam.TeamController.gameObject.GetComponent<CameraController>();
            if (cameraController != null)
            {
                cameraController.enabled = true;
            }

            StartCameraControllAction.IsControlling = false;
        }
                
        _targetCamera = null;

        base.Remove();
    }

    protected override void OnFinish()
    {
        // Open camera controller
        CameraController cameraController = GameNetwork.PVETeam.TeamController.gameObject.GetComponent<CameraController>();
        if (cameraController != null)
        {
            cameraController.enabled = true;
        }

        StartCameraControllAction.IsControlling = false;

        if (_targetCamera != null)
        {
            _targetCamera = null;
        }

        base.OnFinish();
    }
}
