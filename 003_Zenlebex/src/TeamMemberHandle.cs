/*
 * Drives the team panel: it fills a row of character slots from the current PvE troop and shows up
 * to three bonus icons for each of the star, ability and special bonus kinds. Clicks on tabs,
 * slots and bonus tips become calls on delegates that other code assigns, or open TeamBonusManager
 * tip windows. Awake registers the singleton and maps each bonus kind to its sprite list, which
 * SetBouns depends on. Start then creates missing tabs, wires every click listener, subscribes
 * RefreshView to the troop refresh callback and runs a first refresh. OnDisable clears the slot
 * delegates and OnDestroy removes every listener, so owners must reassign the delegates each time
 * the panel is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

public class TeamMemberHandle : MonoBehaviour
{
    public LayOutFunctionHandle FunctionTitle;
    public UILabel PVEStageLevel;
    /// <summary>
    /// One tab per team; Start clones Tabs[0] until the list reaches PvEManager.DefaultTeamNum, so
    /// at least one tab must be assigned in the inspector.
    /// </summary>
    public List<UIButtonHandle> Tabs = new List<UIButtonHandle>();
    public List<UISprite> Arrows = new List<UISprite>();
    /// <summary>
    /// CharIcons and EmptyIcons are paired by index: slot i shows either CharIcons[i] or
    /// EmptyIcons[i]. Each list is walked with the other's count, so they must be the same length.
    /// </summary>
    public List<IconCardHandle> CharIcons = new List<IconCardHandle>();
    public List<GameObject> EmptyIcons = new List<GameObject>();
    public GameObject StarIncreaseTip; 
    public UILabel StarIncreaseTitle;
    /// <summary>
    /// The star, ability and special sprite lists each need at least three entries, because
    /// SetBouns indexes them up to _teamBonusIconCount.
    /// </summary>
    public List<UISprite> StarBouns = new List<UISprite>();
    public GameObject AbilityIncreaseTip;
    public UILabel AbilityIncreaseTitle;
    public List<UISprite> AbilityBouns = new List<UISprite>();
    public GameObject SpecialIncreaseTip;
    public UILabel SpecialIncreaseTitle;
    public List<UISprite> SpecialBouns = new List<UISprite>();
    public GameObject TeamBuffListButton;
    public delegate void IndexDelegate (int index);
    /// <summary>
    /// Receives the index of the pressed tab; it survives OnDisable and is cleared only in
    /// OnDestroy.
    /// </summary>
    public IndexDelegate TeamTabOnClick;
    /// <summary>
    /// Receives the slot index of a clicked empty icon; cleared in both OnDisable and OnDestroy.
    /// </summary>
    public IndexDelegate EmptyIconsOnClick;
    public delegate void CharIconsOnClickDelegate (IconCardHandle iconCard);
    /// <summary>
    /// Receives the IconCardHandle whose collider was clicked; also cleared whenever the panel is
    /// disabled.
    /// </summary>
    public CharIconsOnClickDelegate CharIconsOnClick;
    public delegate void VoidDelegate ();
    public VoidDelegate RefreshTeamView;
    private static TeamMemberHandle _instance;
    public static TeamMemberHandle Instance
    {
        get
        {
            // When no instance is registered yet, asks UIManager to create the team info panel and
            // then looks the component up in the scene. Awake also sets _instance, so a handle
            // that has already awoken is returned directly.
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_TeamInfo);
                _instance = FindObjectOfType(typeof(TeamMemberHandle)) as TeamMemberHandle;
            }
            return _instance;
        }
    }
    /// <summary>
    /// Filled in Awake; maps each bonus kind to the sprite list that SetBouns writes.
    /// </summary>
    private Dictionary<TeamBonusManager.BonusType, List<UISprite>> _bonusType = new Dictionary<TeamBonusManager.BonusType, List<UISprite>>();

    public void OpenTeamMemberUI(int tabIndex)
    {
        // Behaves like a click on that tab: it presses the tab, releases the others and forwards
        // the index to TeamTabOnClick. tabIndex must be a valid Tabs index.
        TabsOnClick(Tabs[tabIndex].gameObject);
    }

    public void SetCharIcon(List<PlayerCharacter> charList)
    {
        for (int i = 0; i < CharIcons.Count; i++)
        {
            // A slot is filled only when the list has a non-null character at that index; with
            // four slots and two characters, slots 2 and 3 show their empty icons.
            if (i < charList.Count && charList[i] != null)
            {
                CharIcons[i].SetCharacterCardConstantData(charList[i].CharactersAttribute);
                CharIcons[i].SetLevel(charList[i].LV);
                CharIcons[i].CharacterID = charList[i].CharacterID;

                EmptyIcons[i].gameObject.SetActive(false);
                CharIcons[i].gameObject.SetActive(true);
            }
            else
            {
                EmptyIcons[i].gameObject.SetActive(true);
                CharIcons[i].gameObject.SetActive(false);
            }
        }
    }
    public void SetArrowVisible(bool isVisible, int index = 0)
    {
        for (int i = 0; i < Arrows.Count; i++)
        {
            // When showing, the arrow at index starts transparent and the others opaque; when
            // hiding, alpha is left as is and every arrow is deactivated.
            if (isVisible == true)
            {
                if (i == index)
                {
                    Arrows[i].alpha = 0; //set alpha = 0, 否则为淡出动画，效果不好
                }
                else
                {
                    Arrows[i].alpha = 1;
                }
            }
            Arrows[i].gameObject.SetActive(isVisible);
        }
    }
    public void SetStageLevel(string level)
    {
        PVEStageLevel.text = level;
    }
    public void SetFunctionType(uint localizeIndex)
    {
        // Stores the index on the title handle as well as writing the localized text into its
        // label.
        FunctionTitle.TitleIndex = (int)localizeIndex;
        FunctionTitle.PanelTitle.text = UIUtil.GetUILocalizeMsg(localizeIndex);
    }
    public void RefreshView()
    {
        // Rebuilds the whole view from shared state: the current troop list and the local player's
        // three bonus attributes, each turned into sprite names by TeamBonusManager.
        SetCharIcon(PvEManager.GetCurrentTroopInfoList());
        SetBouns(TeamBonusManager.BonusType.Star, TeamBonusManager.GetBonusIcons(GameNetwork.LocalPlayer.StarsBonusAttribute));
        SetBouns(TeamBonusManager.BonusType.Ability, TeamBonusManager.GetBonusIcons(GameNetwork.LocalPlayer.NormalBonusAttribute));
        SetBouns(TeamBonusManager.BonusType.Special, TeamBonusManager.GetBonusIcons(GameNetwork.LocalPlayer.SpecialBonusAttribute));
    }

    /// <summary>
    /// Number of bonus icons SetBouns updates per kind, regardless of how many sprite names it
    /// receives.
    /// </summary>
    private int _teamBonusIconCount = 3;

    void Awake()
    {
        _instance = this;
        // Dictionary.Add throws on a duplicate key, so this mapping must run once per component,
        // here in Awake before Start's first RefreshView.
        _bonusType.Add(TeamBonusManager.BonusType.Star, StarBouns);
        _bonusType.Add(TeamBonusManager.BonusType.Ability, AbilityBouns);
        _bonusType.Add(TeamBonusManager.BonusType.Special, SpecialBouns);
    }
    void OnEnable()
    {
    }
    void Start()
    {
        // Paired with the removal in OnDestroy so a destroyed panel is not refreshed by the troop
        // callback.
        PvEManager.RefreshCurrentTroopInfoCallback += RefreshView;
        for (int i = 0; i < PvEManager.DefaultTeamNum ; i++)
        {
            // Grows the list by one clone per pass while it is short. With one tab and
            // DefaultTeamNum 3, pass 0 adds a second tab, pass 1 a third and pass 2 nothing, so
            // Tabs[i] exists on every pass.
            if (Tabs.Count < PvEManager.DefaultTeamNum)
            {
                Tabs.Add(UIManager.Instance.DuplicateGameObjectAndInit(Tabs[0].gameObject).GetComponent<UIButtonHandle>());
            }

            //按键监听
            UIEventListener.Get(Tabs[i].gameObject).onClick += TabsOnClick;

            //更新lable里面的字符串
            UILabel label = Tabs[i].gameObject.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                // Tab labels are one-based: the tab at index 0 formats localized message 1707 with
                // 1.
                label.text = string.Format(UIUtil.GetUILocalizeMsg(1707), i + 1);
            }
        }
        for (int i = 0; i < EmptyIcons.Count; i++)
        {
            UIEventListener.Get(EmptyIcons[i]).onClick += EmptyIconOnClick;
            // Uses the EmptyIcons count for CharIcons too, relying on the paired lists being equal
            // in length.
            CharIcons[i].ColliderOnClickDelegate += TeamMemberOnClick;
        }
        UIEventListener.Get(StarIncreaseTip).onClick += StarIncreaseTipOnClick;
        UIEventListener.Get(AbilityIncreaseTip).onClick += AbilityIncreaseTipOnClick;
        UIEventListener.Get(SpecialIncreaseTip).onClick += SpecialIncreaseTipsOnClick;
        UIEventListener.Get(TeamBuffListButton).onClick += TeamBuffListButtonOnClick;

        StarIncreaseTitle.text = UIUtil.GetUILocalizeMsg(9938);
        AbilityIncreaseTitle.text = UIUtil.GetUILocalizeMsg(9939);
        SpecialIncreaseTitle.text = UIUtil.GetUILocalizeMsg(9940);

        // Fills the panel once at startup; later updates come through the troop refresh callback.
        RefreshView();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDisable()
    {
        // Hides every arrow and drops the slot callbacks, so whoever opens the panel again must
        // set CharIconsOnClick and EmptyIconsOnClick anew.
        SetArrowVisible(false);
        CharIconsOnClick = null;
        EmptyIconsOnClick = null;
    }
    void OnDestroy()
    {
        // Undoes every subscription made in Start, including those on tabs cloned there.
        PvEManager.RefreshCurrentTroopInfoCallback -= RefreshView;

        for (int i = 0; i < Tabs.Count; i++)
        {
            UIEventListener.Get(Tabs[i].gameObject).onClick -= TabsOnClick;//按键监听
        }
        for (int i = 0; i < EmptyIcons.Count; i++)
        {
            UIEventListener.Get(EmptyIcons[i]).onClick -= EmptyIconOnClick;
            CharIcons[i].ColliderOnClickDelegate -= TeamMemberOnClick;
        }
        UIEventListener.Get(StarIncreaseTip).onClick -= StarIncreaseTipOnClick;
        UIEventListener.Get(AbilityIncreaseTip).onClick -= AbilityIncreaseTipOnClick;
        UIEventListener.Get(SpecialIncreaseTip).onClick -= SpecialIncreaseTipsOnClick;
        UIEventListener.Get(TeamBuffListButton).onClick -= TeamBuffListButtonOnClick;
        //释放无用的delegate
        TeamTabOnClick = null;
        CharIconsOnClick = null;
        EmptyIconsOnClick = null;
    }
    private void TabsOnClick(GameObject go)
    {
        // Pressed state follows the clicked object: the matching tab is pressed and reports its
        // index, and every other tab is set back to normal.
        for (int i = 0; i < Tabs.Count; i++)
        {
            if (go == Tabs[i].gameObject)
            {
                Tabs[i].SetPress();

                if (TeamTabOnClick != null)
                {
                    TeamTabOnClick(i);
                }
            }
            else
            {
                Tabs[i].SetNormal();
            }
        }
    }

    private void SetBouns(TeamBonusManager.BonusType type, List<string> spriteName)
    {
        // An unknown bonus kind only logs a debug message and changes no icons.
        if (_bonusType.ContainsKey(type) == true)
        {
            for (int i = 0; i < _teamBonusIconCount; i++)
            {
                // Each of the three icons is either given the matching name or hidden. With two
                // names, icons 0 and 1 get sprites and icon 2 is hidden; a null list hides all
                // three; a null entry leaves that icon as it was.
                if (spriteName != null && i < spriteName.Count)
                {
                    if (spriteName[i] != null)
                    {
                        _bonusType[type][i].spriteName = spriteName[i];
                        _bonusType[type][i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    _bonusType[type][i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            CommonLogger.Debug("[TeamInfoHandle.SetBouns] _bonusType not contain : " + type);
        }
    }
    private void EmptyIconOnClick(GameObject go)
    {
        // Without a subscriber the click is only logged, and no button click event is raised
        // either.
        if (EmptyIconsOnClick != null)
        {
            for (int i = 0; i < EmptyIcons.Count; i++)
            {
                if (go == EmptyIcons[i].gameObject)
                {
                    // Reports the clicked object's hierarchy path to EventCenter before passing
                    // the slot index on.
                    EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(go));
                    EmptyIconsOnClick(i);
                }
            }
        }
        else
        {
            CommonLogger.Debug("[TeamMemberHandle.EmptyIconOnClick] EmptyIconOnClick == null.");
        }
    }
    private void TeamMemberOnClick(GameObject go)
    {
        if (CharIconsOnClick != null)
        {
            for (int i = 0; i < CharIcons.Count; i++)
            {
                // Matches on the card's OnClickCollider rather than the card's own object, and
                // passes the whole card to the subscriber.
                if (go == CharIcons[i].OnClickCollider)
                {
                    CharIconsOnClick(CharIcons[i]);
                }
            }
        }
        else
        {
            CommonLogger.Debug("[TeamMemberHandle.TeamMemberOnClick] CharIconsOnClick == null.");
        }
    }
    /// <summary>
    /// Each tip button opens the TeamBonusManager tip for its own bonus kind.
    /// </summary>
    private void StarIncreaseTipOnClick(GameObject go)
    {
        TeamBonusManager.ShowBuffTips(TeamBonusManager.BonusType.Star);
    }
    private void AbilityIncreaseTipOnClick(GameObject go)
    {
        TeamBonusManager.ShowBuffTips(TeamBonusManager.BonusType.Ability);
    }
    private void SpecialIncreaseTipsOnClick(GameObject go)
    {
        TeamBonusManager.ShowBuffTips(TeamBonusManager.BonusType.Special);
    }
    /// <summary>
    /// Opens the full team buff list, which is not tied to a single bonus kind.
    /// </summary>
    private void TeamBuffListButtonOnClick(GameObject go)
    {
        TeamBonusManager.ShowBuffListUI();
    }
}
