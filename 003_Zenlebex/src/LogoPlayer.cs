/*
 * Plays splash logos by fading their textures in while a coroutine loads the loading asset bundle
 * and game settings. Start fits the camera to a 1280x720 layout and fades in entry 3. Once loading
 * finishes, the end of a During interval or an Escape press moves to the login scene, which is
 * requested at most once.
 */
using Zenlebex.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogoPlayer : MonoBehaviour
{
    public List<UITexture> LogoList;
    public float During;
    public float FadeTime;
    private float _currentTime;
    private int _currentIndex;
    private EventDelegate OnFinishDelegate;
    private bool _isChanging;
    private bool _isDone;
    private int _EndIndex;

    private void ChangeScene()
    {
        // _isChanging lets only the first call, from the timer or Escape, change the scene.
        if (!this._isChanging)
        {
            this._isChanging = true;
            LoadingManager.SetLoadingTexture(0);
            Zenlebex.Framework.SceneManager.ChangeScene("LoginScene_Controller", ConfigManager.Scene, "Loading");
        }
    }

    private void ChangeTo(int i)
    {
        if (i < this.LogoList.Count)
        {
            // Entries 2 and 3 also fade in entry 4, so the list needs at least five textures.
            if ((i == 2) || (i == 3))
            {
                TweenAlpha alpha = this.LogoList[4].gameObject.AddComponent<TweenAlpha>();
                alpha.from = 0f;
                alpha.to = 1f;
                alpha.duration = this.FadeTime;
                alpha.PlayForward();
            }
            TweenAlpha alpha2 = this.LogoList[i].gameObject.AddComponent<TweenAlpha>();
            alpha2.from = 0f;
            alpha2.to = 1f;
            alpha2.duration = this.FadeTime;
            alpha2.PlayForward();
            alpha2.AddOnFinished(this.OnFinishDelegate);
        }
        // An index equal to Count means no logo remains, so the scene changes instead of a fade.
        if (i == this.LogoList.Count)
        {
            this.ChangeScene();
        }
    }

    private IEnumerator DownloadAudio()
    {
        yield return Singleton<ResourceManager>.Instance.StartCoroutine(ResourceManager.LoadAllAssetsInBundle("Loading" + ConfigManager.LocalizeVersion, ResourceStoreType.Permanent));
        AudioManager.CurrentBGM = string.Empty;
        Singleton<GameSettingManager>.Instance.InitGameSetting();
        this._isDone = true;
    }

    private void Start()
    {
        float num = 1280f / ((float) Screen.width);
        float num2 = 720f / ((float) Screen.height);
        // Example: at 1280x1024 num is 1 and num2 about 0.703, giving a viewport 0.703 high that
        // starts at y 0.148.
        float num3 = num2 / num;
        Camera.main.orthographicSize = num2;
        Camera.main.rect = new Rect(0f, (1f - num3) / 2f, 1f, num3);
        this._currentTime = 0f;
        this._currentIndex = 0;
        this._EndIndex = this.LogoList.Count;
        base.StartCoroutine(this.DownloadAudio());
        // Overrides the reset above so playback starts at entry 3.
        this._currentIndex = 3;
        this.ChangeTo(this._currentIndex);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && this._isDone)
        {
            this.ChangeScene();
        }
        this._currentTime += Time.deltaTime;
        if (this._currentTime >= this.During)
        {
            this._currentTime = 0f;
            // The timer restarts each interval, but the scene change waits until the download
            // coroutine sets _isDone.
            if (this._isDone)
            {
                this.ChangeTo(this._EndIndex);
            }
        }
    }
}
