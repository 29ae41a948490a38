/*
 * Drives the lobby's top bar: it shows the player's currencies, name, photo, VIP level and the
 * energy and ad-reward countdowns, and turns its buttons into navigation to other screens. Awake
 * and OnEnable connect it to server mail-count responses and to LobbyUIManager's static refresh
 * delegates. Start hooks the button clicks and agent property handlers and fills the labels, and
 * OnDisable and OnDestroy remove the delegates and handlers. Update polls LobbyUIManager every
 * frame for the two countdowns. The ad button runs a chain of checks before offering a reward
 * movie, and the back button rebuilds the previous screen from UIManager.LastUI.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using System;
using UnityEngine;

public partial class LobbyUpperFunctionListHandle : MonoBehaviour
{
    public GameObject GobackButtonGameObject;
    public UILabel ActionPointValueLabel;
    public UILabel GoldValueLabel;
    public UILabel GemValueLabel;
    public UILabel HeartValueLabel;

    public GameObject RecoverActionPointButtonGameObject;
    public GameObject RecoverGoldButtonGameObject;
    public GameObject RecoverGemButtonGameObject;
    public GameObject RewardButtonGameObject;
    public GameObject OptionButtonGameObject;
    public GameObject ChatButtonGameObject;

    public GameObject PhotoBtn;
    public UIEventListener VIPBtn;
    public UILabel VIPLabel;
    public GameObject NewRewardGameObject;
    public GameObject NFCButton;

    //Top
    public GameObject PlayerInformationGroupGameObject;
    public UITexture PlayerPhotoSprite;
    public UILabel PlayerNameLabel;
    //Tween
    public TweenPosition GobackButtonTweenPosition;
    public TweenPosition HorizontalShiftGameObjectTweenPosition;
    public TweenAlpha RewardButtonTweenAlpha;
    public TweenAlpha OptionButtonTweenAlpha;

    public UILabel EngeryRecoverTime;
    public UILabel CMRecoverTime;
    public GameObject CalendarBtn;
    public GameObject CM_SDKBtn;
    private System.TimeSpan _defaultCMCDTime = new System.TimeSpan(3, 0, 0);
    bool _isInit;
    private static LobbyUpperFunctionListHandle _instance;
        /// <summary>
        /// create lobby upper function list handle instance
        /// </summary>
        public static LobbyUpperFunctionListHandle Instance
        {
            get
            {
                // Falls back to a scene search when Awake has not yet assigned the field. If no
                // active handle exists, the result stays null and the next read searches again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(LobbyUpperFunctionListHandle)) as LobbyUpperFunctionListHandle;
                }
                return _instance;
            }
        }

        /// <summary>
        /// 顯示lobby中的VIP功能的功能按鈕
        /// </summary>
        public void ShowVIPButton()
        {
            if (VIPBtn != null)
            {
                // The label is refreshed from the local player's VIP level each time the button is
                // shown. Only VIPBtn is null-checked, so VIPLabel must be assigned whenever VIPBtn
                // is.
                VIPLabel.text = GameNetwork.LocalPlayer.VIPLv.ToString();
                VIPBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 隱藏lobby中的VIP功能的功能按鈕
        /// </summary>
        public void HideVIPButton()
        {
            if (VIPBtn != null)
            {
                VIPBtn.gameObject.SetActive(false);
            }
        }
        
    public void ShowNFCButton() {
        if ( NFCButton != null ) {
            NFCButton.SetActive( true );
        }
    }
    public void HideNFCButton() {
        if ( NFCButton != null ) {
            NFCButton.SetActive( false );
        }
    }

    public void ShowCalendarBtn() {
        if ( CalendarBtn != null ) {
            CalendarBtn.SetActive( true );
        }
    }
    public void HideCalendarBtn() {
        if ( CalendarBtn != null ) {
            CalendarBtn.SetActive( false );
        }
    }

    public void ShowCMsdkBtn() {
        if ( CM_SDKBtn != null ) {
            CM_SDKBtn.SetActive( true );
        }
    }
    public void HideCMsdkBtn() {
        if ( CM_SDKBtn != null ) {
            CM_SDKBtn.SetActive( false );
        }
    }

    /// <summary>
    /// Both setters write the text exactly as given, with no formatting. Update and the Refresh
    /// methods feed them the countdown strings that LobbyUIManager keeps.
    /// </summary>
    public void SetEnergyRecoverTime( string recoverTime ) {
        EngeryRecoverTime.text = recoverTime;
    }

    public void SetCMRecoverTime( string recoverTime ) {
        CMRecoverTime.text = recoverTime;
    }
        /// <summary>
        /// 建立UI元件後執行
        /// </summary>
        void Awake()
        {
            // Assigning the field here makes Instance usable by other scripts before any Start
            // runs.
            _instance = this;
            // Mail-count responses drive the reward badge through CheckMailCount. OnEnable sends
            // the request, and OnDestroy removes this subscription.
            Server.Agent.ResRecieveMailCount += new System.Action<int>( CheckMailCount);
            HideNFCButton();
            // ConfigManager.chooseSecond decides whether the ad-reward button is offered at all:
            // true hides it and false shows it.
            if ( ConfigManager.chooseSecond ) {
                HideCMsdkBtn();
            } else {
                ShowCMsdkBtn();
            }

        }

        /// <summary>
        /// 設定LobbyUpperFunctionList背景目前所處的狀態，
        /// </summary>
        /// <param name="type">目前所使用的系統：Lobby、ChallengeStage</param>
        public void SetSystemStatus(LobbySystemType type)
        {

        }
    /// <summary>
    /// 離開Lobby時所做的Tween效果
    /// </summary>
    public void PlayLeaveLobbyTween()
        {
        //返回視窗的Tween
        GobackButtonTweenPosition.duration = 0.4f;
        // Leaving plays all four tweens forward with these timings: the back button moves from
        // 0.09 s to 0.49 s and the shift group from 0 to 0.5 s. The reward button fades from 0 to
        // 0.1 s and the option button from 0.2 to 0.3 s.
        GobackButtonTweenPosition.delay = 0.09f;
        GobackButtonTweenPosition.enabled = true;
        GobackButtonTweenPosition.PlayForward();

        HorizontalShiftGameObjectTweenPosition.duration = 0.5f;
        HorizontalShiftGameObjectTweenPosition.delay = 0f;
        HorizontalShiftGameObjectTweenPosition.enabled = true;
        HorizontalShiftGameObjectTweenPosition.PlayForward();

        RewardButtonTweenAlpha.duration = 0.1f;
        RewardButtonTweenAlpha.delay = 0f;
        RewardButtonTweenAlpha.enabled = true;
        RewardButtonTweenAlpha.PlayForward();
        OptionButtonTweenAlpha.duration = 0.1f;
        OptionButtonTweenAlpha.delay = 0.2f;
        OptionButtonTweenAlpha.enabled = true;
        OptionButtonTweenAlpha.PlayForward();
        }
    /// <summary>
    /// 返回Lobby時所做的Tween效果
    /// </summary>
    public void PlayGobackLobbyTween()
        {
        // Returning runs the same four tweens in reverse, back toward their start values, with new
        // timings. The back button and shift group run from 0 to 0.4 s, the option button from 0.1
        // to 0.4 s and the reward button from 0.3 to 0.6 s, so the option button finishes first.
        GobackButtonTweenPosition.duration = 0.4f;
        GobackButtonTweenPosition.delay = 0f;
        GobackButtonTweenPosition.enabled = true;
        GobackButtonTweenPosition.PlayReverse();
        
        HorizontalShiftGameObjectTweenPosition.duration = 0.4f;
        HorizontalShiftGameObjectTweenPosition.delay = 0f;
        HorizontalShiftGameObjectTweenPosition.enabled = true;
        HorizontalShiftGameObjectTweenPosition.PlayReverse();

        RewardButtonTweenAlpha.duration = 0.3f;
        RewardButtonTweenAlpha.delay = 0.3f;
        RewardButtonTweenAlpha.enabled = true;
        RewardButtonTweenAlpha.PlayReverse();
        OptionButtonTweenAlpha.duration = 0.3f;
        OptionButtonTweenAlpha.delay = 0.1f;
        OptionButtonTweenAlpha.enabled = true;
        OptionButtonTweenAlpha.PlayReverse();
        }
    void OnEnable()
        {
        // The static delegates let LobbyUIManager push energy and ad-cooldown refreshes into
        // whichever handle is enabled. A fresh mail-count request is sent on every enable, so the
        // badge follows the current mailbox.
        LobbyUIManager.RefreshEnergyDelegate = RefreshEnergy;
        LobbyUIManager.RefreshCMDelegate = RefreshCM;
        Server.Agent.ReqRecieveMailCount();
        }
    /// <summary>
    /// 開始遊戲時所執行的初始化函式
    /// </summary>
    void Start()
        {
            // Each button click is routed to its handler through UIEventListener. VIPBtn is
            // already a listener, so its onClick is used directly.
            UIEventListener.Get(GobackButtonGameObject).onClick += GobackButtonOnClick;
            UIEventListener.Get(RecoverActionPointButtonGameObject).onClick += RecoverActionPointButtonOnClick;
            UIEventListener.Get(RecoverGoldButtonGameObject).onClick += RecoverGoldButtonOnClick;
            UIEventListener.Get(RecoverGemButtonGameObject).onClick += RecoverGemButtonOnClick;
            UIEventListener.Get(RewardButtonGameObject).onClick += RewardButtonOnClick;
            UIEventListener.Get(OptionButtonGameObject).onClick += OptionButtonOnClick;
            UIEventListener.Get(ChatButtonGameObject).onClick += ChatButtonOnClick;
            UIEventListener.Get(PhotoBtn).onClick += PhotoButtonOnClick;
            UIEventListener.Get(NFCButton).onClick += NFCButtonOnClick;
            UIEventListener.Get(CalendarBtn).onClick += CalendarBtnOnClick;
            UIEventListener.Get(CM_SDKBtn).onClick += CMsdkBtnOnClick;
            VIPBtn.onClick += VIPBtnOnClick;

            // The same AgentPropertyChangeHandler is registered for four agent property keys, and
            // OnDestroy removes it for the same four keys.
            Server.Agent.AddPropertyChangeHandler(5, AgentPropertyChangeHandler);
            Server.Agent.AddPropertyChangeHandler(2, AgentPropertyChangeHandler);
            Server.Agent.AddPropertyChangeHandler(3, AgentPropertyChangeHandler);
            Server.Agent.AddPropertyChangeHandler(4, AgentPropertyChangeHandler);
  
            // Labels are filled from the agent's current values: gold shows GamePoint, gems show
            // MallPoint and hearts show FriendPoint. The action-point label is not set here;
            // RefreshEnergy fills it.
            GoldValueLabel.text = Server.Agent.GamePoint.ToString();
            GemValueLabel.text = Server.Agent.MallPoint.ToString();
            HeartValueLabel.text = Server.Agent.FriendPoint.ToString();
            VIPLabel.text = GameNetwork.LocalPlayer.VIPLv.ToString();


            // The reward badge starts hidden and is shown only by CheckMailCount when the server
            // reports mail.
            NewRewardGameObject.SetActive( false );

            PlayerNameLabel.text = Server.Agent.Nickname;
            PlayerPhotoSprite.mainTexture = GameNetwork.LocalPlayer.PlayerPhoto;
    }

    void Update()
        {
        // Polled every frame: while LobbyUIManager counts energy down, its current countdown text
        // is copied to the label.
        if(LobbyUIManager.Instance != null)
            {
            if(LobbyUIManager.Instance.IsReciprocalCD == true)
                {
                SetEnergyRecoverTime(LobbyUIManager.Instance.EnergyCDTime);
                }
            // During the ad cooldown the button is dimmed to alpha 0.75 and its countdown label is
            // updated. Otherwise the button returns to full alpha, and the countdown label keeps
            // whatever text it last had.
            if(LobbyUIManager.Instance.IsReciprocalCMCD == true)
                {
                CM_SDKBtn.GetComponent<UISprite>().alpha = 0.75f;
                SetCMRecoverTime(LobbyUIManager.Instance.CMCDTime);
                }
            else
                {
                CM_SDKBtn.GetComponent<UISprite>().alpha = 1f;
                }
            }
        }
    void OnDisable() {
        // Cleared on disable so LobbyUIManager stops calling into this handle while it is hidden.
        // The next OnEnable installs them again.
        LobbyUIManager.RefreshEnergyDelegate = null;
        LobbyUIManager.RefreshCMDelegate = null;
    }
    void OnDestroy()
        {
            UIEventListener.Get(GobackButtonGameObject).onClick -= GobackButtonOnClick;
            UIEventListener.Get(RecoverActionPointButtonGameObject).onClick -= RecoverActionPointButtonOnClick;
            UIEventListener.Get(RecoverGoldButtonGameObject).onClick -= RecoverGoldButtonOnClick;
            UIEventListener.Get(RecoverGemButtonGameObject).onClick -= RecoverGemButtonOnClick;
            UIEventListener.Get(RewardButtonGameObject).onClick -= RewardButtonOnClick;
            UIEventListener.Get(OptionButtonGameObject).onClick -= OptionButtonOnClick;
            UIEventListener.Get(ChatButtonGameObject).onClick -= ChatButtonOnClick;
            UIEventListener.Get(PhotoBtn).onClick -= PhotoButtonOnClick;
            UIEventListener.Get(NFCButton).onClick -= NFCButtonOnClick;
            UIEventListener.Get(CalendarBtn).onClick -= CalendarBtnOnClick;
            

            Server.Agent.RemovePropertyChangeHandler(5, AgentPropertyChangeHandler);
            Server.Agent.RemovePropertyChangeHandler(2, AgentPropertyChangeHandler);
            Server.Agent.RemovePropertyChangeHandler(3, AgentPropertyChangeHandler);
            Server.Agent.RemovePropertyChangeHandler(4, AgentPropertyChangeHandler);

            Server.Agent.ResRecieveMailCount -= new System.Action<int>(CheckMailCount);
        }

        /// <summary>
        /// 倒數時間歸零後刷新血量
        /// </summary>
        private void RefreshEnergy() {
            // Shows energy as current over maximum, so 12 and 50 give "12/50", then refreshes the
            // countdown text. This method and RefreshCM are reached through the LobbyUIManager
            // delegates installed in OnEnable.
            ActionPointValueLabel.text = LobbyUIManager.Instance.CurrentEnergy + "/" + LobbyUIManager.EnergyRecoverMaxValue;
        SetEnergyRecoverTime(LobbyUIManager.Instance.EnergyCDTime);
        }
        private void RefreshCM()
        {
        SetCMRecoverTime(LobbyUIManager.Instance.CMCDTime);
        }
        /// <summary>
        /// 按下NFCButton後會執行的函式
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void NFCButtonOnClick(GameObject gameObject) {
            UIManager.Instance.OpenUI( UIManager.SystemUIType.NFC, true );
            LobbyUpperFunctionListHandle.Instance.SetSystemStatus( LobbyUpperFunctionListHandle.LobbySystemType.NFC );

        }
        /// <summary>
        /// 當按下NFC ConfirmWindow時所要執行的試動作
        /// </summary>
        /// <param name="isClick">按下的按鈕類型BtnBinary!=0時是true</param>
        private void NFCConfirmWindowsCallBack( bool isClick ) {
            if ( isClick ) {
                UIManager.Instance.CloseCurrentUI();
            }
        }
        /// <summary>
        /// 按下GobackButton後會執行的試動作
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void GobackButtonOnClick(GameObject gameObject)
        {
            // Rebuilds the screen the player came from, chosen by UIManager.LastUI. Several
            // branches open a screen through UIManager and also call that screen's handle or
            // controller so it repopulates. Any LastUI not listed here is simply reopened by the
            // final else.
            if (UIManager.Instance.LastUI == UIManager.SystemUIType.CharacterInfo)
            {
                // Coming back from character info lands on team edit, not on the character info
                // screen itself.
                UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
            }
            else if (UIManager.Instance.LastUI == UIManager.SystemUIType.PVPMainFunction)
            {
                // For PVP main and for character evolution, the handle is prepared before
                // UIManager reopens LastUI. Character evolution is reopened with the character its
                // handle last kept.
                PVPMainFunctionHandle.Instance.OpenPVPMainFunctionUI();
                UIManager.Instance.OpenUI(UIManager.Instance.LastUI, true);
            }
            else if (UIManager.Instance.LastUI == UIManager.SystemUIType.RankBoard)
            {
                // The rank board first returns to the screen RankBoardHandle recorded as its own
                // LastUI. It then opens the rank board with false as the second argument and calls
                // OpenPVPRankBoardUI.
                UIManager.Instance.OpenUI(RankBoardHandle.Instance.LastUI, true);
                UIManager.Instance.OpenUI(UIManager.SystemUIType.RankBoard, false);
                RankBoardHandle.Instance.OpenPVPRankBoardUI();
            }
            else if (UIManager.Instance.LastUI == UIManager.SystemUIType.StageSelect)
            {
                UIManager.Instance.OpenUI(UIManager.SystemUIType.StageSelect, true);
                // The stage list reopens on PvEManager.CurrentChallengeStage.
                PveStageController.OpenPveStageUI(PvEManager.CurrentChallengeStage);
            }
            else if(UIManager.Instance.LastUI == UIManager.SystemUIType.CharacterEvolution)
            {
                CharacterEvolutionHandle.Instance.OpenCharacterEvolutionUI(CharacterEvolutionHandle.Instance.EvolutionPlayerCharacter);
                UIManager.Instance.OpenUI(UIManager.Instance.LastUI, true);
            }
            else if(UIManager.Instance.LastUI == UIManager.SystemUIType.Partner)
            {
                // StagePrepare is opened first, then Partner with false as the second argument.
                UIManager.Instance.OpenUI(UIManager.SystemUIType.StagePrepare, true);
                UIManager.Instance.OpenUI(UIManager.SystemUIType.Partner, false);
            }
            else if(UIManager.Instance.LastUI == UIManager.SystemUIType.VIP)
            {
                // VIP opens Lobby, then VIP, then the VIP handle's main view. VIPBtnOnClick does
                // the same without the Lobby step.
                UIManager.Instance.OpenUI(UIManager.SystemUIType.Lobby, true);
                UIManager.Instance.OpenUI(UIManager.SystemUIType.VIP, true);
                VIPMainHandle.Instance.OpenVIPMainUI();
            }
            else if(UIManager.Instance.LastUI == UIManager.SystemUIType.StagePrepare)
            {
                UIManager.Instance.OpenUI(UIManager.SystemUIType.StagePrepare, true);
                // Stage prepare chooses its controller by AdventurePrepareHandle.CurrentType. PVE
                // and WB have their own controllers, and every other type takes the infinite path.
                // That path looks up the LevelModeAttributeData for
                // InfiniteManager.CurrentChallengeStage.
                if (AdventurePrepareHandle.Instance.CurrentType == AdventurePrepareHandle.StageType.PVE)
                {
                    PvePrepareController.OpenPvePrepareUI();
                }
                else if (AdventurePrepareHandle.Instance.CurrentType == AdventurePrepareHandle.StageType.WB)
                {
                    WBPrepareController.OpenWBPrepareUI();
                }
                else
                {
                    InfPrepareController.OpenInfPrepareUI(
                             BaseData<Int32, LevelModeAttributeData>.Data[InfiniteManager.CurrentChallengeStage]);
                }
            }
            else
            {
                UIManager.Instance.OpenUI(UIManager.Instance.LastUI, true);
            }
        }

        /// <summary>
        /// 按下RecoverActionPointButton後會執行的試動作
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void RecoverActionPointButtonOnClick(GameObject gameObject)
        {
            // The three recover buttons share one pattern: open the shopping mall, then point it
            // at an item ID, here energy. Gold uses GamePointID and gems use MallPointID, matching
            // the labels filled in Start.
            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.EnergyID);
        }

        /// <summary>
        /// 按下RecoverGoldButton後所會執行的條動作
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void RecoverGoldButtonOnClick(GameObject gameObject)
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.GamePointID);
        }

        /// <summary>
        /// 按下RecoverGemButton後所會執行的試動作
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void RecoverGemButtonOnClick(GameObject gameObject)
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.MallPointID);
        }

        /// <summary>
        /// 按下RewardButton後會執行的試動作
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void RewardButtonOnClick(GameObject gameObject)
        {
            // Goes straight to MailBoxHandle, whose Instance creates the mailbox panel on first
            // use.
            MailBoxHandle.Instance.OpenMailBoxUI();
        }

        /// <summary>
        /// 餉OptionButton後會執行的試動作
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void OptionButtonOnClick(GameObject gameObject)
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.GameSetting);
        }


        /// <summary>
        /// 聊天室開啟按鈕
        /// </summary>
        /// <param name="gameObject">按鈕gameObject</param>
        private void ChatButtonOnClick(GameObject gameObject)
        {
            ChatHandle.Instance.OpenChatUI();
        }

        /// <summary>
        /// 按下選擇頭像按鈕
        /// </summary>
        /// <param name="gameObject">この関数を呼び出したゲームオブジェクト</param>
        private void PhotoButtonOnClick(GameObject gameObject) {
            // In the editor the account-bind screen is opened through UIManager directly; on a
            // device, AccountBindHandle opens it.
            if ( Application.isEditor ) {
                UIManager.Instance.OpenUI( UIManager.SystemUIType.AccountBind );
            } else {
                AccountBindHandle.Instance.OpenAccountBindUI();
            }
        }
    /// <summary>
    /// 開啟行事曆
    /// </summary>
    /// <param name="go">この関数を呼び出したゲームオブジェクト</param>
    private void CalendarBtnOnClick(GameObject go)
        {
        PostListHandle.Instance.OpenUI();
        }
   /// <summary>
   /// 按下CMsdkBtn後會執行的試動作
   /// </summary>
   /// <param name="go">この関数を呼び出したゲームオブジェクト</param>
    private void CMsdkBtnOnClick(GameObject go)
        {
        // The movie utility's state string is read and passed to UIManager.SetDebugInfo on every
        // click, before any of the checks below.
        var callbackInfo = AdfurikunMovieRewardUtility.instance.SState;
        UIManager.Instance.SetDebugInfo(callbackInfo);
        //CM中不動作
        if ( LobbyUIManager.Instance.IsReciprocalCMCD ) {
            return;
                }
        // Clicks during the cooldown end at the return above. A prepared movie whose state string
        // is "FinishedPlaying" is only reloaded, and no dialog is shown.
        if (AdfurikunMovieRewardUtility.instance.isPreparedMovieReward() && callbackInfo == "FinishedPlaying") {
            AdfurikunMovieRewardUtility.instance.reloadMovieReward();
                return;
            }
        // Past the first return the cooldown is known to be inactive, so this branch and the next
        // depend only on whether a movie is prepared. If none is, a warning window with localized
        // message 2605 opens, and its callback just hides it.
        if (LobbyUIManager.Instance.IsReciprocalCMCD == false && AdfurikunMovieRewardUtility.instance.isPreparedMovieReward() == false)
        {
            ConfirmWindowsHandle.ContentFormat component = new ConfirmWindowsHandle.ContentFormat(null, UIUtil.GetUILocalizeMsg(2605), null, null, null, null, null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, component, OnCMNotReadyCallBack);
            return;
         }
            // A prepared movie leads to a consume-tips confirm window showing message 2601
            // followed by a question mark. CMConfirm receives the choice.
            if ( LobbyUIManager.Instance.IsReciprocalCMCD == false ) {
            ConfirmWindowsHandle.ContentFormat component2 = new ConfirmWindowsHandle.ContentFormat(null, UIUtil.GetUILocalizeMsg(2601) + '?', null, null, null, null, null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, component2, CMConfirm);
            }
    }
     /// <summary>
    /// 按下CMsdk沒有可播放獎勵的題取消後的試動作
    /// </summary>
    /// <param name="isConfirm">是否按下確認</param>
    private void OnCMNotReadyCallBack(bool isConfirm)
        {
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        }
    /// <summary>
    /// 當按下CMsdk視窗的右側按鈕後所會執行的試動作
    /// </summary>
    /// <param name="isConfirm">是否按下確認</param>
    private void CMConfirm(bool isConfirm)
        {
        // The window is hidden on either choice. On confirm the movie starts and the reward
        // request is sent right after, without this method waiting for playback to end.
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        if (isConfirm)
            {
            AdfurikunMovieRewardUtility.instance.playMovieReward();
            Server.Agent.ReqGetWatchCMReward();
            }
        }
    /// <summary>
    /// 按下VIP後會執行的試動作
    /// </summary>
    /// <param name="go">この関数を呼び出したゲームオブジェクト</param>
    private void VIPBtnOnClick(GameObject go)
        {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.VIP, true);
        VIPMainHandle.Instance.OpenVIPMainUI();
        }
    /// <summary>
    /// 有可領取的郵件時就執行的試動作
    /// </summary>
    /// <param name="mailCount">可領取的郵件數</param>
    private void CheckMailCount(int mailCount) {
        // The badge follows the latest count: any count above zero shows it, and zero or less
        // hides it.
        NewRewardGameObject.SetActive( mailCount > 0 );
    }


        /// <summary>
        /// LobbySystem的分類
        /// </summary>
        public enum LobbySystemType
        {
            /// <summary>
            /// Values 0 to 9 are explicit, and the last four continue the count implicitly. So
            /// ICStageSelect is 10, PVPMainFunction 11, PVPBattleRecord 12 and PVPBattlePrepare 13.
            /// </summary>
            Lobby = 0,
            /// <summary>
            /// 圖鑑
            /// </summary>
            CharacterBook = 1,
            /// <summary>
            /// NFC
            /// </summary>
            NFC = 2,
            /// <summary>
            /// 隊伍配置
            /// </summary>
            TeamInfo = 3,
            /// <summary>
            /// 派編
            /// </summary>
            TeamEdit = 4,
            /// <summary>
            /// 吉古レクタ
            /// </summary>
            CharacterInfo = 5,
            /// <summary>
            /// 煉金
            /// </summary>
            Compose = 6,
            /// <summary>
            /// 關卡選擇
            /// </summary>
            StageSelect = 7,
            /// <summary>
            /// 關卡準備
            /// </summary>
            StagePrepare = 8,
            /// <summary>
            /// 挑戰關卡
            /// </summary>
            ChallengeStage = 9,
            /// <summary>
            /// 無限關卡選擇
            /// </summary>
            ICStageSelect,
            /// <summary>
            /// PVP主選單
            /// </summary>
            PVPMainFunction,
            /// <summary>
            /// PVP戰鬥記錄
            /// </summary>
            PVPBattleRecord,
            /// <summary>
            /// PVP準備戰鬥
            /// </summary>
            PVPBattlePrepare

        }
    }
