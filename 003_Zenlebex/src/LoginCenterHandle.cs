/*
 * Runs the login screen. Start localizes the labels, wires the button handlers, reads any saved
 * credentials from PlayerPrefs and plays tween group 1, which chains into group 2 and the
 * HasKeyLogin tween. With a saved nickname, the end of the HasKeyLogin tween replays the saved
 * login by account type. Without one, the player picks the guest or back-door form, each shown by
 * swapping tween groups. Every login path fills the shared fields _account, _pw, _nickName and
 * _accountType before calling GameNetwork.Login, and a successful result saves them and ends with
 * tween group 4, which sets the static cutscene-finished flag.
 */
using System.Text.RegularExpressions;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using GooglePlayGames;
using UnityEngine;

public class LoginCenterHandle : MonoBehaviour {
    /// <summary>
    /// PlayerPrefs keys that RecieveLoginResult writes after a successful login and Start reads
    /// back; the nickname value is stored as Base64.
    /// </summary>
    public static readonly string COOKIE_ACCOUNT_TYPE 		    = "TOB_ACCOUNT_TYPE";
	public static readonly string COOKIE_ACCOUNT_KEY 		    = "TOB_PLAYER_ACCOUNT";
	public static readonly string COOKIE_PASSWORD_KEY 		    = "TOB_PLAYER_PASSWORD";
	public static readonly string COOKIE_PLAYER_NICKNAME	    = "TOB_PLAYER_NICKNAME";

    /// <summary>
    /// Sprite name that Start assigns to PlatformIcon.
    /// </summary>
    private const string _platformIconName = "Pic_Google_ICON";

    #region static field
    /// <summary>
    /// Static so other code can poll it through IsAllCutsceneFinished; it is set when tween group 4
    /// finishes and is never cleared in this class.
    /// </summary>
    private static bool _isAllCutsceneFinished;
    #endregion

    #region private field
    private bool _init;
    private bool _isRememberPW;
    private bool _isLogoFollow;
    /// <summary>
    /// True when a saved nickname exists; the guest and back-door buttons then do nothing, and the
    /// HasKeyLogin tween leads to an automatic login instead.
    /// </summary>
    private bool _hasKey;

    private string _account = string.Empty;
    private string _nickName = string.Empty;
    private string _pw = string.Empty;

    /// <summary>
    /// One case-insensitive alternation of the escaped forbidden words, built in Start; it stays
    /// null when no word list is returned, and both name checks skip it then.
    /// </summary>
    private Regex _pattern;
    private AccountType _accountType;
    /// <summary>
    /// Shown in AccountInput when nothing is saved and written back there when a typed name is
    /// rejected; it stays null on the saved-account path.
    /// </summary>
    private string _defaultRandomNickName;

    /// <summary>
    /// Created once and kept so the click handlers can test Contains on a tween's onFinished list
    /// and never add the same callback twice.
    /// </summary>
    private EventDelegate _onGroup1Finished;
    private EventDelegate _onGroup2Finished;
    private EventDelegate _onBDGroupFinished;
    private GameObject _websiteIcon;
    /// <summary>
    /// Set while a login is in flight or after it succeeds, and cleared only by a failed result;
    /// every login entry point returns early while it is set.
    /// </summary>
    private bool _isLogin;
    /// <summary>
    /// Flipped on every HasKeyLogin finish: true after the forward play so the next click in Update
    /// reverses it, false again after that reverse.
    /// </summary>
    private bool _isClickable;
    /// <summary>
    /// Remembers whether LoginGroup02 or BackDoorGroup replaced LoginGroup01, so OnLogin1Finished
    /// and CloseCutscene act on the same panel.
    /// </summary>
    private bool _isGuest;
    #endregion

    public UIPlayTween TweenPlayer;
    public UIInput AccountInput;
    public UILabel Title;
    public UILabel SigninTitle;
    public UILabel CancelTitle;
    public UILabel FBTitle;
    public UILabel PlatformTitle;
    public UILabel GuestTitle;
    public UILabel HasKeyTitle;

    public UIInput BDAccount;
    public UIInput BDPassword;

    public UIEventListener FBBtn;
    public UIEventListener PlatformBtn;
    public UISprite PlatformIcon;
    public UIEventListener GuestBtn;
    public UIEventListener BackDoorBtn;
    public UIEventListener SignInBtn;
    public UIEventListener CancelBtn;

    public UIEventListener BackDoorSingInBtn;
    public UIEventListener BackDoorCancelBtn;

    public TweenTransform LoginGroup01;
    public TweenTransform LoginGroup02;
    public TweenTransform BackDoorGroup;
    public TweenTransform HasKeyLogin;

