/*
 * Base component for pooled projectiles. SetBulletObj binds a BulletCommon and copies its
 * distance, speed and lifetime. Init, run from OnSpawned, resets every field to its default, and
 * OnEnable caches the transform and spawn time. While enabled, Update first checks whether the
 * spawner character has died and then calls the OnUpdate hook that subclasses override. IsTarget
 * is the shared filter the subclasses' trigger handlers call before they act on a collider.
 * SetBulletObj must run before the first Update, because the death check reads _bulletCommon.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class BaseBullet : MonoBehaviour
{
    //   數據信息   
    protected BulletCommon _bulletCommon;

    /// <summary>
    /// Init resets this to false. Several subclasses' OnTriggerEnter handlers ignore every collider
    /// while it is true.
    /// </summary>
    public bool IsSpawnerDead = false;

    /// <summary>
    /// Gets the bullet common.
    /// </summary>
    /// <value>The bullet common.</value>
    public BulletCommon BulletCommon
    {
        get
        {
            return _bulletCommon;
        }
    }

    public float Speed = 50;

    public float LifeTime = 0.5f;

    public float Dist = 1000; 

    /// <summary>
    /// Per-bullet options. DropBullet and ExplodeBullet read the "SpawnWhenHit" key from it. The
    /// setter replaces the whole dictionary instead of merging into it.
    /// </summary>
    protected Dictionary<string, object> _params = new Dictionary<string, object>();
    
    /// <summary>
    /// Gets or sets the parameters.
    /// </summary>
    /// <value>The parameters.</value>
    public Dictionary<string, object> Params
    {
        get { return _params; }
        set { _params = value; }
    }

    public float m_Angle = 60;

    protected float _spawnTime;
    /// <summary>
    /// Nothing in this class changes it from true, so the spawner-death check in Update and
    /// IsTarget keeps running until the bullet has failed.
    /// </summary>
    private bool cancelable = true;
    protected Transform _TR;
    /// <summary>
    /// A value of zero turns off the timed block in Update. Init resets it, together with
    /// _iterDuration and _nextSpawnTime.
    /// </summary>
    private uint _spawnID;
    private float _iterDuration;
    private float _nextSpawnTime;
    /// <summary>
    /// DestroyBullet and CheckBulletFailed set this. Once it is true, IsTarget rejects every
    /// collider, and only Init clears it again.
    /// </summary>
    protected bool _isBulletFailed = false;

    /// <summary>
    /// Destroies the bullet.
    /// </summary>
    public void DestroyBullet()
    {
        // The flag is set before DeSpawn so that IsTarget rejects any hit that arrives while the
        // bullet is being returned.
        _isBulletFailed = true;
        _bulletCommon.DeSpawn();
    }

    /// <summary>
    /// Sets the bullet object.
    /// </summary>
    /// <param name="bulletCommon">Bullet common.</param>
    public virtual void SetBulletObj(BulletCommon bulletCommon)
    {
        _bulletCommon = bulletCommon;
        // CheckBulletFailed and several subclasses disable the collider when a bullet ends. A
        // reused pooled instance would stay unable to collide without this line. isTrigger makes
        // contacts raise OnTriggerEnter and OnTriggerExit rather than physical collisions.
        collider.enabled = true;
        collider.isTrigger = true;

        // These values overwrite the defaults that Init set on spawn.
        Dist = _bulletCommon.BulletAttributes.Distance;
        Speed = _bulletCommon.BulletAttributes.Speed;
        LifeTime = _bulletCommon.BulletAttributes.LifeTime;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (enabled)
        {
            // The check is skipped once the bullet has failed, because CheckBulletFailed would
            // only return true again.
            if (cancelable && !_isBulletFailed) //發射者死亡默認立即消失
                CheckBulletFailed();
            OnUpdate();

            // This block runs at most once per _iterDuration of game time. For example, at time
            // 5.0 with _iterDuration 0.2, the next run is at 5.2.
            if (_spawnID != 0 && _nextSpawnTime <= TimeService.CurrentGameTime)
            {
                BulletCommon.SpawnParams spawnParams = new BulletCommon.SpawnParams();
                spawnParams.BulletID = _spawnID;
                spawnParams.Slot = null;
                spawnParams.InitPostion = null;
                spawnParams.InitRotation = null;
                spawnParams.OptionalParams = null;
                spawnParams.AttachSpawner = false;

                _nextSpawnTime = TimeService.CurrentGameTime + _iterDuration;
            }
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        Rigidbody rigidbody = (Rigidbody)gameObject.GetComponent(typeof(Rigidbody));
        if (rigidbody == null)
        {
            // The Rigidbody is made kinematic so that the bullet still receives trigger callbacks
            // while its movement is driven through the transform rather than by physics.
            rigidbody = (Rigidbody)gameObject.AddComponent(typeof(Rigidbody));
        }
        rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Raises the spawned event.
    /// </summary>
    void OnSpawned()
    {
        // This pool callback resets state that a previous use of this instance left behind.
        Init();
    }

    /// <summary>
    /// Init the bullet params.
    /// </summary>
    protected virtual void Init()
    {
        Speed = 50;
        LifeTime = 0.5f;
        Dist = 1000;
        IsSpawnerDead = false;
        _spawnTime = 0;
        _spawnID = 0;
        _iterDuration = 0;
        _nextSpawnTime = 0;
        m_Angle = 60;
        _isBulletFailed = false;
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
         // The transform is cached for AffixedFly and the subclasses' movement code. The spawn
         // time uses TimeService game time, not Unity's Time.
         _TR = transform;
        _spawnTime = TimeService.CurrentGameTime;
    }

    public void AffixedFly()
    {
        // The bullet moves along its forward vector by Speed × GameDeltaTime. For example, with
        // Speed 50 and a delta of 0.02, it moves 1 unit per frame.
        Vector3 pos = _TR.position + _TR.forward * Speed * TimeService.GameDeltaTime;
        _TR.position = pos;
    }

    /// <summary>
    /// Checks the bullet failed.
    /// </summary>
    /// <returns><c>true</c>, if  bullet failed was checked, <c>false</c> otherwise.</returns>
    public bool CheckBulletFailed()
    {
        //技能在產生之後施法者被打死失效，播放空放動作關閉子彈
        if (!_isBulletFailed)
        {
            Actor spawner = _bulletCommon.Spawner;
            // Only Character spawners are checked. A null spawner, or any other Actor kind, never
            // fails the bullet here.
            if (spawner is Character)
            {
                Character spawnerCharacter = (Character)spawner;
                if (spawnerCharacter.IsDead)
                {
                    _isBulletFailed = true;
                    // Disabling the collider stops further trigger events for this bullet.
                    collider.enabled = false;
                }
            }
        }

        return _isBulletFailed;
    }

    /// <summary>
    /// Raises the on trigger enter event.
    /// </summary>
    /// <param name="collider">Collider.</param>
    public bool IsTarget(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("TriggerObject"))
        {
            return false;
        }

		if (cancelable && !_isBulletFailed)                         //技能在產生之後施法者被打死失效，播放空放動作關閉子彈
		{
			CheckBulletFailed();
		}
		
		if (_isBulletFailed)
		{
			return false;
		}
		
		BaseActorComponent bulletComponent = collider.gameObject.GetComponent<BaseActorComponent>();
		
		
		// Contacts with other bullets never count as targets.
		if (bulletComponent is BulletComponent)
		{
			return false;
		}
		if (bulletComponent != null && bulletComponent.Actor != null)
		{


			Actor targetActor = bulletComponent.Actor;
			
			Actor spawner = _bulletCommon.Spawner;
			
			// targetActor cannot be null here because of the check above. The same-camp test is
			// skipped when there is no spawner.
			if (null != spawner && targetActor.Camp == spawner.Camp)
			{
				return false;
			}
			
			//判斷打中的是否是玩家
			if (null != targetActor && targetActor is Player && null != spawner && spawner is Player)
			{
				

				
				//PVP戰鬥默認親隊可以殺親隊
				if (spawner is ClientPVPPlayer)
				{
					// For a ClientPVPPlayer spawner, the evasion and same-account checks below are
					// skipped. Any player that passed the camp test counts as a target.
					return true;
				}

				//判斷打中的是否是玩家
				Player targetPlayer = (Player)targetActor;
				Player spawnerPlayer = (Player)spawner;
				
				if (targetPlayer.CharState == CharacterState.Evading)
				{
					return false;
				}
				
				//判斷打中的是否是親隊
				if (targetPlayer.AccountID == spawnerPlayer.AccountID)
				{
					return false;
				}
			}
		}
		
		

		// Colliders that have no BaseActorComponent or no Actor also reach this line and count as
		// targets. Subclasses decide what a hit on such an object means.
		return true;
    }

    /// <summary>
    /// Raises the start event.
    /// </summary>
    public void OnStart()
    {

    }

    public void BulletShakeCamera()
    {
        float time = _bulletCommon.BulletAttributes.ShakeTime;
        float amount = _bulletCommon.BulletAttributes.ShakeAmount;
        // The camera shakes only when ShakeTime is positive. ShakeAmount is passed through
        // unchanged.
        if (time > 0)
            GameNetwork.PVETeam.TeamController.OnShakeCamera(time, amount);
    }




}
