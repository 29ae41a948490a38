/*
 * Shows the items drawn in a lottery. OpenLotteryResultUI uses the single-egg layout for exactly
 * one entry. Otherwise it fills the egg cards and hooks the end of each card's IconCardCutscene to
 * RecursivePlay, so cards are started one at a time up to _eggCount. A tap before the last card
 * has played clears those hooks and plays every card at once. A later tap calls
 * HideLotteryResultUI, which rewinds the tweeners, clears the hooks and resets the index, then
 * refreshes the character book and calls LotteryManager.PlayNewCharacters.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class LotteryResultHandle : MonoBehaviour
{
    public UILabel PanelTitle;

    public GameObject SingleEggGroup;
    public LotteryObjectHandle SingleEggIcon;
    public UILabel EggTips;

    public GameObject multiEggsGroup;
    public UILabel SystemGiftTitle;

    public List<LotteryObjectHandle> EggObjectList = new List<LotteryObjectHandle>();
    public UIGrid EggList;

    public GameObject TouchArea;

    public UIPlayTween playtween;

    private UITweener[] _cutSceneTweener;
    
    private int _eggObjectIndex;

    private int _eggCount;

    //暫時器
    private static float _cutsceneDelta = 0.5f;
    /// <summary>
    /// A field initializer cannot refer to an instance method, so the callback is the static
    /// OnTimeOut, which reaches this object through Instance.
    /// </summary>
    private Timer _cutsceneTimer = new Timer(Timer.TimerType.Reciprocal, _cutsceneDelta, OnTimeOut);
    private EventDelegate _playDelegate = new EventDelegate();

    private static LotteryResultHandle _instance;
    public static LotteryResultHandle Instance
    {
        get
        {
            // FindObjectOfType finds only active objects. If none is found, the panel is created,
            // looked up again and deactivated until OpenLotteryResultUI opens it.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(LotteryResultHandle)) as LotteryResultHandle;
                if (_instance == null)
                {
                    UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_LotteryResult);
                    _instance = FindObjectOfType(typeof(LotteryResultHandle)) as LotteryResultHandle;
                    _instance.gameObject.SetActive(false);
                }
            }
            return _instance;
        }
    }

    public static bool IsClick { get; private set; }

    public void OpenLotteryResultUI(List<LootInfoData> eggList)
	{
        UIManager.Instance.OpenUI(UIManager.SystemUIType.LotteryResult, true);

	    if (_cutSceneTweener == null)
	    {
	        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>(true);
	    }

	    // Caps playback at the available card slots. For example, 12 results and 10 slots give 10,
	    // and a single result gives 1 when any slot exists.
	    _eggCount = Mathf.Min(eggList.Count, EggObjectList.Count);

		if(eggList.Count == 1)
		{
			SingleEggGroup.SetActive(true);
			multiEggsGroup.SetActive(false);
			SetSingleEgg(eggList[0].Type, eggList[0].TypeID);
		}
		else
		{
			SingleEggGroup.SetActive(false);
			multiEggsGroup.SetActive(true);
            SetMultiEggs(eggList);
		}
		playtween.tweenGroup = 1; 
        playtween.Play(true);

		// The multi layout starts only the first card here; each later card is started when a
		// card's IconCardCutscene finishes.
		if (eggList.Count != 1)
		{
			RecursivePlay();
		}
        else
		{
			SingleEggIcon.Play();
		}
    }

	public void HideLotteryResultUI()
	{
        _eggObjectIndex     = 0;
        IsClick             = false;
        for (int i = 0; i < _cutSceneTweener.Length; i++)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }

        for (int i = 0; i < EggObjectList.Count; i++)
        {
            EggObjectList[i].IconCardCutscene.onFinished.Clear();   
        }
        
        UIManager.Instance.HideCharacterTexture();
        GameNetwork.LocalPlayer.RefreshCharBook();
        LotteryManager.PlayNewCharacters();
    }

    /// <summary>
    /// Plays one card and advances the index. Once the index reaches _eggCount, further calls do
    /// nothing, which ends the chain.
    /// </summary>
    public void RecursivePlay()
    {
        if(_eggObjectIndex < _eggCount)
        {
            EggObjectList[_eggObjectIndex].Play();
            _eggObjectIndex++;
        }
    }

    void Awake()
    {
        _instance           = this;
    }

    void Start ()
	{
		UIEventListener.Get(TouchArea).onClick += TouchAreaOnClick;
    }

    void OnEnable()
    {
        EggList.Reposition();
    }

    // Update is called once per frame
    void Update ()
	{
      
	}

    void OnDestroy()
    {
	   
    }

	void TouchAreaOnClick(GameObject go)
	{
		// If the last card has played, the reveal is over and the tap closes instead; with
		// _eggCount 0, every tap closes.
		if(_eggCount > 0 && !EggObjectList[_eggCount -1].IsPlayed)
		{
			IsClick = true;
			for(int i = 0; i < _eggCount; i++)
			{
                // The chain hooks are removed first so finishing cutscenes do not call
                // RecursivePlay again.
                EggObjectList[i].IconCardCutscene.onFinished.Clear();
				EggObjectList[i].Play();
			}
		}
		else
		{
			HideLotteryResultUI();
		}
	}

    private void SetSingleEgg(ItemType type, uint typeID)
    {
        var eggList = LotteryManager.GetEggsSpriteName();
        SetData(SingleEggIcon, type, typeID);
    }

    private void SetMultiEggs(List<LootInfoData> eggList)
    {
        var eggListName = LotteryManager.GetEggsSpriteName();

        // The delegate binds RecursivePlay by name, so renaming that method breaks the chain
        // without a compile error.
        _playDelegate.Set(Instance, "RecursivePlay");

        for (int i = 0; i < eggList.Count; i++)
        {
            SetData(EggObjectList[i], eggList[i].Type, eggList[i].TypeID);
            EggObjectList[i].IconCardCutscene.AddOnFinished(_playDelegate);    
        }
    }

    static void OnTimeOut(object[] objs)
    {
        if (Instance._eggObjectIndex >= Instance._eggCount)
        {
            Instance._cutsceneTimer.StopTimer();
        }
        else
        {
            Instance.RecursivePlay();
        }
    }

    private void SetData(LotteryObjectHandle iconCard, ItemType type, uint typeID)
    {
        // Stays 1 when the type has no case or the lookup fails, which selects the lowest tip.
        int grade = 1;
        switch (type)
        {
            case ItemType.Weapons:
            case ItemType.Armor:
            case ItemType.Necklace:
            case ItemType.Rings:                       
                EquipAttributeData equip;
                if (EquipAttributeData.TryGet(typeID, out equip))
                {
                    iconCard.SetData(equip);
                    grade = equip.Quality;
                }
                break;
            case ItemType.Item:
            case ItemType.Materials:                       
                ItemAttributeData item;
                if (ItemAttributeData.Data.TryGetValue(typeID, out item))
                {
                    iconCard.SetData(item);
                    grade = item.Quality;
                }
                break;
            case ItemType.Char:
                CharactersAttributeData character;
                if (CharactersAttributeData.Data.TryGetValue(typeID, out character))
                {
                    iconCard.SetData(character);
                    grade = character.Stars;
                }
                break;
        }

        // Quality or stars map to three tips: up to 2, 3 to 4, and 5 or more. For example, a
        // 4-star character gives message 1406. EggTips is rewritten for each card, so in the multi
        // layout the last entry decides it.
        if (grade <= 2)
        {
            EggTips.text = UIUtil.GetUILocalizeMsg(1405);
        }
        else if (grade >= 5)
        {
            EggTips.text = UIUtil.GetUILocalizeMsg(1407);
        }
        else
        {
            EggTips.text = UIUtil.GetUILocalizeMsg(1406);
        }
    }

}
