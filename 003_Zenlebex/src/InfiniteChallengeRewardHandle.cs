/*
 * Shows the reward panel for an infinite-challenge wave. SetRewardCallBack reads the reward table
 * entry for a level and wave and fills one card slot per reward. It then shows the panel and plays
 * tween group 1 of the cut scene. DeleyCutScene plays group 2. Hiding rewinds every child tweener
 * gathered in Awake, hides the panel and calls StageManager.OnLastWave.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

public class InfiniteChallengeRewardHandle : MonoBehaviour 
{
    public UILabel GainTitle;

    public UIPlayTween CutScenePlayTween;
    private UITweener[] _cutSceneTweener;

    private static InfiniteChallengeRewardHandle _instance;

    public SimpleCharacterCardHandle[] RewardCharacterCard = new SimpleCharacterCardHandle[3];
    public SimpleItemCardHandle[] RewardItemCard = new SimpleItemCardHandle[3];

    public static InfiniteChallengeRewardHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // Found in the scene only when the getter runs before Awake; Awake overwrites the
                // reference with this component.
                _instance = FindObjectOfType(typeof(InfiniteChallengeRewardHandle)) as InfiniteChallengeRewardHandle;
            }
            return _instance;
        }
    }

    public void OpenInfiniteChallengeRewardUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICReward, true);
        CutScenePlayTween.tweenGroup = 1;
        CutScenePlayTween.Play(true);
    }

    public void HideInfiniteChallengeRewardUI()
    {
        // Rewinding each tweener collected in Awake puts the cut scene back at its first frame, so
        // the next open plays it from the start.
        for (int i = 0; i < _cutSceneTweener.Length; ++i)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICReward, false);
        StageManager.OnLastWave();
    }

    public void DeleyCutScene()
    {
        CutScenePlayTween.tweenGroup = 2;
        CutScenePlayTween.Play(true);
    }

    public void SetRewardCallBack(int levelID, int wave)
    {
        ICRewardAttributeData.TryGetValue(levelID, wave, out var ICReward);
        // Index is declared outside the loop so the second loop starts at the first slot left
        // unused. With two rewards, slots 0 and 1 are filled and slot 2 is hidden.
        int Index = 0;
        for (Index = 0; Index < ICReward.RewardItems.Count; Index++)
        {
            // Each slot shows either its character card or its item card, never both, chosen by
            // the reward's category.
            if (ICReward.RewardItems[Index].Category == (int)Zenlebex.Sqs.Common.ItemType.Char)
            {
                RewardCharacterCard[Index].SetSimpleCharacterCardData(ICReward.RewardItems[Index].TypeID);
                RewardCharacterCard[Index].gameObject.SetActive(true);
                RewardItemCard[Index].gameObject.SetActive(false);
            }
            else
            {
                RewardItemCard[Index].SetSimpleItemCardData(ICReward.RewardItems[Index].TypeID);
                RewardItemCard[Index].gameObject.SetActive(true);
                RewardCharacterCard[Index].gameObject.SetActive(false);
            }
        }
        // The slot count comes from RewardItemCard.Length, so both card arrays are indexed up to
        // that length.
        for (; Index < RewardItemCard.Length; Index++)
        {
            RewardItemCard[Index].gameObject.SetActive(false);
            RewardCharacterCard[Index].gameObject.SetActive(false);
        }
        OpenInfiniteChallengeRewardUI();
    }



    private void Awake()
    {
        _instance = this;
        GainTitle.text = UIUtil.GetUILocalizeMsg(9911);
        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>();
    }

    void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}
}
