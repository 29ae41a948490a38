/*
 * Runs the boss health bar and the boss skill warning at the top center of the screen. The bar
 * stays hidden until the boss first sets a target. At that point the component subscribes to the
 * boss's hurt event and shows the current HP. The bar hides again once boss HP reaches zero. The
 * skill warning turns itself off through a TimeOutComponent after the given duration.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class InGameTopCenter : MonoBehaviour
{
    public UILabel BossHPValueLabel;
    public GameObject BossHPTipGameObject;
    public UIProgressBarHandle BossHPProgressBarHandle;
    public GameObject BossSkillWarning;
    /// <summary>
    /// Makes the first target-set event the only one that subscribes to hurt events; this component
    /// never resets it.
    /// </summary>
    private bool _isBossTrigger = false;
    private static InGameTopCenter _instance;
    public static InGameTopCenter Instance
    {
        get { return _instance; }
    }

	void Awake()
	{
        _instance = this;
		BossSkillWarning.gameObject.SetActive(false);
	}
    
    void Start()
    {
		BossHPTipGameObject.SetActive(false);
        BossHPProgressBarHandle.gameObject.SetActive(false);

        // Covers both orders: a boss spawned later is caught by OnBossSpawned, and one that
        // already exists is hooked here.
        SpawnManager.Instance.OnSpawnedBoss += OnBossSpawned;
        if (SpawnManager.Instance.Boss != null)
        {
            SpawnManager.Instance.Boss.OnSetTargetHandle += OnBossTriggerd;
        }
        _isBossTrigger = false;
    }

    void OnDestroy()
    {
		SpawnManager.Instance.OnSpawnedBoss -= OnBossSpawned;
		if (SpawnManager.Instance.Boss != null)
		{
			Character ch = SpawnManager.Instance.Boss;
            ch.OnHurtHandler -= OnBossHPChanged;
			SpawnManager.Instance.Boss.OnSetTargetHandle -= OnBossTriggerd;
			SetBossHPTipVisible(false);
		}
    }

	void OnBossHPChanged(int hurtHP, string hitEffect, bool critical)
	{
		// Ignores the hurt amount and reads the boss's HP directly; at zero or below it
		// unsubscribes and hides the bar.
		if (SpawnManager.Instance.Boss.HP > 0)
		{
			SetBossHPProgressBar(SpawnManager.Instance.Boss.HP, SpawnManager.Instance.Boss.MaxHP);
		}
		else
		{
            Character ch = SpawnManager.Instance.Boss;
            ch.OnHurtHandler -= OnBossHPChanged;
            SetBossHPTipVisible(false);
		}
	}

    public void OnBossTriggerd(Actor actor)
    {
        if (_isBossTrigger == false)
        {
            Character ch = SpawnManager.Instance.Boss;
            ch.OnHurtHandler += OnBossHPChanged;
            _isBossTrigger = true;
            SetBossHPProgressBar(SpawnManager.Instance.Boss.HP, SpawnManager.Instance.Boss.MaxHP);
            SetBossHPTipVisible(true);
        }
    }
    public void SetBossSkillWarning(bool active, float duration)
    {
        BossSkillWarning.SetActive(active);
        if (active)
        {
            // Reuses the warning's timeout component if it exists, so repeated warnings do not
            // stack components.
            TimeOutComponent timeComponent = BossSkillWarning.GetComponent<TimeOutComponent>();
            if (timeComponent == null)
            {
                timeComponent = BossSkillWarning.AddComponent<TimeOutComponent>();
            }
            timeComponent.SetTimeOut(duration);
            timeComponent.RegisterTimeOutHandler(OnWarningTimeOut);
        }
    }

    private void OnWarningTimeOut(GameObject obj)
    {
        TimeOutComponent timeComponent = obj.GetComponent<TimeOutComponent>();
        if (timeComponent != null)
        {
            // The timeout component is removed when it fires, and the next warning adds a fresh
            // one.
            timeComponent.RemoveTimeoutComponent();
        }
        BossSkillWarning.SetActive(false);
    }

	private void WorldBossUseSkill(bool isUse)
	{
		if(isUse)
		{
			BossSkillWarning.gameObject.SetActive(true);
		}
		else
		{
			BossSkillWarning.gameObject.SetActive(false);
		}
	}

    void OnBossSpawned()
    {
        SpawnManager.Instance.Boss.OnSetTargetHandle += OnBossTriggerd;
    }

    public void SetBossHPTipVisible(bool visible)
    {
        BossHPTipGameObject.SetActive ( visible );
        BossHPProgressBarHandle.gameObject.SetActive ( visible );
    }

    public void SetBossHPProgressBar( int nowHP, int maxHP )
    {
        // In WordBoss status the bar uses the boss's own HP through SetPercentage and ignores the
        // arguments, and the value label is not updated.
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
        {
            BossHPProgressBarHandle.SetPercentage((float)SpawnManager.Instance.Boss.HP, (float)SpawnManager.Instance.Boss.MaxHP);
        }
        else
        {
            BossHPProgressBarHandle.SetRatio((float)nowHP, (float)maxHP);
            // Example label: "750 / 1000".
            BossHPValueLabel.text = nowHP + " / " + maxHP;
        }
    }

    public void ShowBossStatus()
    {
        BossHPTipGameObject.SetActive(true);
        BossHPProgressBarHandle.gameObject.SetActive(true);
    }
}
