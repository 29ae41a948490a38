using System;
using UnityEngine;
using Zenlebex.Sqs.Common;

/// <summary>
/// A guide character of the conversation panel. Each step shows the pose and face it names and
/// moves the NPC to the panel's place of that index, which the panel gives through
/// GetTweenPositionHandler.
/// </summary>
public class GuideNPC : MonoBehaviour
{
    public delegate Vector3 GetTweenPositionDelegate(int posIndex);
    public static GetTweenPositionDelegate GetTweenPositionHandler;

    /// <summary>
    /// Local units per second, in real time so a paused game still moves it.
    /// </summary>
    public float TweenSpeed = 2000f;

    private Vector3 _target;

    public bool IsTweening { get; private set; }

    /// <summary>
    /// Hides every pose until a step shows one.
    /// </summary>
    public void Init()
    {
        foreach (Transform pose in transform)
        {
            pose.gameObject.SetActive(false);
        }
        IsTweening = false;
    }

    public void PlayActionStart(ConversationActionData actionData)
    {
        gameObject.SetActive(true);
        foreach (Transform pose in transform)
        {
            bool isShown = pose.name == actionData.PoseName;
            pose.gameObject.SetActive(isShown);
            if (isShown)
            {
                foreach (Transform face in pose)
                {
                    if (Enum.IsDefined(typeof(GuideNPCPose.FaceType), face.name))
                    {
                        face.gameObject.SetActive(face.name == actionData.FaceType.ToString());
                    }
                }
            }
        }

        int posIndex;
        int.TryParse(actionData.ActionParameter, out posIndex);
        if (GetTweenPositionHandler != null)
        {
            _target = GetTweenPositionHandler(posIndex);
            IsTweening = true;
        }
    }

    public void PlayActionEnd()
    {
        IsTweening = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (IsTweening)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _target, TweenSpeed * TimeService.RealDeltaTime);
            IsTweening = transform.localPosition != _target;
        }
    }
}
