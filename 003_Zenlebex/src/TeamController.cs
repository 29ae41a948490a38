/*
 * Drives a PVE team from one GameObject. TeamMove sends the leader to a destination. Each frame
 * while GameNetwork.PVETeam is moving, every other member is sent to its formation offset from the
 * leader once it drifts more than MaxDistance away. With auto control on and the team target
 * within the leader's enabled-skill range, follower movement is skipped that frame. The camera and
 * movement controllers are cached on demand and enabled or disabled with this component, and keys
 * 1–3 switch the leader and refocus the camera.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class TeamController : MonoBehaviour
{

    #region public field

    public float MaxDistance = 1f;
    public bool FreezeTeamUpdate { get; set; }

    #endregion

    #region private field

    private CameraController _camera;
    private MovementController _move;
    private Vector3 _targetPos;

    #endregion

    /// <summary>
    /// Looks up the camera controller if it is not cached, then points it at the team's
    /// CameraFoucs.
    /// </summary>
    public void CameraFoucs()
    {
        if (_camera == null)
        {
            _camera = gameObject.GetComponent<CameraController>();
        }

        if (_camera != null)
        {
            _camera.character = GameNetwork.PVETeam.CameraFoucs;
        }
    }


    /// <summary>
    /// playerMoveSuccess is sized to the team even when frozen; it stays all false after a freeze
    /// or a failed leader move. When the leader's Move succeeds, the team target is cleared and
    /// every slot is marked true, but followers are moved only by the formation logic in Update,
    /// not here.
    /// </summary>
    public bool TeamMove(Vector3 dest, float stopDistance, out bool[] playerMoveSuccess)
    {
        _targetPos = dest;
        playerMoveSuccess = new bool[GameNetwork.PVETeam.PlayerComps.Length];

        if (FreezeTeamUpdate)
        {
            return false;
        }

        if (GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].Character.Move(dest, 0))
        {
            playerMoveSuccess[GameNetwork.PVETeam.LeaderIndex] = true;
            GameNetwork.PVETeam.SetTeamTarget(null);

            for (int i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; ++i)
            {
                if (i == GameNetwork.PVETeam.LeaderIndex)
                {
                    continue;
                }
                playerMoveSuccess[i] = true;
            }
            return true;
        }

        return false;
    }

    #region mono logic

    void Start()
    {

    }

    /// <summary>
    /// Caches the controllers, re-enables them, refocuses the camera on the team and unfreezes team
    /// movement.
    /// </summary>
    void OnEnable()
    {
        if (_camera == null)
        {
            _camera = GetComponent<CameraController>();
        }

        if (_move == null)
        {
            _move = GetComponent<MovementController>();
        }

        if (_camera != null)
        {
            _camera.enabled = true;
            _camera.character = GameNetwork.PVETeam.CameraFoucs;
        }

        if (_move != null)
        {
            _move.enabled = true;
        }

        FreezeTeamUpdate = false;
    }

    /// <summary>
    /// Disables only the cached controllers; FreezeTeamUpdate keeps its value.
    /// </summary>
    void OnDisable()
    {
        if (_camera != null)
        {
            _camera.enabled = false;
        }

        if (_move != null)
        {
            _move.enabled = false;
        }
    }

    /// <summary>
    /// Only caches the controllers; nothing is enabled here.
    /// </summary>
    void OnSpawned()
    {
        if (_camera == null)
        {
            _camera = GetComponent<CameraController>();
        }

        if (_move == null)
        {
            _move = GetComponent<MovementController>();
        }

    }

    void OnDespawned()
    {

    }

    // Update is called once per frame
    void Update()
    {
        #region test

        // Keys 1, 2 and 3 set leader index 0, 1 or 2. Because of the else-if chain, only the first
        // key pressed in the chain applies each frame.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            GameNetwork.PVETeam.LeaderIndex = 0;
            CameraFoucs();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            GameNetwork.PVETeam.LeaderIndex = 1;
            CameraFoucs();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            GameNetwork.PVETeam.LeaderIndex = 2;
            CameraFoucs();
        }

        #endregion


        #region team

        if (GameNetwork.PVETeam.IsMoving)
        {
            // The gap is the center distance minus both CollisionParam2 values. For example, 6
            // apart with 0.5 and 1.5 gives 4, so a skill distance of 5 stops follower movement
            // this frame.
            if (ClientPVEPlayer.EnableAutoControl && GameNetwork.PVETeam.TeamTarget != null)
            {
                var distance =
                    Vector3.Distance(GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].Character.Position,
                        GameNetwork.PVETeam.TeamTarget.Position);
                distance = distance -
                           GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].Character.CollisionAttribute
                               .CollisionParam2 - GameNetwork.PVETeam.TeamTarget.CollisionAttribute.CollisionParam2;
                var skillAttr =
                    SkillAttributeData.GetSkillAttribute(
                        GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].GetSkillID(
                            GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].EnabledSkill));
                if (distance < skillAttr.SkillDistance)
                {
                    return;
                }
            }
            for (int i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; ++i)
            {
                if (i == GameNetwork.PVETeam.LeaderIndex)
                {
                    continue;
                }
                // Each follower's goal comes from GetDeltaPosition, using the leader's position,
                // its navigation's last rotation and the follower's index. The follower moves only
                // when it is farther than MaxDistance from that goal, and null characters are
                // skipped.
                var newTargetpos = GameNetwork.PVETeam.GetDeltaPosition(
                    GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].Character.Position,
                    GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex]._navigation.LastRotation,
                    i);
                if (GameNetwork.PVETeam.PlayerComps[i].Character != null && Vector3.Distance(GameNetwork.PVETeam.PlayerComps[i].Character.Position, newTargetpos) > MaxDistance)
                {
                    if (GameNetwork.PVETeam.PlayerComps[i].Character.Move(
                        newTargetpos, 0))
                    {

                    }
                }
            }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// _camera is set only by OnEnable, OnSpawned or CameraFoucs, so this must run after one of
    /// them.
    /// </summary>
    public void OnShakeCamera(float time, float amount)
    {
        _camera.Shake(time, amount);
    }
}