    public GameObject Logo;
    public GameObject LogoAnchor;
    public GameObject BlackCircle;

    public static bool IsAllCutsceneFinished 
    {
        get 
        {
            return _isAllCutsceneFinished;
        }
    }

    #region private behavior
    private void Awake()
    {
        _onGroup1Finished   = new EventDelegate(OnLogin1Finished);
        _onGroup2Finished   = new EventDelegate(OnLogin2Finished);
        _onBDGroupFinished  = new EventDelegate(OnBackDoorFinished);

        // TweenPlayer finishes drive the cutscene chain, and HasKeyLogin finishes drive the
        // saved-account login or the prompt.
        TweenPlayer.onFinished.Add(new EventDelegate(OnPlayTweenFinished));
        EventDelegate.Add(HasKeyLogin.onFinished, OnHasKeyLoginTweenFinished);
    }

	// Use this for initialization
	private void Start () 
    {
        PlatformTitle.text = UIUtil.GetUILocalizeMsg( 115u );

        // Activates the Google Play Games platform that PlatformBtnOnClick later authenticates
        // through PlayGamesPlatform.Instance.
        PlayGamesPlatform.Activate();

        // Both read as empty strings when never saved; only the saved-account login in
        // OnHasKeyLoginTweenFinished uses them.
        _account = PlayerPrefs.GetString(COOKIE_ACCOUNT_KEY);
        _pw = PlayerPrefs.GetString(COOKIE_PASSWORD_KEY, string.Empty);

        Title.text = UIUtil.GetUILocalizeMsg( 107u );

	    FBTitle.text = UIUtil.GetUILocalizeMsg( 108u );
	    GuestTitle.text = UIUtil.GetUILocalizeMsg( 109u );
        SigninTitle.text = UIUtil.GetUILocalizeMsg( 9965u );
        CancelTitle.text = UIUtil.GetUILocalizeMsg( 9966u );
        HasKeyTitle.text = UIUtil.GetUILocalizeMsg( 112u );

        PlatformIcon.spriteName = _platformIconName;

        FBBtn.onClick       += FBBtnOnClick;
        PlatformBtn.onClick += PlatformBtnOnClick;
        GuestBtn.onClick    += GuestBtnOnClick;
        BackDoorBtn.onClick += BackDoorBtnOnClick;
        SignInBtn.onClick   += SignInBtnOnClick;
        CancelBtn.onClick   += CancelBtnOnClick;

        BackDoorSingInBtn.onClick   += BackDoorSingInBtnOnClick;
        BackDoorCancelBtn.onClick   += BackDoorCancelOnClick;

        // Only the nickname key decides the saved-account path; the account and password above are
        // read either way.
        if (PlayerPrefs.HasKey(COOKIE_PLAYER_NICKNAME))
        {
            _hasKey = true;
            _nickName = PlayerPrefs.GetString(COOKIE_PLAYER_NICKNAME).Base64ToStr();
            // Falls back to Game when no type was saved; Enum.Parse throws if the stored text
            // names no AccountType member.
            _accountType = (AccountType) System.Enum.Parse(typeof(AccountType), PlayerPrefs.GetString(COOKIE_ACCOUNT_TYPE, AccountType.Game.ToString()));
        }
        else
        {
            var rand = new System.Random();
            // The upper bound of Next is exclusive, so the suffix has four digits, 1000 to 9999,
            // giving names like GUEST_4821.
            _defaultRandomNickName = "GUEST_" + rand.Next(1000, 10000);
            AccountInput.value = _defaultRandomNickName;
        }

        // Finds the website panel by its spawned object name; it may be null, and CloseCutscene
        // checks for that.
        _websiteIcon = GameObject.Find("OfficialWebsite_Panel(Clone)001");
          
        // Joins the escaped words with "|", so the list a.b, cd gives the pattern a\.b|cd; sp
        // stays empty for the first word so the pattern has no leading separator.
        var words = ForbiddenWordAttributeData.GetWords();
        if (words != null)
        {
            string full = string.Empty;
            string sp = string.Empty;
            for (int i = 0; i < words.Count; i++)
            {
                full += sp + Regex.Escape(words[i]);
                sp = "|";
            }
            _pattern = new Regex(full, RegexOptions.IgnoreCase);
        }

        // Starts the cutscene chain at group 1; OnPlayTweenFinished advances it.
        TweenPlayer.tweenGroup = 1;
        TweenPlayer.Play(true);
    }
	
