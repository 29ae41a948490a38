/*
 * Client controller for the local player's characters. It keeps one pooled model per character ID
 * in PlayerCharacterObjects and shows only the current character's model. Assigning Player moves
 * event subscriptions to the new ClientPlayer and runs OnSetPlayer. OnSetPlayer despawns models
 * the new player no longer owns, then runs CurrentTroopChanged (hide the old troop, spawn missing
 * models) and OnCharacterChanged (swap the visible model and level listener). OnHurt can
 * auto-switch to the healthiest ready character at low HP, and Update calls RecoverHP about once
 * per second in PVE, Challenge and WordBoss modes.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

/// <summary>
/// 这是一个客户端的PC主控制组件
/// </summary>
public class PlayerComponent : CharacterComponent
{
    /// <summary>
    /// Invoked at the end of CurrentTroopChanged, after the new troop's missing models have been
    /// spawned.
    /// </summary>
    public Action OnCurrentTroopChanged;

    #region 属性

    public ClientPlayer _player;
    public ClientPlayer Player
    {
        get { return _player; }

        // Handlers are removed from the old player before Actor and _player change, so a replaced
        // player's events no longer reach this component. A non-null new player is put in Camp2
        // and subscribed before OnSetPlayer runs.
        set
        {
            var oldPlayer = _player;

            if (oldPlayer != null)
            {
                oldPlayer.OnCharacterChanged -= this.OnCharacterChanged;
                oldPlayer.OnCharacterAdded -= this.OnCharacterAdded;
                oldPlayer.OnCurrentTroopInfoChanged -= this.CurrentTroopChanged;
            }

            Actor = value;
            _player = value;

            if (_player != null)
            {
                _player.Camp = (int)CampType.Camp2;

                _player.OnCharacterChanged += this.OnCharacterChanged;
                _player.OnCharacterAdded += this.OnCharacterAdded;
                _player.OnCurrentTroopInfoChanged += this.CurrentTroopChanged;
            }

            OnSetPlayer(oldPlayer, _player);
        }
    }



    /// <summary>
    /// Maps character ID to its spawned model. It is created in OnInit and set to null in OnDeInit,
    /// so it is only usable between the two.
    /// </summary>
    public Dictionary<ulong, GameObject> PlayerCharacterObjects { get; private set; }

    public GameObject CurrentPCObject
    {
        get { return _renderObj; }
        // Hides the previous model and activates the new one, so at most one model set through
        // here is active; assigning null only hides the old one.
        private set
        {
            if (_renderObj != null)
            {
                _renderObj.SetActive(false);
            }

            _renderObj = value;

            if (_renderObj != null)
            {
                _renderObj.SetActive(true);
            }
        }
    }

    #endregion

    #region component override func


    private CameraController _cameraController;
    protected override void OnAwake()
    {
        base.OnAwake();
        _cameraController = GetComponent<CameraController>();
    }

    protected override void OnInit()
    {
        base.OnInit();

        PlayerCharacterObjects = new Dictionary<ulong, GameObject>();
    }

    /// <summary>
    /// The level listener is detached from the current character before Player is cleared, because
    /// setting Player to null runs OnSetPlayer, which despawns every model.
    /// </summary>
    protected override void OnDeInit()
    {
        base.OnDeInit();

        Player.CurrentPlayerCharacter.OnCharacterLevelChanged -= OnCurrentCharacterLevelChanged;
        Player = null;
        GameNetwork.LocalPlayerComponent = null;
        PlayerCharacterObjects = null;
    }

    protected override void EnableHandler()
    {
        base.EnableHandler();
        this.GameObject.GetComponent<MovementController>().enabled = true;
        this.GameObject.GetComponent<CameraController>().enabled = true;
    }

    protected override void DisableHandler()
    {
        base.DisableHandler();
        this.GameObject.GetComponent<MovementController>().enabled = false;
        this.GameObject.GetComponent<CameraController>().enabled = false;
        this.GameObject.GetComponent<UnityEngine.NavMeshAgent>().enabled = false;
    }

    #endregion

    #region public func

    /// <summary>
    /// charIndex indexes the current troop's CharList; characters with no spawned model are
    /// ignored.
    /// </summary>
    public void SetCharacterActive(int charIndex, bool isActive)
    {
        var charID = Player.TroopInfos[Player.CurrentTroopIndex].CharList[charIndex];
        if (PlayerCharacterObjects.ContainsKey(charID))
        {
            PlayerCharacterObjects[charID].SetActive(isActive);
        }
    }

    /// <summary>
    /// Puts each current-troop model back at its parent's origin with no local rotation; missing or
    /// null entries are skipped.
    /// </summary>
    public void ResetCharactersTransform()
    {
        GameObject pcObject = null;
        for (int i = 0; i < Player.TroopInfos[Player.CurrentTroopIndex].CharList.Length; i++)
        {
            if (PlayerCharacterObjects.TryGetValue(Player.TroopInfos[Player.CurrentTroopIndex].CharList[i], out pcObject))
            {
                if (pcObject != null)
                { 
                    pcObject.transform.localPosition = Vector3.zero;
                    pcObject.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// Damage numbers sit 0.2 higher than the collision offset. Damage to an invincible character
    /// shows nothing and returns before effects and the HP update. With auto control on and HP
    /// above zero, a ratio below Gconst.Code(11000002) triggers a switch; for example, 30 of 100 HP
    /// gives 0.3 for that comparison.
    /// </summary>
    public override void OnHurt(int hurtHP, string hitEffect, bool critical)
    {
        if (hurtHP > 0)
        {
            FloatInfoUIController.ShowInfo("+" + hurtHP.ToString(), Actor.CollisionAttribute.CollisionParam3 + 0.2f,
                                  Transform.position, FloatInfoUIController.InfoType.HEALING_INFO);
        }
        else if (hurtHP != 0)
        {
            if (Character.IsInvincible())
            {
                return;
            }

            FloatInfoUIController.ShowInfo(hurtHP.ToString(), Actor.CollisionAttribute.CollisionParam3 + 0.2f,
                Transform.position, FloatInfoUIController.InfoType.PLAYERDAMAGE_INFO);

            if (OnHitFlashEffect != null)
            {
                OnHitFlashEffect.enabled = true;
            }
            EffectManager.Instance.StartEffect(GameObject, Character.HitEffect);
        }

        EffectManager.Instance.StartEffect(GameObject, hitEffect);

        _hpComponent.UpdateHP();

        if (GameNetwork.LocalPlayer.EnableAutoControl && Player.HP > 0)
        {
            var hpRatio = (float) Player.HP/(float) Player.MaxHP;

            if (hpRatio < Gconst.Code(11000002))
            {
                ChangeToMaxHPCharacter();
            }
        }
    } 

    

    #endregion

    #region logic private func

    /// <summary>
    /// With a null player, this detaches the old level listener, hides the current model, despawns
    /// every model and empties the map. Otherwise it despawns models for IDs the old player had but
    /// the new one lacks, keeping the shared ones. It then reports the troop change from the old
    /// troop (or a TroopInfo built with 0 on first assignment) and the character change from the
    /// old current ID (or 0).
    /// </summary>
    private bool OnSetPlayer(ClientPlayer oldPlayer, ClientPlayer player)
    {

        if (player == null)
        {
            if (oldPlayer != null && oldPlayer.PlayerCharacters.ContainsKey(oldPlayer.CurrentCharacterID))
                oldPlayer.PlayerCharacters[oldPlayer.CurrentCharacterID].OnCharacterLevelChanged -= OnCurrentCharacterLevelChanged;

            CurrentPCObject = null;

            // Keys are copied to an array, and each model is despawned by index before Clear
            // empties the map.
            var list = new ulong[PlayerCharacterObjects.Count];
            PlayerCharacterObjects.Keys.CopyTo(list, 0);

            for (int i = 0; i < list.Length; ++i)
            {
                ResourceManager.Despawn(PoolType.Unit, PlayerCharacterObjects[list[i]]);
            }

            PlayerCharacterObjects.Clear();
            return true;
        }

        var oldCharID = ulong.MinValue;

        if (oldPlayer != null)
        {
            oldCharID = oldPlayer.CurrentCharacterID;
            //删除多余的角色对象

            var deleteList = new List<ulong>(oldPlayer.PlayerCharacters.Keys);

            List<ulong> newIDList;
            if (player != null)
            {
                newIDList = new List<ulong>(player.PlayerCharacters.Keys);
            }
            else
            {
                newIDList = new List<ulong>();
            }
            // Removes from deleteList each ID the new player also owns. For example, old {1,2,3}
            // and new {2,3,4} leaves {1} to despawn.
            for (int i = 0; i < newIDList.Count; ++i)
            {
                if (deleteList.Contains(newIDList[i]))
                {
                    deleteList.Remove(newIDList[i]);
                }
            }

            for (int i = 0; i < deleteList.Count; ++i)
            {
                if (PlayerCharacterObjects.ContainsKey(deleteList[i]))
                {
                    ResourceManager.Despawn(PoolType.Unit, PlayerCharacterObjects[deleteList[i]]);
                    PlayerCharacterObjects.Remove(deleteList[i]);
                }
            }
        }
        else
        {
            var newIDList = new List<ulong>(player.PlayerCharacters.Keys);

            for (int i = 0; i < newIDList.Count; ++i)
            {
            }
        }

        //更列出战组里武器角色
        CurrentTroopChanged(oldPlayer == null ? new ClientPlayer.TroopInfo(0) : oldPlayer.CurrentTroopInfo, player.CurrentTroopInfo);

        OnCharacterChanged(oldCharID, player.CurrentCharacterID);
        return true;
    }

    /// <summary>
    /// Moves the level-up listener from the old character to the new one, spawning a model for
    /// Player.CurrentCharacterID if it has none. With newCharID 0, or no model found, pcObject
    /// stays null, so CurrentPCObject hides the old model and shows none.
    /// </summary>
    private void OnCharacterChanged(ulong oldCharID, ulong newCharID)
    {
        GameObject pcObject = null;

        //刷新角色等级监听
        if (Player.PlayerCharacters.ContainsKey(oldCharID))
        {
            Player.PlayerCharacters[oldCharID].OnCharacterLevelChanged -= OnCurrentCharacterLevelChanged;
        }

        if (newCharID != 0)
        {
            if (!PlayerCharacterObjects.ContainsKey(Player.CurrentCharacterID))
            {
                NewPCObject(Player.CurrentCharacterID);
            }

            if (Player.PlayerCharacters.ContainsKey(newCharID))
            {
                Player.PlayerCharacters[newCharID].OnCharacterLevelChanged += OnCurrentCharacterLevelChanged;
            }
            PlayerCharacterObjects.TryGetValue(newCharID, out pcObject);
            ModelScale = Player.Scale;

            if (pcObject != null)
            {
                SetRenderObj(pcObject);
                OnHitFlashEffect.ClearMaterial();
            }
        }
        CurrentPCObject = pcObject;

        _hpComponent.UpdateHP();
    }

    private void OnCurrentCharacterLevelChanged()
    {
        EffectManager.Instance.StartEffect(CurrentPCObject, "System_LevelUp");
        _hpComponent.UpdateHP();
    }

    private void OnCharacterAdded(ulong characterID)
    {

    }

    /// <summary>
    /// Hides every model of the old troop, then spawns any missing models for the new troop. New
    /// models start inactive, so which one is shown is left to OnCharacterChanged.
    /// </summary>
    private void CurrentTroopChanged(ClientPlayer.TroopInfo oldTroop, ClientPlayer.TroopInfo newTroop)
    {
        for (int i = 0; i < oldTroop.CharList.Length; i++)
        {
            if (PlayerCharacterObjects.ContainsKey(oldTroop.CharList[i]))
            {
                PlayerCharacterObjects[oldTroop.CharList[i]].SetActive(false);
            }
        }

        for (int i = 0; i < newTroop.CharList.Length; ++i)
        {
            if (!PlayerCharacterObjects.ContainsKey(newTroop.CharList[i]))
            {
                NewPCObject(newTroop.CharList[i]);
            }
        }

        if (OnCurrentTroopChanged != null)
        {
            OnCurrentTroopChanged();
        }
    }

    /// <summary>
    /// Returns null when the ID is not owned or the spawn fails, which is logged. Otherwise the
    /// model is parented under this transform, scaled uniformly by the attribute Scale, added to
    /// PlayerCharacterObjects and deactivated. Dictionary.Add throws on an existing key, so callers
    /// check ContainsKey first.
    /// </summary>
    private GameObject NewPCObject(ulong characterID)
    {
        if (!Player.PlayerCharacters.ContainsKey(characterID))
        {
            return null;
        }
        var c = Player.PlayerCharacters[characterID];

        var go = ResourceManager.Spawn(PoolType.Unit, CharacterPrefabDir + c.CharactersAttribute.Model, Transform);

        if (go == null)
        {
            CommonLogger.Error("[PlayerComponent.NewPCObject] Instantiate Character Error, Character Id = " + c.AttributeID);
            return null;
        }

        go.transform.localScale = new Vector3(c.CharactersAttribute.Scale, c.CharactersAttribute.Scale, c.CharactersAttribute.Scale);

        if (!string.IsNullOrEmpty(c.CharactersAttribute.Prefab_Effect))
        {
            EffectManager.Instance.StartEffect(go, c.CharactersAttribute.Prefab_Effect, PoolType.Unit);
        }

        PlayerCharacterObjects.Add(characterID, go);
        go.SetActive(false);

        return go;

    }

    #endregion

    // Update is called once per frame
    void Update()
    {
        OnUpdate();
        // The timer accumulates game time only in these three modes. Once it passes 1 second it is
        // reset to 0 and RecoverHP runs, so any time beyond the second is dropped.
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE ||
            GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.Challenge||
            GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
        {
            RecoverHPTimer += TimeService.GameDeltaTime;
            if (RecoverHPTimer > 1f)
            {
                RecoverHPTimer = 0;

                RecoverHP();
            }
        }
    }

    private float RecoverHPTimer;
    /// <summary>
    /// Calls Recover for each non-zero troop member, other than the current character, whose CD is
    /// above zero; the active character and zero slots are skipped.
    /// </summary>
    private void RecoverHP()
    {
        if (Player.CurrentTroopInfo != null)
        {
            foreach (var charId in Player.CurrentTroopInfo.CharList)
            {
                if (charId != 0 && Player.CurrentCharacterID != charId)
                {
                    var cd = Player.GetCharCDTime(charId);
                    if (cd.CD > 0)
                    {
                        Player.PlayerCharacters[charId].Recover();
                    }
                }
            }
        }
    }

    public override void OnRevive()
    {
        if (Player != null)
        {
            Player.Revive();
        }

        base.OnRevive();
    }

    /// <summary>
    /// Re-enables the collider, plays the idle motion and shows and refreshes the HP bar.
    /// </summary>
    public void Reset()
    {
        if (_collider != null)
            _collider.enabled = true;

        PlayMotion(MotionIDType.Idle);

        _hpComponent.enable = true;
        _hpComponent.UpdateHP();
    }

    /// <summary>
    /// Scans the current troop for the ready character (CD not above zero), other than the current
    /// one, with the highest HP, starting from the current character's HP. Ties go to the later
    /// slot because of &lt;=: with the current character at 20 HP and two slots at 50, the second
    /// 50 wins. It switches only if a different character wins.
    /// </summary>
    private void ChangeToMaxHPCharacter()
    {
        var charIds = Player.CurrentTroopInfo.CharList;
        var oldCharId = Player.CurrentCharacterID;
        var maxHpCharId = Player.CurrentCharacterID;
        for (int i = 0; i < charIds.Length; i++)
        {
            if (oldCharId != charIds[i] && charIds[i] != 0)
            {
                var charCd = Player.GetCharCDTime(charIds[i]);
                if (charCd.CD > 0)
                {
                    continue;
                }
                var maxHp = maxHpCharId == oldCharId ? Player.HP : Player.PlayerCharacters[maxHpCharId].HP;
                    
                if (maxHp <= Player.PlayerCharacters[charIds[i]].HP)
                {
                    maxHpCharId = charIds[i];
                }
            }
        }
        if (oldCharId != maxHpCharId) 
        {
            Player.ChangeCharacter(maxHpCharId);
        }
    }

    public void OnShakeCamera(float time, float amount)
    {
        _cameraController.Shake(time, amount);
    }

    public override void OnDespawn()
    {
        ResourceManager.Despawn(PoolType.Unit, this.gameObject);
    }
}
