/*
 * Lets the player bind a Facebook or Google sign-in to the game account. OnEnable subscribes to
 * three server answers and asks for the bound services, and OnGetBoundAccount swaps each service's
 * button for its mark. A click signs in with that service, then Bind asks which game account holds
 * it. OnGetBoundMember binds only if none does, and OnBindAccount asks for the bound list again.
 * Answers that arrive while the screen is disabled are not handled, because the subscriptions
 * exist only between OnEnable and OnDisable.
 */
using System;
using GooglePlayGames;
using UnityEngine;
using Zenlebex.Sqs.Common;

/// <summary>
/// Account screen: shows which sign-in services the game account is bound to and binds a Facebook
/// or Google account that no other game account holds yet.
/// </summary>
public class AccountBindHandle : MonoBehaviour
{
    public GameObject FacebookButton;
    public GameObject FacebookBoundMark;
    public GameObject GoogleButton;
    public GameObject GoogleBoundMark;

    /// <summary>
    /// Bind sets these and OnGetBoundMember reads them when the server answers; a second sign-in
    /// before that answer overwrites them.
    /// </summary>
    private string _account;
    private AccountType _accountType;

    private static AccountBindHandle _instance;
    public static AccountBindHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // Used only when Awake has not yet set the instance; the component is then taken
                // from the Lobby_AccountBind panel.
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_AccountBind).GetComponent<AccountBindHandle>();
            }
            return _instance;
        }
    }

    public void OpenAccountBindUI()
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.AccountBind, false);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(FacebookButton).onClick += FacebookButtonOnClick;
        UIEventListener.Get(GoogleButton).onClick += GoogleButtonOnClick;
    }

    /// <summary>
    /// The bound services are asked for each time the screen shows.
    /// </summary>
    void OnEnable()
    {
        Server.Agent.OnResGetBoundAccount += OnGetBoundAccount;
        Server.Agent.OnResGetBoundMember += OnGetBoundMember;
        Server.Agent.OnResBindAccount += OnBindAccount;
        Server.Agent.ReqGetBoundAccount();
    }

    void OnDisable()
    {
        Server.Agent.OnResGetBoundAccount -= OnGetBoundAccount;
        Server.Agent.OnResGetBoundMember -= OnGetBoundMember;
        Server.Agent.OnResBindAccount -= OnBindAccount;
    }

    void OnDestroy()
    {
        UIEventListener.Get(FacebookButton).onClick -= FacebookButtonOnClick;
        UIEventListener.Get(GoogleButton).onClick -= GoogleButtonOnClick;
    }

    private void OnGetBoundAccount(ushort[] accountTypes)
    {
        // For example, if accountTypes holds only Google's value, GoogleButton is hidden and
        // GoogleBoundMark is shown, while Facebook keeps its button.
        bool isFacebook = Array.IndexOf(accountTypes, (ushort)AccountType.Facebook) != -1;
        bool isGoogle = Array.IndexOf(accountTypes, (ushort)AccountType.Google) != -1;
        FacebookButton.SetActive(!isFacebook);
        FacebookBoundMark.SetActive(isFacebook);
        GoogleButton.SetActive(!isGoogle);
        GoogleBoundMark.SetActive(isGoogle);
    }

    private void FacebookButtonOnClick(GameObject go)
    {
        FBManager.Login((status) =>
        {
            // Any status other than Login or Error shows nothing.
            if (status == FBManager.FBStatus.Login)
            {
                Bind(FBManager.FB_ID, AccountType.Facebook);
            }
            else if (status == FBManager.FBStatus.Error)
            {
                UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(9995u));
            }
        });
    }

    private void GoogleButtonOnClick(GameObject go)
    {
        var social = PlayGamesPlatform.Instance;
        social.localUser.Authenticate((success) =>
        {
            if (success)
            {
                Bind(social.GetUserId(), AccountType.Google);
            }
            else
            {
                UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(9995u));
            }
        });
    }

    /// <summary>
    /// Asks first whether the service account already belongs to a game account.
    /// </summary>
    private void Bind(string account, AccountType accountType)
    {
        _account = account;
        _accountType = accountType;
        Server.Agent.ReqGetBoundMember(account, accountType);
    }

    private void OnGetBoundMember(ulong memberID, bool isSuccess)
    {
        // A memberID of 0 means no game account holds the service account. Any other id, or a
        // failed lookup, shows message 9995 and binds nothing.
        if (isSuccess && memberID == 0)
        {
            Server.Agent.ReqBindAccount(_account, _accountType);
        }
        else
        {
            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(9995u));
        }
    }

    private void OnBindAccount(ulong oldMemberID, bool isSuccess)
    {
        if (!isSuccess)
        {
            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(9995u));
        }
        // The bound list is requested even after a failure, so the buttons and marks follow the
        // server's state.
        Server.Agent.ReqGetBoundAccount();
    }
}
