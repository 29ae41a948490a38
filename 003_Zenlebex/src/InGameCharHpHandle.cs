/*
 * Draws a pooled NGUI health bar over a character's head; the owning component drives its life
 * through OnInit, OnUpdate, UpdateHP and OnDestory. OnInit spawns the bar, puts it under the
 * center programmer UI root, and finishes setup only when a UI panel and a main camera both exist.
 * OnUpdate keeps retrying that setup until it succeeds. About every 0.016 seconds of game time it
 * projects the head point to screen space and moves the bar there. The bar is red for enemies and
 * green otherwise; with first blood set it stays hidden until HP first drops below full.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// 提供遊戲內人物頭上的 NGUI 血條顯示功能。
/// </summary>
public class InGameCharHpHandle
{
    //  比照 UIManager 改成每次間隔 0.016 秒更新一次
    private const float _updateInterval = 0.016f;

    /// <summary> 記錄這次 OnUpdate 與上次 OnUpdate 的時間間隔
    private float _updateDuring;
    /// <summary>
    /// True only after OnInit has parented and scaled the bar; UpdateHP and the positioning step do
    /// nothing until then.
    /// </summary>
    private bool _beInit;
    private bool _isEnemy;
    private bool _firstBlood;

    /// <summary> 塞到那個 Panel 裡
    private GameObject _panel;
    /// <summary> HP 血條的 Prefab 實體
    private GameObject _hpSlider;
    private Transform _localTransform;
    private UISlider _hiSliderHnd;

    /// <summary> 主要顯示血量的那個 Widget
    private UIWidget _hpForeground;
    /// <summary> 次要用來顯示底圖的那個 Widget
    private UIWidget _hpBackground;

    private Vector3 _prevCharPos;

    private Character _character;
    private CharacterComponent _charComp;
    private Vector3 _anchorPos;

    /// <summary> 調整角色大小的用倍率，1.0f 表正常大小 </summary>
    public float CharScale { get; set; }

    public bool enable
    {
        get
        {
            // Even the getter calls RefreshUIComp, so reading this value also resets colour and
            // alpha.
            RefreshUIComp();
            if (_hpSlider != null)
            {
                return _hpSlider.activeSelf;
            }
            return false;
        }
        set
        {
            RefreshUIComp();
            if (_hpSlider != null)
            {
                _hpSlider.SetActive(value);
                // Turning the bar on forces full alpha after the refresh, which overrides a
                // first-blood hide.
                if (value == true)
                {
                    _hiSliderHnd.ForceUpdate();
                    _hpForeground.alpha = 1;
                    _hpBackground.alpha = 1;
                }
            }
        }
    }

    private void RefreshUIComp()
    {
        if (_hpSlider == null)
        {
            return;
        }

        // Alpha is set to 1 first and cleared again below when first blood is pending, so the last
        // branch decides visibility.
        _hpForeground.alpha = 1;
        if (_isEnemy == true)
        {
            if (_hpForeground.color != Color.red)
                _hpForeground.color = Color.red;
        }
        else
        {
            if (_hpForeground.color != Color.green)
                _hpForeground.color = Color.green;
        }

        if (_firstBlood)
        {
            _hpForeground.alpha = 0;
            _hpBackground.alpha = 0;
        }
    }

    public InGameCharHpHandle( CharacterComponent charComp )
    {
        _beInit = false;
        _panel = null;
        _charComp = charComp;
        CharScale = 1.0f;
    }

    public void OnInit()
    {
        //  可能找不到目前的 Camera.main 而導致發生問題，下面的片段有去檢查到找不到，會重來一次。
        if (UIManager.Instance != null)
        {
            // With no UIManager, setup stops before spawning anything, and the next OnUpdate tries
            // again.
            _panel = UIManager.Instance.Camera1ProgrammerUIRootCenter; 
        }
        else
        {
            return;
        }

        _hpSlider = UIManager.SpawnUI("InGame/HPSlider");

        // The slider and its widgets are looked up again after OnDestory clears the slider
        // reference.
        if (_hiSliderHnd == null || _hpBackground == null || _hpForeground == null)
        {
            _hiSliderHnd = _hpSlider.GetComponent<UISlider>();
            _hpForeground = _hiSliderHnd.foregroundWidget;
            _hpBackground = _hiSliderHnd.backgroundWidget;
        }
	
        //  有遇到 Camera.main == null
        _mainCamera = Camera.main;
        // The bar may already be spawned when this fails, for example with Camera.main null;
        // OnUpdate then despawns it and calls OnInit again.
        if( (_panel != null) && (_hpSlider != null) && (_beInit==false) && (_mainCamera != null))
        {
            _localTransform = _hpSlider.transform;
            _localTransform.parent = _panel.transform;
            _localTransform.localPosition = Vector3.zero;
            _localTransform.localScale = new Vector3( 0.5f, 0.5f, 0.5f );

            _updateDuring = 0.0f;
            _beInit = true;
            _prevCharPos = Vector3.zero;

            RefreshUIComp();
        }

        // Applies the current HP ratio at once when setup succeeds, and does nothing otherwise.
        UpdateHP();
    }

    private Camera _mainCamera;

    public void OnUpdate()
    {
        if (_character == null)
        {
            return;
        }

        // The bar follows its character only in PVE, PVP and Challenge.
        if (GameNetwork.ConnectionStatus != GameNetwork.ConnectStatus.PVE
         && GameNetwork.ConnectionStatus != GameNetwork.ConnectStatus.PVP
         && GameNetwork.ConnectionStatus != GameNetwork.ConnectStatus.Challenge)
        {
            return;
        }

        //  被 Destroy 掉的 HP Slider 無法 Set Active false 需要重新初始頭上血條。有遇過混進 NULL 的情況
        if ((_panel == null) || (_beInit == false) || (_hpSlider == null) || (_mainCamera == null))
        {
            OnDestory();
            OnInit();
        }

        if (_beInit == true)
        {
            _updateDuring += TimeService.GameDeltaTime;
            // The leftover time is kept, not reset. With 0.02 seconds elapsed, one step runs and
            // 0.004 carries over to the next frame.
            if (_updateDuring >= _updateInterval)
            {
                /*  Coordinates 順序是 World -> View -> Screen，將角色位置的相對應頭上血條位置轉換為畫面絕對位置 */
                Vector3 newPos = _character.Position;
                // Raises the anchor from the character's position to its icon height times
                // CharScale, so a scale of 2 doubles the lift.
                newPos.y += (_charComp.Character.IconHeight * CharScale);
                Vector3 screenCenterCharPos = _mainCamera.WorldToScreenPoint(newPos);

                    // Shifts screen pixels so the screen center is the origin, then scales by the
                    // NGUI camera's orthographic size. On a 1280-wide screen, x = 960 becomes 320
                    // before scaling.
                    screenCenterCharPos.x -= _mainCamera.pixelRect.width / 2.0f;
                    screenCenterCharPos.x *= UIManager.Instance.NGUICamera1.orthographicSize;
                    screenCenterCharPos.y -= _mainCamera.pixelRect.height / 2.0f;
                    screenCenterCharPos.y *= UIManager.Instance.NGUICamera1.orthographicSize;
                    _localTransform.localPosition = screenCenterCharPos;
                    _prevCharPos = newPos;

                _updateDuring -= _updateInterval;
            }
        }
    }

    /// <summary> 每當角色被打到而血量減少則要呼叫一次 </summary>
    public void UpdateHP()
    {
        if (_beInit == true )
        {
            float valueRatio = 1.0f;
            if (_character != null)
            {
                // For example, 50 HP out of 200 gives 0.25. With no character the ratio stays 1,
                // which reads as full health.
                valueRatio = ((float)_character.HP) / (float)_character.MaxHP;
            }
            if (_hiSliderHnd.value != valueRatio)
            {
                _hiSliderHnd.value = valueRatio;
            }

            //  第一次擊中時才顯示血條
            if (_firstBlood == true && valueRatio != 1.0f)
            {
                _hpForeground.alpha = 1;
                _hpBackground.alpha = 1;

                _firstBlood = false;
            }

            //  沒血不顯示血條
            if (valueRatio == 0.0f)
            {
                _hpForeground.alpha = 0.0f;
                _hpBackground.alpha = 0.0f;
            }
        }
    }

    /// <summary>
    /// 角色被殺掉後回收頭上血條
    /// </summary>
    public void OnDestory()
    {
        if (_hpSlider != null)
        {
            // Returns the bar to the UI pool. The cached widgets are kept, and setup is marked
            // undone so OnUpdate will spawn a new bar.
            ResourceManager.Despawn(PoolType.UI, _hpSlider);
            _hpSlider = null;
        }

        _beInit = false;
        _panel = null;
        _hiSliderHnd = null;

        _updateDuring = 0.0f;
    }

    /// <summary>
    /// Compares components exactly, so any float drift counts as a move.
    /// </summary>
    private bool IsSamePlayerPos(Vector3 newPos)
    {
        if ( _prevCharPos.x == newPos.x
            && _prevCharPos.y == newPos.y
            && _prevCharPos.z == newPos.z)
        {
            return true;
        }
        return false;
    }

    public void SetCharacter(Character character)
    {
        _character = character;
        // Refreshes the bar for the new character, but only if setup has already finished.
        UpdateHP();
    }

    public void SetIsEnemy(bool isEnemy)
    {
        _isEnemy = isEnemy;
        RefreshUIComp();
    }

    public void SetFirstBlood(bool firstBlood)
    {
        _firstBlood = firstBlood;
        RefreshUIComp();
    }
}
