/*
 * Login scene: preload sets the login music, and init adds the login UI to the shared UI manager
 * and a UICommon component to the game system object. Only the general effect group is preloaded.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Zenlebex.Framework;

[Guid("86321582-387A-42A5-AEF0-A593537EED51")]
public class LoginScene_Controller : BaseSceneController
{
    public LoginScene_Controller()
        : base()
    {
        OnFinishInitHandle += LoadLoginUIManager;
        OnFinishPreloadHandle += this.OnFinishPreload;
    }

    private void OnFinishPreload()
    {
        AudioManager.CurrentBGM = "BGM/Login";
    }

    protected override void InitPreloadGroupList()
    {
        base.SetPreloadGroupList(new string[] { "GeneralEffect" });
    }

    #region 로그인 관련
    // 로그인 유아이 매니저 추가
    private void LoadLoginUIManager()
    {
        GameObject uiManager = UIManager.Instance.gameObject;
        uiManager.AddComponent<LoginUIManager>();
        Singleton<GameSystem>.Instance.gameObject.AddComponent<UICommon>();
    }
    #endregion
}
