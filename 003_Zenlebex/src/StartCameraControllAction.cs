/*
 * Takes the camera away from the team's CameraController so other timeline steps can move it
 * directly. ProcessAction saves the main camera's pose in static fields, disables the controller
 * and sets the static IsControlling flag. Remove turns the controller back on and clears the flag,
 * but only if the flag is still set.
 */
using Zenlebex.Sqs.Common;
using UnityEngine;

/// <summary>
/// 动画时间轴动作
/// 将相机标记为手动控制状态 xml静态调用
/// </summary>
public class StartCameraControllAction : BaseAction
{

    /// <summary>
    /// Static, so the saved pose and IsControlling are shared by every instance and stay readable
    /// after this action is gone.
    /// </summary>
    public static Vector3 OriginalPosition;
    public static Quaternion OriginalRotation;
    public static bool IsControlling = false;

    public StartCameraControllAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override void ProcessAction()
    {
        OriginalPosition = Camera.main.transform.position;
        OriginalRotation = Camera.main.transform.rotation;
        // A missing CameraController is tolerated; IsControlling is still set to true.
        CameraController cc = GameNetwork.PVETeam.TeamController.gameObject.GetComponent<CameraController>();
        if (cc != null)
        {
            cc.enabled = false;
        }
        IsControlling = true;
        IsFinish = true;
    }

    public override void Remove()
    {
        //如果动画移除  此处停止相机控制
        if (IsControlling)
        {
            CameraController cc = GameNetwork.PVETeam.TeamController.gameObject.GetComponent<CameraController>();
            if (cc != null)
            {
                cc.enabled = true;
            }
            IsControlling = false;
        }
        base.Remove();
    }
}
