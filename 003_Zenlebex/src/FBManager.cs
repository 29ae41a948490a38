/*
 * Wraps the Facebook SDK as a scene component. Awake stores the component as Instance and starts
 * SDK initialization, and the static login, logout, permission and profile methods all go through
 * that instance. Status records the last outcome of init or login, or a logout noticed in Update.
 * Callbacks given to login or profile requests are queued, run once when the SDK answers, and then
 * cleared. Name, email and picture are cached for the static getters.
 */
using UnityEngine;

public class FBManager : MonoBehaviour
{
    public delegate void BoolDelegate(bool result);

    public enum FBStatus : int
    {
        NULL = 0,       //尚未初始化.
        Initialized,   //初始化完成.
        Login,          //已登入.
        Logout,         //已登出.
        Error,          //錯誤.
        Cancelled,      //登入取消.
    }

    public delegate void VoidDelegate();

    //作為UI顯示FB遊戲登入狀態用的委派方法
    public static VoidDelegate OnInitComplete = null;  
    public static BoolDelegate OnHideUnity = null;

    private static FBManager _instance;
    public static FBManager Instance 
    {
        get { return _instance; }
    }

    /// <summary>
    /// Holds NULL, the not-initialized value, until InitFinished runs.
    /// </summary>
    private static FBStatus _currentStatus;
    public static FBStatus Status
    {
        get { return _currentStatus; }
        private set
        {
            if (_currentStatus != value)
            {
                _currentStatus = value;     
            }
        }
    }

    public string Permissions = "public_profile,email";

    /// <summary>
    /// Callbacks are combined with +=, so several callers waiting on one login all receive the same
    /// status.
    /// </summary>
    private System.Action<FBStatus> _loginCallback = null;
    private System.Action _reqPicCallback = null;
    private System.Action _reqNameCallback = null;

