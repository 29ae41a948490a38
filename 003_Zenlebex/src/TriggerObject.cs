/*
 * Collider trigger that reports, through an InteractionManager.Trigger named by Name, when an
 * object of the chosen kind enters, stays in or leaves it. Kinds are told apart by
 * PVEPlayerComponent, MobComponent or BulletComponent. Stay time accumulates while a target is
 * inside and is reported once per full second of accumulated stay.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class TriggerObject : MonoBehaviour
{
    public enum TargetType
    {
        PLAYER,
        MOB,
        BULLET
    }

    public string Name;
    public TargetType Target;

    private float _stayTime;
    private float _lastSendStayTime;

    private InteractionManager.Trigger _trigger;

    private void Awake()
    {
        // Name must already be set, for example in the inspector, because the Trigger is built
        // from it here.
        _trigger = new InteractionManager.Trigger(Name);
        gameObject.layer = LayerMask.NameToLayer("TriggerObject");
    }

    private void Update()
    {
        // Sends Stay each time another second has accumulated since the last report: sent at 1.02,
        // the next goes out at 2.02 or later.
        if (_stayTime - _lastSendStayTime >= 1f)
        {
            RaiseTriggerEvent(InteractionManager.TriggerEvent.Stay, _stayTime);
            _lastSendStayTime = _stayTime;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (IsTarget(other))
        {
            RaiseTriggerEvent(InteractionManager.TriggerEvent.Enter, TimeService.CurrentGameTime);
        }
    }

    /// <summary>
    /// One counter is shared by all matching colliders, so two targets inside add time twice per
    /// physics step.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (IsTarget(other))
        {
            _stayTime += TimeService.GameDeltaTime;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Any matching exit resets both counters, even if other targets are still inside.
        if (IsTarget(other))
        {
            _stayTime = 0f;
            _lastSendStayTime = 0f;
            RaiseTriggerEvent(InteractionManager.TriggerEvent.Exit, TimeService.CurrentGameTime);
        }
    }

    private void OnDestroy()
    {
        _trigger.Remove();
    }

    private void RaiseTriggerEvent(Zenlebex.Sqs.Common.InteractionManager.TriggerEvent triggerEvent, float time)
    {
        _trigger.RaiseTriggerEvent(triggerEvent, time);
    }

    private bool IsTarget(Collider other)
    {
        bool check = true;
        switch (Target)
        {
            case TargetType.PLAYER:
                check = other.GetComponent<PVEPlayerComponent>() != null;
                break;
            case TargetType.MOB:
                check = other.GetComponent<MobComponent>() != null;
                break;
            case TargetType.BULLET:
                check = other.GetComponent<BulletComponent>() != null;
                break;
        }

        return check;
    }
}
