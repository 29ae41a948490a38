/*
 * A scene object that registers itself by name with InteractionManager so it can be driven from
 * there: play an animation motion, glide to a new position over a set time, or be destroyed after
 * a delay. Registration happens in Awake when Name is set, and removal in OnDestroy.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.Class;

public class InteractiveObject : MonoBehaviour, InteractionManager.IInteractiveObject
{
    public string ObjectName;

    private AnimationController _animController;
    private bool _isMoving;
    private Vector3 targetPos;
    private Quaternion targetRot;
    private float changeInterval;

    public string Name
    {
        get { return ObjectName; }
        set { ObjectName = value; }
    }

    private void Awake()
    {
        _animController = gameObject.GetComponent<AnimationController>();
        // With a null Name the object is never registered, but OnDestroy still asks for its
        // removal by name.
        if (Name != null)
        {
            AddToInteractionManager();
        }
    }

    private void OnDestroy()
    {
        RemoveFromInteractionManager();
    }

    private void Update()
    {
        // Steps toward the target each frame. When the remaining time reaches 0 it snaps to the
        // exact position and rotation, so rotation changes only at the end.
        if (_isMoving)
        {
            if (changeInterval <= 0)
            {
                gameObject.transform.position = targetPos;
                gameObject.transform.rotation = targetRot;
                _isMoving = false;
                return;
            }

            ChangeTransform();
            changeInterval -= TimeService.GameDeltaTime;
        }
    }

    public void PlayMotion(MotionIDType motionID)
    {
        if (_animController != null)
        {
            _animController.PlayMotion(motionID);
        }
        else
        {
            CommonLogger.Debug("Object name : " + Name + " doesn't have animation controller.");
        }
    }

    /// <summary>
    /// An interval of 0 or less makes the next Update snap to the target at once.
    /// </summary>
    public void ChangeTransform(Vector3 pos, Quaternion rot, float interval)
    {
        targetPos = pos;
        targetRot = rot;
        changeInterval = interval;
        _isMoving = true;
    }

    public void DestroyInteractiveObject(float delayTime)
    {
        Destroy(gameObject, delayTime);
    }

    public void OnInteractiveObjectRemoved()
    {
    }

    public void AddToInteractionManager()
    {
        InteractionManager.AddInteractiveObject(this);
    }

    public void RemoveFromInteractionManager()
    {
        InteractionManager.RemoveInteractiveObject(Name);
    }

    /// <summary>
    /// Moves by the remaining offset times deltaTime divided by the remaining time, so speed stays
    /// constant. Example: 10 units left, 2 s left and 0.1 s delta gives a 0.5-unit step. Update
    /// calls this only while changeInterval is above 0, so the divisor is never 0.
    /// </summary>
    private void ChangeTransform()
    {
        float x = (targetPos.x - gameObject.transform.position.x) * TimeService.GameDeltaTime / changeInterval;
        float y = (targetPos.y - gameObject.transform.position.y) * TimeService.GameDeltaTime / changeInterval;
        float z = (targetPos.z - gameObject.transform.position.z) * TimeService.GameDeltaTime / changeInterval;
        gameObject.transform.position = new Vector3(gameObject.transform.position.x + x, gameObject.transform.position.y + y, gameObject.transform.position.z + z);
    }
}