    /// <summary>
    /// Returns null and logs an error when not logged in, so callers must check the result.
    /// </summary>
    public static string FB_ID
    {
        get
        {
            if (FB.IsLoggedIn)
                return FB.UserId;

            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.FB_ID] Not login yet.");
            return null;
        }
    }

    public static bool IsUseFB
    {
        get
        {
            return FB.IsLoggedIn;
        }
    }

    public static string FB_Name
    {
        get
        {
            // The cached name stays null, even when logged in, until a GetUserName request
            // succeeds.
            if (FB.IsLoggedIn)
                return Instance._userName;

            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.FB_Name] Not login yet.");
            return null;
        }
    }

    public static string FB_Email
    {
        get
        {
            if (FB.IsLoggedIn)
                return Instance._email;

            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.FB_Email] Not login yet.");
            return null;
        }
    }

    public static Texture UserPic
    {
        get
        {
            // Only logs when no picture has been fetched; null is still returned.
            if (Instance._usetPic == null)
                Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.UserPic] must req pic before get pic.");
            return Instance._usetPic;
        }
    }

    /// <summary>
    /// Set once a login succeeds, so that Update starts watching for the session to end.
    /// </summary>
    private bool _checkLogout = false;
    private Texture _usetPic;
    private string _userName;
    private string _email;
        
    /// <summary>
    /// Initializes the SDK at most once, passing InitFinished and HideUnity as callbacks. Instance
    /// must already be set, which Awake does before calling here.
    /// </summary>
    public static void Init()
    {
        if(!FB.IsInitialized)
            FB.Init(Instance.InitFinished, Instance.HideUnity);
        else
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.Init] Is already initialized !");
    }

    /// <summary>
    /// Requires finished initialization; otherwise the callback is never queued and never runs.
    /// </summary>
    public static void Login(System.Action<FBStatus> loginCallback)
    {
        if (FB.IsInitialized)
        {
            if (loginCallback != null)
                Instance._loginCallback += loginCallback;

            FB.Login(Instance.Permissions, Instance.LoginCallback);;
        }
        else
        {        
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.Login] Must init before login !");
        }
    }

    public static void Logout()
    {
        if (FB.IsLoggedIn)
            FB.Logout();
        else
            Zenlebex.Framework.Logging.CommonLogger.Debug("[FBManager.Logout] Already logout.");
    }

    public static void ReportInstall()
    {
        FB.ActivateApp();
    }

    //低權限登入後需再跟FB要取得更高權限請求
    public static void AskPermissionsReqAfterLogin(string permission, System.Action<FBStatus> loginCallback)
    {
        if (FB.IsLoggedIn)
        {
            if (loginCallback != null)
                Instance._loginCallback += loginCallback;

            // Reuses the login call with the extra permission, so the result returns through
            // LoginCallback like a first login.
            FB.Login(permission, Instance.LoginCallback); ;
        }
        else
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.AskPermissionsReqAfterLogin] Must login first !");
    }

    public static void GetUserName(System.Action reqCallback)
    {
        if (FB.IsLoggedIn)
        {
            if (reqCallback != null)
                Instance._reqNameCallback += reqCallback;

            // Asks for the name and email fields, and ReqNameCallback parses the reply.
            FB.API("me?fields=name,email", Facebook.HttpMethod.GET, Instance.ReqNameCallback);
        }
        else
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.GetUserPic] Must login first !");
    }

    public static void GetUserPic(System.Action reqCallback)
    {
        if (FB.IsLoggedIn)
        {
            if(reqCallback != null)
                Instance._reqPicCallback += reqCallback;

            // The picture path is built from FB_ID, which is valid here because login was checked
            // above.
            FB.API("/" + FB_ID + "/picture", Facebook.HttpMethod.GET, Instance.ReqCallback);
        }
        else
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.GetUserPic] Must login first !");
    }

    #region MonoBehaviour

    void Awake()
    {
        // Instance exists only from this point on, and the static methods dereference it, so they
        // need this component to have woken first.
        _instance = this;
        Init();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // After a successful login, the first frame in which the SDK reports no session sets
        // Status to Logout. _checkLogout stays true, so later frames keep it there.
        if (_checkLogout && !FB.IsLoggedIn)
        {
            Status = FBStatus.Logout;
        }
    }

    void OnApplicationQuit()
    {
        Logout();
    }

    #endregion

    #region CallBack

    private void InitFinished()
    {
        Status = FBStatus.Initialized;

        if (OnInitComplete != null)
        {
            OnInitComplete();
        }
    }

    private void HideUnity(bool isGameShow)
    {
        if (OnHideUnity != null)
        {
            OnHideUnity(isGameShow);
        }
    }

    private void LoginCallback(FBResult result)
    {
        // An error takes precedence; otherwise the logged-in flag separates success from the
        // player cancelling.
        if(result.Error != null)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.LoginCallback] Error ! Response : " + result.Error);
            Status = FBStatus.Error;
        }
        else if (FB.IsLoggedIn)
        {
            Status = FBStatus.Login;
            _checkLogout = true;
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("[FBManager.LoginCallback] Login cancelled by Player");
            Status = FBStatus.Cancelled;
        }         

        if (_loginCallback != null)
        {
            // Every queued caller gets the final status, then the queue empties so the next login
            // starts fresh.
            _loginCallback(Status);
            _loginCallback = null;
        }
    }

    //FB.API呼叫後要檢查有沒有錯誤,若無錯誤則執行此方法
    private void ReqCallback(FBResult result)
    {
        // On error, queued callbacks are discarded without being called, so waiting callers are
        // not told of the failure.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.ReqCallback] Error ! Response : " + result.Error);
            _reqPicCallback = null;
            return;
        }

        if (!string.IsNullOrEmpty(result.Text))
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("Success Response:\n" + result.Text);
        }

        // Only a reply carrying a texture replaces the cached picture; an empty reply leaves the
        // old one in place.
        if (result.Texture != null)
        {
            _usetPic = result.Texture;
            Zenlebex.Framework.Logging.CommonLogger.Debug("Get Texture");
        }
        else
            Zenlebex.Framework.Logging.CommonLogger.Debug("Empty Response\n");
        
        if (_reqPicCallback != null)
            _reqPicCallback();
        _reqPicCallback = null;
    }

    private void ReqNameCallback(FBResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[FBManager.ReqCallback] Error ! Response : " + result.Error);
            _reqNameCallback = null;
            return;
        }

        if (!string.IsNullOrEmpty(result.Text))
        {
            // LitJson maps the reply onto FBNameData, and its name and email overwrite the cached
            // values.
            FBNameData nameData = LitJson.JsonMapper.ToObject<FBNameData>(result.Text);
            _userName = nameData.name;
            _email = nameData.email;
            Zenlebex.Framework.Logging.CommonLogger.Debug("Success Response:\n" + result.Text);
        }

        if (_reqNameCallback != null)
            _reqNameCallback();
        _reqNameCallback = null;
    }

    #endregion
}