	// Update is called once per frame
	private void Update () 
    {
        if (_isLogoFollow)
        {
            // While following is on, the logo is copied to the animated anchor's position every
            // frame.
            Logo.transform.localPosition = LogoAnchor.transform.localPosition;
        }

        // Once HasKeyLogin has played forward, any left click anywhere reverses it, and its finish
        // then runs the login branch in OnHasKeyLoginTweenFinished.
        if (Input.GetMouseButtonDown(0) && _isClickable)
        {
            HasKeyLogin.PlayReverse();
        }
    }

    /// <summary>
    /// When group 1 ends, this turns on logo following, starts group 2 and plays HasKeyLogin
    /// forward; when group 4 ends (started by RunCutsceneTween), it marks all cutscenes finished.
    /// </summary>
    private void OnPlayTweenFinished()
    {
        if (TweenPlayer.tweenGroup == 5)
        {
            _isAllCutsceneFinished = true;
        }

        switch (TweenPlayer.tweenGroup)
        {
            case 1:
                _isLogoFollow = true;
                TweenPlayer.tweenGroup = 2;
                TweenPlayer.Play(true);
                HasKeyLogin.PlayForward();
                break;
            case 4:
                _isAllCutsceneFinished = true;
                break;
        }
    }

    /// <summary>
    /// Runs after both the forward and the reverse play; flipping _isClickable tells them apart, so
    /// the branch below runs only after the reverse that a click started.
    /// </summary>
    private void OnHasKeyLoginTweenFinished()
    {
        _isClickable = !_isClickable;

        if (!_isClickable)
        {
            // With a saved account, Game and OnlyPassword log in directly with the stored values,
            // and Facebook, Google and LINE re-run their button flows. Otherwise, when nothing is
            // saved or a login is already under way, a confirm/cancel box opens and
            // CommonInfoOnClick handles the answer.
            if (_hasKey && !_isLogin)
            {
                switch (_accountType)
                {
                    case AccountType.Game:
                    case AccountType.OnlyPassword:
                        _isLogin = true;
                        GameNetwork.Login(_account, _accountType, _pw, _nickName, RecieveLoginResult);
                        break;
                    case AccountType.Facebook:
                        FBBtnOnClick(FBBtn.gameObject);
                        break;
                    case AccountType.Google:
                    case AccountType.LINE:
                        PlatformBtnOnClick(PlatformBtn.gameObject);
                        break;
                }
            }
            else
            {
                CommonInfoHandle.Instance.OpenCommonInfoUI( UIUtil.GetUILocalizeMsg( 2034u ), UIUtil.GetUILocalizeMsg( 2037u ), CommonInfoHandle.SettingType.ConfirmAndCancel, CommonInfoOnClick );
            }
        }
    }

