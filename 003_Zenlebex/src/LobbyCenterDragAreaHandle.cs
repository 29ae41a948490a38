/*
 * Lets the player turn and poke the three lobby character models through three invisible UI drag
 * areas, and sizes those areas to fit each character's collision shape. Start hooks drag and click
 * handlers onto every area. The touched area picks a troop slot: center is the first character,
 * left the second and right the third. That slot's character id then finds the model in the local
 * player's object table. A drag spins the model, while a click plays IdleSp and stores its end
 * time in _idleSpRecoverTime. Updating is subscribed to UIManager.UpdateEvent only while some slot
 * is waiting, and it puts models back to Idle; SetLobby3DModelVisible resets the three models and
 * toggles the character info UI.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Protocol;
using UnityEngine;

public class LobbyCenterDragAreaHandle : MonoBehaviour
{
    //three area belong to center/left/right char
    public GameObject CenterRotationAreaGameObject;
    public GameObject LeftRotationAreaGameObject;
    public GameObject RightRotationAreaGameObject;
    public UIWidget CenterRotationAreaUIWidget;
    public UIWidget LeftRotationAreaUIWidget;
    public UIWidget RightRotationAreaUIWidget;
    /// <summary>
    /// Slot positions indexed 0 center, 1 left, 2 right: the center model stands at x 0, z 2, and
    /// the side models at x 2 and -2, slightly nearer at z 1.8.
    /// </summary>
    private readonly float[] _lobbyCharsPosX = new[] {0.0f, 2, -2};
    private readonly float _lobbyCharsPosY = 0;
    private readonly float[] _lobbyCharsPosZ = new[] {2, 1.8f, 1.8f};
    private bool _isUpdating;
    /// <summary>
    /// Base drag area size in widget pixels, scaled per character by the collision data in
    /// RecieveCharacterData.
    /// </summary>
    private int _originalDragAreaUIWidgetHeight = 500;
    private int _originalDragAreaUIWidgetWidth = 300;

    /// <summary>
    /// Divisors for collision height and radius: a character whose height is exactly 2.25 and
    /// radius exactly 1.25 gets the base 500 by 300 area, and larger values give a larger area.
    /// </summary>
    private float _maxCharacterDisigeHeightRatio = 2.25f;
    private float _maxCharacterDisigeRadiusRatio = 1.25f;

    //three float belong to center/left/right char's idle recover time
    private float[] _idleSpRecoverTime = new float[3];
    private static LobbyCenterDragAreaHandle _instance;

    public static LobbyCenterDragAreaHandle Instance
    {
        get
        {
            // Awake normally sets the instance; the lookup covers calls made before Awake runs or
            // after the stored object is destroyed, since a destroyed Unity object compares equal
            // to null.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof (LobbyCenterDragAreaHandle)) as LobbyCenterDragAreaHandle;
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // The same two handlers serve all three areas and tell them apart by the dispatching
        // GameObject.
        UIEventListener.Get(CenterRotationAreaGameObject).onDrag += RotationAreaOnDrag;
        UIEventListener.Get(LeftRotationAreaGameObject).onDrag += RotationAreaOnDrag;
        UIEventListener.Get(RightRotationAreaGameObject).onDrag += RotationAreaOnDrag;
        UIEventListener.Get(CenterRotationAreaGameObject).onClick += AreaOnClick;
        UIEventListener.Get(LeftRotationAreaGameObject).onClick += AreaOnClick;
        UIEventListener.Get(RightRotationAreaGameObject).onClick += AreaOnClick;
    }

    private void OnDestroy()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Runs on each UI update while any IdleSp is pending. count starts at 3 and drops once for
    /// each slot whose recover time has passed, and each such slot gets Idle played again on every
    /// call. Only when all three have passed, so count reaches 0, does the method unsubscribe
    /// itself and clear _isUpdating, which lets a later click subscribe it anew.
    /// </summary>
    private void Updating(GameObject dispatcher)
    {
        GameObject characterObj = null;
        ulong id = 0;
        int count = 3;

        if (_idleSpRecoverTime[0] <= UpdateManager.Instance.CurrentTime)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar;
            // A slot with no loaded model still counts as recovered, so an empty slot cannot keep
            // the update running.
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
            {
                var animationController = characterObj.GetComponent<AnimationController>();
                animationController.PlayMotion(MotionIDType.Idle);
            }
            --count;
        }

        if (_idleSpRecoverTime[1] <= UpdateManager.Instance.CurrentTime)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar;
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
            {
                var animationController = characterObj.GetComponent<AnimationController>();
                animationController.PlayMotion(MotionIDType.Idle);
            }
            --count;
        }

        if (_idleSpRecoverTime[2] <= UpdateManager.Instance.CurrentTime)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar;
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
            {
                var animationController = characterObj.GetComponent<AnimationController>();
                animationController.PlayMotion(MotionIDType.Idle);
            }
            --count;
        }

        if (count == 0)
        {
            UIManager.UpdateEvent -= Updating;
            _isUpdating = false;
        }
    }

    /// <summary>
    /// Maps the dragged area to its troop slot and spins that model about its own vertical axis by
    /// the horizontal drag in degrees: a drag of 12 pixels to the right turns it by -12 degrees.
    /// </summary>
    private void RotationAreaOnDrag(GameObject gameObject, Vector2 delta)
    {
        ulong id = 0;
        if (gameObject == CenterRotationAreaGameObject)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar;
        }
        else if (gameObject == LeftRotationAreaGameObject)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar;
        }
        else if (gameObject == RightRotationAreaGameObject)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar;
        }
        // Zero means the slot is empty or the dispatcher is none of the three areas; either way
        // nothing turns.
        if (id == 0)
        {
            return;
        }
        GameObject characterObj = null;
        if (!GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
        {
            return;
        }
        characterObj.transform.Rotate(0, -delta.x, 0);
    }

    /// <summary>
    /// Plays the one-off IdleSp motion on the clicked slot's model unless one is still running
    /// there.
    /// </summary>
    private void AreaOnClick(GameObject gameObject)
    {
        ulong id = 0;
        int i = 0;
        if (gameObject == CenterRotationAreaGameObject)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar;
            i = 0;
        }
        else if (gameObject == LeftRotationAreaGameObject)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar;
            i = 1;
        }
        else if (gameObject == RightRotationAreaGameObject)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar;
            i = 2;
        }
        if (id == 0)
        {
            return;
        }
        GameObject characterObj = null;
        if (!GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
        {
            return;
        }
        var now = TimeService.CurrentGameTime;
        // Clicks before the stored recover time are ignored. For example, a click at time 10 with
        // an IdleSp length of 2.5 sets the recover time to 12.5. Clicks until then do nothing, and
        // the first Updating call at or after 12.5 plays Idle again.
        if (_idleSpRecoverTime[i] < now)
        {
            var animationController = characterObj.GetComponent<AnimationController>();
            animationController.PlayMotion(MotionIDType.IdleSp);

            var recoverTime = now + animationController.GetMotionLength(MotionIDType.IdleSp);
            _idleSpRecoverTime[i] = recoverTime;
            // The flag keeps Updating from being added to UpdateEvent twice when several slots are
            // clicked before any of them recovers.
            if (!_isUpdating)
            {
                UIManager.UpdateEvent += Updating;
                _isUpdating = true;
            }
        }
    }

    /// <summary>
    /// A troop change puts new characters in the slots, so all three areas are resized.
    /// </summary>
    private void OnTroopChanged(byte troopIndex)
    {
        AdjuseDragAreaSize();
    }

    /// <summary>
    /// Resizes the drag area of whichever slot holds this character, using the collision entry
    /// looked up by its CollisionType. A character in no slot, or a type with no entry, leaves
    /// every widget unchanged.
    /// </summary>
    private void RecieveCharacterData(PlayerCharacter playerCharacter)
    {
        var characterType = playerCharacter.CharactersAttribute.CollisionType;
        CollisionAttributeData collectRollisionData;
        if (playerCharacter.CharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar)
        {
            if (BaseData<byte, CollisionAttributeData>.Data.TryGetValue(characterType, out collectRollisionData))
            {
                // Height follows collision height: a CollisionParam3 of 1.125 gives floor(1.125 /
                // 2.25 * 500) = 250 pixels high.
                var resultWidgetHeight = (int)Mathf.Floor(collectRollisionData.CollisionParam3 / _maxCharacterDisigeHeightRatio * _originalDragAreaUIWidgetHeight);
                // Width follows the radius: CollisionParam2 of 0.625 gives floor(0.625 / 1.25 * 300)
                // = 150 pixels wide.
                var resultWidgetWidth = (int)Mathf.Floor(collectRollisionData.CollisionParam2 / _maxCharacterDisigeRadiusRatio * _originalDragAreaUIWidgetWidth);
                CenterRotationAreaUIWidget.height = resultWidgetHeight;
                CenterRotationAreaUIWidget.width = resultWidgetWidth;
            }
        }
        else if (playerCharacter.CharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar)
        {
            if (BaseData<byte, CollisionAttributeData>.Data.TryGetValue(characterType, out collectRollisionData))
            {
                var resultWidgetHeight = (int)Mathf.Floor(collectRollisionData.CollisionParam3 / _maxCharacterDisigeHeightRatio * _originalDragAreaUIWidgetHeight);
                var resultWidgetWidth = (int)Mathf.Floor(collectRollisionData.CollisionParam2 / _maxCharacterDisigeRadiusRatio * _originalDragAreaUIWidgetWidth);
                LeftRotationAreaUIWidget.height = resultWidgetHeight;
                LeftRotationAreaUIWidget.width = resultWidgetWidth;
            }
        }
        else if (playerCharacter.CharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar)
        {
            if (BaseData<byte, CollisionAttributeData>.Data.TryGetValue(characterType, out collectRollisionData))
            {
                var resultWidgetHeight = (int)Mathf.Floor(collectRollisionData.CollisionParam3 / _maxCharacterDisigeHeightRatio * _originalDragAreaUIWidgetHeight);
                var resultWidgetWidth = (int)Mathf.Floor(collectRollisionData.CollisionParam2 / _maxCharacterDisigeRadiusRatio * _originalDragAreaUIWidgetWidth);
                RightRotationAreaUIWidget.height = resultWidgetHeight;
                RightRotationAreaUIWidget.width = resultWidgetWidth;
            }
        }
    }

    /// <summary>
    /// Runs RecieveCharacterData once per slot, and each call changes only the widget of the slot
    /// whose id matches.
    /// </summary>
    private void AdjuseDragAreaSize()
    {
        RecieveCharacterData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar));
        RecieveCharacterData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar));
        RecieveCharacterData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar));
    }
    
    /// <summary>
    /// Puts each loaded model back at its slot position and clears any drag rotation with the
    /// identity rotation. It then shows or hides the model, restarts Idle, and shows or hides the
    /// character info UI to match. Nothing happens while LocalPlayerComponent is null.
    /// </summary>
    public void SetLobby3DModelVisible(bool visible)
    {
        ulong id = 0;
        GameObject characterObj = null;
        if (GameNetwork.LocalPlayerComponent != null)
        {
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar;
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
            {
                characterObj.transform.localPosition = new Vector3(_lobbyCharsPosX[0], _lobbyCharsPosY, _lobbyCharsPosZ[0]);
                characterObj.transform.rotation = Quaternion.identity;
                characterObj.SetActive(visible);
                // Idle also cuts off a running IdleSp, while that slot's stored recover time stays
                // as it was.
                characterObj.GetComponent<AnimationController>().PlayMotion(MotionIDType.Idle);
            }
            
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar;
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
            {
                characterObj.transform.localPosition = new Vector3(_lobbyCharsPosX[1], _lobbyCharsPosY, _lobbyCharsPosZ[1]);
                characterObj.transform.rotation = Quaternion.identity;
                characterObj.SetActive(visible);
                characterObj.GetComponent<AnimationController>().PlayMotion(MotionIDType.Idle);
            }
            
            id = GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar;
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(id, out characterObj))
            {
                characterObj.transform.localPosition = new Vector3(_lobbyCharsPosX[2], _lobbyCharsPosY, _lobbyCharsPosZ[2]);
                characterObj.transform.rotation = Quaternion.identity;
                characterObj.SetActive(visible);
                characterObj.GetComponent<AnimationController>().PlayMotion(MotionIDType.Idle);
            }

            if (visible)
            {
                LobbyUIManager.Instance.EnableCharacterInfoUI();
            }
            else
            {
                LobbyUIManager.Instance.DisableCharacterInfoUI();
            }
        }
    }
}
