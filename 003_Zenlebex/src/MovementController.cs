/*
 * Turns the first touch into a move or attack order each frame. A touch over the NGUI layer is
 * ignored. Otherwise a ray from the main camera that hits a mob or a destructible makes it the
 * target of the PVE team or of the local player. A ray that hits neither moves the team or the
 * character to where the ray meets the ground plane y = 0, and a ring effect marks that point.
 * Both kinds of order turn off auto control. The static FreezeMovement flag is shared by all
 * instances and blocks input while it is set.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework;

public class MovementController : MonoBehaviour
{
    [HideInInspector]
    public float Speed = 7f;
    [HideInInspector]
    public float AngularBlendingTime = 0.2f;
    [HideInInspector]
    public float StoppingDistance = 0.05f;
    [HideInInspector]
    public float MaxSprintDistance = 8f;
    [HideInInspector]
    public float SprintDuration = 0.2f;

    private GameObject _moveTarget;
    private EffectController _moveTargetEffect;
    private Transform _transform;
    private CharacterComponent _charComp;
    private bool _isLinked;

    /// <summary>
    /// Every call to LinkActorComponent clears this flag, so enabling any controller unfreezes
    /// movement for all of them.
    /// </summary>
    public static bool FreezeMovement = false;

    public GameObject MoveTarget
    {
        get
        {
            return _moveTarget;
        }
    }

    private void Start()
    {
        LinkActorComponent();
    }

    void OnEnable()
    {
        LinkActorComponent();
    }

    void OnDisable()
    {
        // Disabling the controller stops both movement and rotation of the linked character.
        if (_charComp != null) _charComp.StopMoving(true, true);
    }


    private void OnSpawned()
    {

    }

    private void OnDespawned()
    {
        Singleton<EffectManager>.Instance.StopEffect(_moveTargetEffect);
    }

    private void LinkActorComponent()
    {
        // In PVE team mode the character component is not looked up, since team moves go through
        // GameNetwork.PVETeam instead.
        if (!GameNetwork.PVETeam.IsUsePVETeam)
        {
            _charComp = GetComponent<CharacterComponent>();
        }

        _isLinked = _charComp != null;

        // The ring object is created once and reused across enable cycles; it always starts
        // hidden.
        if (_moveTarget == null)
        {
            _moveTarget = new GameObject("MoveTargetEffect");
            _moveTargetEffect = Singleton<EffectManager>.Instance.StartEffect(_moveTarget, "System_MoveRing");
        }

        _moveTarget.SetActive(false);

        FreezeMovement = false;
    }

    private void Update()
    {
        // The conditional operator binds loosest here. In team mode only FreezeMovement blocks
        // input, while in solo mode an unlinked controller is blocked as well.
        if (GameNetwork.PVETeam.IsUsePVETeam ? FreezeMovement : !_isLinked || FreezeMovement)
        {
            _moveTarget.SetActive(false);
            return;
        }

        if (GameNetwork.PVETeam.IsUsePVETeam)
        {
            // The ring hides once the team stops or auto control is on, but touch input is still
            // processed after this.
            if (!GameNetwork.PVETeam.IsMoving || GameNetwork.LocalPlayer.EnableAutoControl || ClientPVEPlayer.EnableAutoControl)
            {
                _moveTarget.SetActive(false);
            }
        }
        else
        {
            if (!GameNetwork.LocalPlayerComponent.IsMoving || GameNetwork.LocalPlayer.EnableAutoControl || ClientPVEPlayer.EnableAutoControl)
            {
                _moveTarget.SetActive(false);
            }
        }

        // Input needs at least one touch. The mouse check then also requires the primary button to
        // be held and not released this frame.
        if (Input.touchCount <= 0) return;

        if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
        {
            RaycastHit NGUIhit;
            Ray NGUIray = UICamera.currentCamera.ScreenPointToRay(UICamera.GetTouch(0).pos);
            // Touches that hit the UI layer are left to the UI and give no movement order.
            if (Physics.Raycast(NGUIray, out NGUIhit, Mathf.Infinity, Utility.NGUILayer))
            {
                return;
            }

            Touch firstTouch = Input.GetTouch(0);
            Ray ray = Camera.main.ScreenPointToRay(firstTouch.position);
            ProcessMove(ray);
        }
    }

    private void ProcessMove(Ray ray)
    {
        RaycastHit hit;

        // t scales the ray so that it reaches the plane y = 0. For example, origin y 10 and
        // direction y -0.5 give t = -20, and origin - t * direction then has y 10 - 10 = 0.
        float t = ray.origin.y / ray.direction.y;
        Vector3 pos = ray.origin - t * ray.direction; //去掉- t变成+，点击效果会以另一种方式呈现

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, Utility.MobLayer))
        {
            if (hit.collider != null)
            {
                MobComponent mobComp = hit.collider.gameObject.GetComponent<MobComponent>();

                // A mob under the touch takes priority; the destructible is checked only when the
                // hit object has no MobComponent.
                if (mobComp != null)
                {
                    Mob target = mobComp.Mob;
                    if (target != null)
                    {
                        if (GameNetwork.PVETeam.IsUsePVETeam)
                        {
                            GameNetwork.PVETeam.SetTeamTarget(target);
                        }
                        else
                        {
                            GameNetwork.LocalPlayer.Target = target;
                        }

                        _moveTarget.SetActive(false);
                        GameNetwork.LocalPlayer.EnableAutoControl = false;
                        ClientPVEPlayer.EnableAutoControl = false;
                    }
                }
                else
                {
                    var desComp = hit.collider.gameObject.GetComponent<DestructibleComponent>();
                    if (desComp != null)
                    {
                        if (GameNetwork.PVETeam.IsUsePVETeam)
                        {
                            GameNetwork.PVETeam.SetTeamTarget(desComp.DestructibleObj);
                        }
                        else
                        {
                            GameNetwork.LocalPlayer.Target = desComp.DestructibleObj;
                        }

                        _moveTarget.SetActive(false);
                        GameNetwork.LocalPlayer.EnableAutoControl = false;
                        ClientPVEPlayer.EnableAutoControl = false;
                    }
                }
            }
        }
        else 
        {
            if (GameNetwork.PVETeam.IsUsePVETeam)
            {
                bool[] TeamMemberValids;
                if (GameNetwork.PVETeam.TeamController.TeamMove(pos, 0, out TeamMemberValids))
                {
                    // The same buff ID is removed on both move paths whenever a move is accepted.
                    GameNetwork.LocalPlayer.RemoveBuffID(1000999);
                    _moveTarget.transform.position = pos;
                    _moveTarget.SetActive(true);
                    
                    GameNetwork.LocalPlayer.EnableAutoControl = false;
                    ClientPVEPlayer.EnableAutoControl = false;
                }
            }
            else if (_charComp.Character.Move(pos, 0f))
            {
                GameNetwork.LocalPlayer.RemoveBuffID(1000999);

                // Only the solo move drops the current target; the team path leaves targets
                // unchanged.
                GameNetwork.LocalPlayer.Target = null;
                _moveTarget.transform.position = pos;
                _moveTarget.SetActive(true);

                GameNetwork.LocalPlayer.EnableAutoControl = false;
                ClientPVEPlayer.EnableAutoControl = false;
            }
        }
    }
}