    /// <summary>
    /// Facebook login runs through GameNetwork.InitRetry. Any status other than Login deinitializes
    /// GameNetwork and shows an error box only for Error. On success it fetches the user name and
    /// then the picture before logging in with FB_ID, an empty password and FB_Name.
    /// </summary>
    private void FBBtnOnClick(GameObject go)
    {
        if (_isLogin)
            return;

        GameNetwork.InitRetry(() =>
            FBManager.Login( (status) => 
            {
                CommonLogger.Debug("[LoginCenterHandle.FBBtnOnClick] Status=" + status);

                if (status != FBManager.FBStatus.Login)
                {
                    GameNetwork.DeInit();
                    if (status == FBManager.FBStatus.Error)
                    {
                        UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 9995u ) );
                    }
                    return;
                }

                // Set before the name and picture requests, so clicks made while they run return
                // early.
                _isLogin = true;

                FBManager.GetUserName( ()=>
                FBManager.GetUserPic(( ) =>
                {
                    GameNetwork.DeInit();
                    CommonLogger.Debug("[LoginCenterHandle.FBBtnOnClick] Login Success!!");
                    _account = FBManager.FB_ID;
                    _pw = string.Empty;
                    _nickName = FBManager.FB_Name;
                    _accountType = AccountType.Facebook;
                    GameNetwork.Login(_account, _accountType, _pw, _nickName, RecieveLoginResult);
                }));
            }));
    }

    /// <summary>
    /// Authenticates the Play Games local user; on failure an error box is shown and _isLogin stays
    /// false. On success it logs in with the Google user id and display name, so a saved LINE
    /// account that routes here is saved again as Google.
    /// </summary>
    private void PlatformBtnOnClick(GameObject go)
    {
        if (_isLogin)
            return;
        var social = PlayGamesPlatform.Instance;

        GameNetwork.InitRetry(
            () => social.localUser.Authenticate( (success) => 
            {
                GameNetwork.DeInit();
                CommonLogger.Debug("[LoginCenterHandle.GooglePlusBtnOnClick] Login success=" + success);

                if (!success)
                {
                    UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 9995u ) );
                    return;
                }

                _isLogin = true;

                _account = social.GetUserId();
                _pw = string.Empty;
                _nickName = social.GetUserDisplayName();
                _accountType = AccountType.Google;
                GameNetwork.Login(_account, _accountType, string.Empty, _nickName, RecieveLoginResult);	
            }));
    }

    /// <summary>
    /// The guest and back-door buttons share _onGroup1Finished; the Contains check makes a second
    /// click during the hide transition do nothing. Play(false) runs LoginGroup01 in reverse.
    /// </summary>
    private void GuestBtnOnClick(GameObject go)
    {
        if (_hasKey)
            return;

        if (!LoginGroup01.onFinished.Contains(_onGroup1Finished))
        {
            _isGuest = true;
            LoginGroup01.onFinished.Add(_onGroup1Finished);
            LoginGroup01.Play(false);
        }
    }

    private void BackDoorBtnOnClick(GameObject go)
    {
        if (_hasKey)
            return;

        if (!LoginGroup01.onFinished.Contains(_onGroup1Finished))
        {
            _isGuest = false;
            LoginGroup01.onFinished.Add(_onGroup1Finished);
            LoginGroup01.Play(false);
        }
    }

    /// <summary>
    /// Agreeing brings the login choices back with LoginGroup01; cancelling replays HasKeyLogin
    /// forward, so the click-then-prompt cycle repeats.
    /// </summary>
    private void CommonInfoOnClick( bool isAgree )
    {
        if( isAgree )
        {
            LoginGroup01.Play(true);
        }
        else
        {
            HasKeyLogin.PlayForward();
        }
    }

    /// <summary>
    /// After LoginGroup01 hides, the chosen panel plays in; the callback added to that panel clears
    /// LoginGroup01's list when it finishes, so _onGroup1Finished can be added again by a later
    /// click.
    /// </summary>
    private void OnLogin1Finished()
    {
        if (_isGuest)
        {
            LoginGroup02.onFinished.Add( new EventDelegate(() =>
            {
                LoginGroup01.onFinished.Clear();
            }));
            LoginGroup02.PlayForward();
        }
        else
        {
            BackDoorGroup.onFinished.Add(new EventDelegate(() =>
			{
				LoginGroup01.onFinished.Clear();
			}));
            BackDoorGroup.PlayForward();
        }
    }

    /// <summary>
    /// Back-door sign-in needs a byte count from 4 to 16 and no forbidden word; a name failing
    /// either check shows a message and clears the field. It proceeds only while
    /// Server.CurrentStatus is NotReady and logs in as OnlyPassword with the typed password.
    /// </summary>
    private void BackDoorSingInBtnOnClick(GameObject go)
    {
        if (_isLogin)
            return;

        if (UIManager.Instance.GetStringByteCount(BDAccount.value) > 16 || UIManager.Instance.GetStringByteCount(BDAccount.value) < 4)
        {
            UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 106u ) );
            BDAccount.value = string.Empty;
            return;
        }

        if (_pattern != null && _pattern.IsMatch(BDAccount.value))
        {
            UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 111u ) );
            BDAccount.value = string.Empty;
            return;
        }

        // Returns without a message, and with _isLogin still false, so a later click can try
        // again.
        if (Server.CurrentStatus != Server.Status.NotReady)
            return;

        _account = BDAccount.value;
        _nickName = CommonUtility.Trim(BDAccount.value);
        _pw = BDPassword.value;
        _accountType = AccountType.OnlyPassword;
        GameNetwork.Login(_account, _accountType, _pw, _nickName, RecieveLoginResult);

        _isLogin = true;
    }

    /// <summary>
    /// Same name checks as the back-door form, but a rejected name resets the field to the random
    /// guest name.
    /// </summary>
    private void SignInBtnOnClick(GameObject gameObject)
    {
        if (_isLogin)
            return;

        if (UIManager.Instance.GetStringByteCount(AccountInput.value) > 16 || UIManager.Instance.GetStringByteCount(AccountInput.value) < 4)
        {
            UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 106u ) );
            AccountInput.value = _defaultRandomNickName;
            return;
        }

        if (_pattern != null && _pattern.IsMatch(AccountInput.value))
        {
            UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 111u ) );
            AccountInput.value = _defaultRandomNickName;
            return;
        }

        if (Server.CurrentStatus != Server.Status.NotReady)
            return;
        // The account id is made fresh from the device id, the current ticks and a new GUID, so
        // each guest sign-in creates a new account; only the trimmed name comes from the player.
        _account = Zenlebex.Framework.GameSystem.DeviceUniqueID + "_" + System.DateTime.Now.Ticks + "_" + System.Guid.NewGuid();
        _nickName = CommonUtility.Trim(AccountInput.value);
        _pw = string.Empty;
        _accountType = AccountType.Game;
        GameNetwork.Login(_account, _accountType, _pw, _nickName, RecieveLoginResult);

        _isLogin = true;
    }

    /// <summary>
    /// Reverses LoginGroup02 once; OnLogin2Finished then brings LoginGroup01 back.
    /// </summary>
    private void CancelBtnOnClick(GameObject go)
    {
        if (!LoginGroup02.onFinished.Contains(_onGroup2Finished))
        {
            LoginGroup02.onFinished.Add(_onGroup2Finished);
            LoginGroup02.PlayReverse();
        }
    }

    private void BackDoorCancelOnClick(GameObject go)
    {
        if (!BackDoorGroup.onFinished.Contains(_onBDGroupFinished))
        {
            BackDoorGroup.onFinished.Add(_onBDGroupFinished);
            BackDoorGroup.PlayReverse();
        }
    }

    /// <summary>
    /// Brings LoginGroup01 back and, when it finishes, clears LoginGroup02's list, which removes
    /// _onGroup2Finished so Cancel works again.
    /// </summary>
    private void OnLogin2Finished()
    {
        LoginGroup01.onFinished.Add(new EventDelegate(() => 
        {
            LoginGroup02.onFinished.Clear();
        }));
        LoginGroup01.PlayForward();
    }

    private void OnBackDoorFinished()
    {
        LoginGroup01.onFinished.Add(new EventDelegate(() => 
        {
            BackDoorGroup.onFinished.Clear();
        }));
        LoginGroup01.PlayForward();
    }

    /// <summary>
    /// Without a saved account, this hides LoginGroup01 and the open panel and starts the cutscene
    /// when that panel's reverse ends. With a saved account those panels were never shown, so the
    /// cutscene starts at once.
    /// </summary>
    private void CloseCutscene()
    {
        if (!_hasKey)
        {
            LoginGroup01.PlayReverse();
            if (_isGuest)
            {
                // Clearing first removes the earlier callbacks, so only RunCutsceneTween runs when
                // this reverse ends.
                LoginGroup02.onFinished.Clear();
                EventDelegate.Add(LoginGroup02.onFinished, RunCutsceneTween);
                LoginGroup02.PlayReverse();
            }
            else
            {
                BackDoorGroup.onFinished.Clear();
                EventDelegate.Add(BackDoorGroup.onFinished, RunCutsceneTween);
                BackDoorGroup.PlayReverse();
            }
        }
        else
        {
            RunCutsceneTween();
        }

        if (_websiteIcon != null)
        {
            _websiteIcon.SetActive(false);
        }
    }

    private void RunCutsceneTween()
    {
        // When group 4 finishes, OnPlayTweenFinished sets _isAllCutsceneFinished; the logo stops
        // tracking its anchor here.
        BlackCircle.SetActive(true);
        TweenPlayer.tweenGroup = 4;
        TweenPlayer.Play(true);
        _isLogoFollow = false;
    }

    /// <summary>
    /// On success, saves the four login fields so the next Start takes the saved-account path, then
    /// closes the screens; on failure, clears _isLogin so the player can retry.
    /// </summary>
    private void RecieveLoginResult(bool isSuccess)
    {
        if (isSuccess)
        {
            PlayerPrefs.SetString(COOKIE_ACCOUNT_KEY, _account);
            PlayerPrefs.SetString(COOKIE_PASSWORD_KEY, _pw);
            // Base64-encoded to match the Base64ToStr decoding in Start.
            PlayerPrefs.SetString(COOKIE_PLAYER_NICKNAME, _nickName.StrToBase64() );
            PlayerPrefs.SetString(COOKIE_ACCOUNT_TYPE, _accountType.ToString());
            PlayerPrefs.Save();
            CloseCutscene();
        }
        else
        {
            _isLogin = false;
        }
    }
    #endregion

    #region coroutine
    /// <summary>
    /// Yields once per frame until the static finished flag is set, logging when it starts and
    /// ends.
    /// </summary>
    private System.Collections.IEnumerator CutsceneCoroutine()
    {
        Debug.Log("[Login.CutsceneCoroutine] Started.");
        while (!_isAllCutsceneFinished)
        {
            yield return null;
        }
        Debug.Log("[Login.CutsceneCoroutine] Finished.");
    }
    #endregion
}
