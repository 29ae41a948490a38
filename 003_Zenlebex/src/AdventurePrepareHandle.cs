using System;
using System.Collections;
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Prepare screen shared by PvE stages, the world boss and the infinite challenge: four buff slots
/// (two recommended items, auto skill, random buff), the boss or the stage rewards and the energy
/// cost. The controllers fill it and handle its buttons through the three callbacks.
/// </summary>
public class AdventurePrepareHandle : MonoBehaviour
{
    public enum StageType
    {
        PVE,
        WB,
        Challenge,
    }

    public SimpleIconCardHandle[] BuffIcons = new SimpleIconCardHandle[4];
    public GameObject[] BuffSelectedMarks = new GameObject[4];
    public UILabel[] BuffPriceLabels = new UILabel[4];
    public GameObject RefreshRandomBuffButton;
    public GameObject StartButton;
    public GameObject BossGroup;
    public SimpleIconCardHandle BossIcon;
    public UILabel BossNameLabel;
    public GameObject RewardGroup;
    public UILoopScrollView RewardLoopSV;
    public UILabel CostEnergyLabel;

    /// <summary>
    /// Gets the slot index.
    /// </summary>
    public Action<int> BuffOnClick;
    public Action RefreshRandomBuffOnClick;
    public Action StartAdventureOnClick;

    public StageType CurrentType { get; private set; }

    private static AdventurePrepareHandle _instance;
    public static AdventurePrepareHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_StagePrepare).GetComponent<AdventurePrepareHandle>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// PvE stages show their rewards and cost; the world boss and the challenge show their boss.
    /// </summary>
    public void InitType(StageType type)
    {
        CurrentType = type;
        RewardGroup.SetActive(type == StageType.PVE);
        CostEnergyLabel.gameObject.SetActive(type == StageType.PVE);
        BossGroup.SetActive(type != StageType.PVE);
    }

    /// <summary>
    /// A null item leaves the slot empty, as the random buff before it is bought.
    /// </summary>
    public void SetBuff(int index, ItemAttributeData itemData, bool isSelected)
    {
        if (itemData == null)
        {
            BuffIcons[index].SetEmpty();
            BuffPriceLabels[index].text = string.Empty;
        }
        else
        {
            BuffIcons[index].SetItemData(itemData);
            BuffPriceLabels[index].text = itemData.Price.ToString();
        }
        ChangeBuffStatus(index, isSelected);
    }

    public void ChangeBuffStatus(int index, bool isSelected)
    {
        BuffSelectedMarks[index].SetActive(isSelected);
    }

    public void SetBoss(CharactersAttributeData bossData)
    {
        BossIcon.SetCharData(bossData);
        BossNameLabel.text = bossData.Name;
    }

    public void SetBoss(MobsAttributeData bossData)
    {
        BossIcon.SetMobData(bossData);
        BossNameLabel.text = bossData.Name;
    }

    public void SetReward(ArrayList rewardList)
    {
        RewardLoopSV.SetDatas(rewardList);
    }

    public void SetCostEnergy(int costEnergy)
    {
        CostEnergyLabel.text = costEnergy.ToString();
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        for (int i = 0; i < BuffIcons.Length; i++)
        {
            BuffIcons[i].ColliderOnClickDelegate = BuffIconOnClick;
        }
        UIEventListener.Get(RefreshRandomBuffButton).onClick += RefreshRandomBuffButtonOnClick;
        UIEventListener.Get(StartButton).onClick += StartButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(RefreshRandomBuffButton).onClick -= RefreshRandomBuffButtonOnClick;
        UIEventListener.Get(StartButton).onClick -= StartButtonOnClick;
    }

    private void BuffIconOnClick(GameObject go)
    {
        for (int i = 0; i < BuffIcons.Length; i++)
        {
            if (BuffIcons[i].OnClickCollider == go && BuffOnClick != null)
            {
                BuffOnClick(i);
            }
        }
    }

    private void RefreshRandomBuffButtonOnClick(GameObject go)
    {
        if (RefreshRandomBuffOnClick != null)
        {
            RefreshRandomBuffOnClick();
        }
    }

    private void StartButtonOnClick(GameObject go)
    {
        if (StartAdventureOnClick != null)
        {
            StartAdventureOnClick();
        }
    }
}
